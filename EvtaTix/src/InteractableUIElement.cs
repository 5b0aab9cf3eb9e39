/*
 * Init marks the element initialized and then announces it, while Refresh and OnDestroy only
 * announce. Buttons a subclass registers are switched on and off as one group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for UI elements that report Init, Refresh and OnDestroy on the event bus and can switch
/// their registered buttons on and off together.
/// </summary>
public abstract class InteractableUIElement : MonoBehaviour
{
    private readonly List<Selectable> _interactables = new List<Selectable>();
    /// <summary>
    /// Handed out by reference through MetricsMap, so callers add entries to this same dictionary.
    /// </summary>
    private readonly Dictionary<string, object> _metricsMap = new Dictionary<string, object>();

    public bool HasInitialized { get; private set; }

    public Dictionary<string, object> MetricsMap { get { return _metricsMap; } }

    public virtual void Init()
    {
        // Set before raising the event so Init listeners already see HasInitialized true.
        HasInitialized = true;
        Events.Instance.Raise(new InteractableUIElementEvent(this, InteractableUIElementEvent.EventType.Init));
    }

    public virtual void Refresh()
    {
        Events.Instance.Raise(new InteractableUIElementEvent(this, InteractableUIElementEvent.EventType.Refresh));
    }

    public virtual void OnDestroy()
    {
        Events.Instance.Raise(new InteractableUIElementEvent(this, InteractableUIElementEvent.EventType.OnDestroy));
    }

    protected void RegisterInteractableElements(params Selectable[] elements)
    {
        // Duplicates and null entries are kept. The null check in SetInteractablesEnabled skips
        // the nulls.
        _interactables.AddRange(elements);
    }

    protected void SetInteractablesEnabled(bool isEnabled)
    {
        foreach (Selectable selectable in _interactables)
        {
            // Unity's overloaded comparison also treats destroyed components as null, so they are
            // skipped.
            if (selectable != null)
            {
                selectable.interactable = isEnabled;
            }
        }
    }
}
