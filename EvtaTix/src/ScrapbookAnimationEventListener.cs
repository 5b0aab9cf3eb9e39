using System;
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Tells listeners whether a page flip turned up or down.
/// </summary>
public class PageFilpAnimationEvent : GameEvent
{
    public enum Type
    {
        PageUp,
        PageDown,
    }

    public Type EventType;
}

/// <summary>
/// Methods here are meant to be called from animation clip events; each raises a fresh event.
/// </summary>
public class ScrapbookAnimationEventListener : MonoBehaviour
{
    public void RaisePageUpEvent()
    {
        Events.Instance.Raise(new PageFilpAnimationEvent
        {
            EventType = PageFilpAnimationEvent.Type.PageUp
        });
    }

    public void RaisePageDownEvent()
    {
        Events.Instance.Raise(new PageFilpAnimationEvent
        {
            EventType = PageFilpAnimationEvent.Type.PageDown
        });
    }
}
