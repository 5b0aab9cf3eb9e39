/*
 * Popup event recording the controller, the kind, and the popup count the UI manager reports.
 */
using System;

public class PopupEvent : GameEvent
{
    public enum EventType
    {
        OpenPopup,
        ClosePopup,
        TransitionIn,
        TransitionOut,
    }

    public PopupEvent(PopupController controller, EventType type)
    {
        PopupController = controller;
        // Read once when the event is built, so listeners see the count at that moment, not a live
        // value.
        PopupCountRemaining = SingletonGameObject<UIManager>.Instance.PopupCount;
        Type = type;
    }

    public PopupController PopupController { get; private set; }

    public int PopupCountRemaining { get; private set; }

    public EventType Type { get; set; }
}
