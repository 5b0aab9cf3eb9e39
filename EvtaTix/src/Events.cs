using System;
using System.Collections.Generic;

/// <summary>
/// Process-wide event bus keyed by the exact static event type; raising a subclass does not reach
/// listeners of its base type.
/// </summary>
public class Events
{
    public delegate void EventDelegate<T>(T e) where T : GameEvent;

    private readonly Dictionary<Type, Delegate> _delegates = new Dictionary<Type, Delegate>();

    private Events()
    {
    }

    private static Events _instance = new Events();
    /// <summary>
    /// Get a singleton of Events
    /// </summary>
    public static Events Instance { get { return _instance; } }

    /// <summary>
    /// Add a specific EventDelegate to call when an associated GameEvent is raised
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="listener"></param>
    /// <param name="allowRegisterDuplicates">If true, existing delegates are not removed before registering</param>
    public void AddListener<T>(EventDelegate<T> listener, bool allowRegisterDuplicates = false) where T : GameEvent
    {
        Delegate d;
        // By default an existing copy of the same listener is removed first, so registering twice
        // still gives only one call.
        if (_delegates.TryGetValue(typeof(T), out d))
        {
            if (!allowRegisterDuplicates)
            {
                d = Delegate.Remove(d, listener);
            }

            // Combine appends, so listeners run in the order they were registered.
            _delegates[typeof(T)] = Delegate.Combine(d, listener);
        }
        else
        {
            _delegates[typeof(T)] = listener;
        }
    }

    /// <summary>
    /// Removes a specific EventDelegate from the listeners when its associated GameEvent is raised
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="listener">EventDelegate to remove</param>
    public void RemoveListener<T>(EventDelegate<T> listener) where T : GameEvent
    {
        Delegate d;
        if (_delegates.TryGetValue(typeof(T), out d))
        {
            // Remove returns null when the last listener is gone; the key is then dropped so Raise
            // finds no entry.
            Delegate currentDel = Delegate.Remove(d, listener);

            if (currentDel == null)
            {
                _delegates.Remove(typeof(T));
            }
            else
            {
                _delegates[typeof(T)] = currentDel;
            }
        }
    }

    /// <summary>
    /// Raise a GameEvent, notifying all listeners for its Type
    /// </summary>
    /// <param name="e">Game Event to raise</param>
    public void Raise<T>(T e) where T : GameEvent
    {
        // A null event is rejected even when there are no listeners.
        if (e == null)
        {
            throw new ArgumentNullException("e");
        }

        Delegate d;
        // The lookup uses the compile-time type T, so a derived event passed as its base type goes
        // to the base type's listeners.
        if (_delegates.TryGetValue(typeof(T), out d))
        {
            // An exception thrown by one listener stops the listeners after it.
            EventDelegate<T> callback = d as EventDelegate<T>;
            if (callback != null)
            {
                callback(e);
            }
        }
    }
}
