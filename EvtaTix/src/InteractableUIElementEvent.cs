/*
 * Ties an interactable UI element to a lifecycle kind; the element is fixed at construction, while
 * the kind stays settable.
 */
using System;

public class InteractableUIElementEvent : GameEvent
{
    public enum EventType
    {
        Init,
        OnDestroy,
        Refresh,
    }

    public InteractableUIElementEvent(InteractableUIElement interactable, EventType type)
    {
        this.Interactable = interactable;
        Type = type;
    }

    public InteractableUIElement Interactable { get; private set; }

    public EventType Type { get; set; }
}
