using System;
using System.Collections.Generic;
using EvtaTix.Utilities;

/// <summary>
/// Runs actions on the main thread at its next Update, in the order they were queued. QueueEvent
/// may be called from any thread, e.g. from an SDK callback.
/// </summary>
public class DeferredEventProcessor : SingletonGameObject<DeferredEventProcessor>
{
    private readonly object _lock = new object();
    private List<Action> _queuedActions = new List<Action>();
    private List<Action> _runningActions = new List<Action>();

    public void QueueEvent(Action action)
    {
        if (action == null)
            return;

        lock (_lock)
        {
            _queuedActions.Add(action);
        }
    }

    private void Update()
    {
        // The lists are swapped so actions queued while these run wait for the next Update.
        lock (_lock)
        {
            if (_queuedActions.Count == 0)
                return;

            List<Action> swap = _runningActions;
            _runningActions = _queuedActions;
            _queuedActions = swap;
        }

        foreach (Action action in _runningActions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                DebugLog.LogError("Deferred event failed: " + e);
            }
        }
        _runningActions.Clear();
    }
}
