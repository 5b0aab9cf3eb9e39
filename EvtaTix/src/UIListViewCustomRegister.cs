using EvtaTix.Utilities;
using System;
using UnityEngine;

/// <summary>
/// A utility MonoBehaviour to track whether the list is resized.
/// </summary>
public class UIListViewCustomRegister : MonoBehaviour
{
    /// <summary>
    /// Callback for when the list is resized.
    /// </summary>
    Action _listResizedCallback;

    public void RegisterListResizeCallback(Action resizeCallback)
    {
        // Registering the same action twice makes it run twice, and each unregister removes one
        // copy.
        _listResizedCallback += resizeCallback;
    }
    public void UnregisterListResizeCallback(Action resizeCallback)
    {
        _listResizedCallback -= resizeCallback;
    }

    /// <summary>
    /// Only called on LateUpdate if the list has resized.
    /// </summary>
    public void RunResizeCallbacks()
    {
        // The delegate is null when nothing is registered.
        _listResizedCallback?.Invoke();
    }
}
