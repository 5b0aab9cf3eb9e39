// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (coroutines, Invoke) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Unity's InvokeRepeating, CancelInvoke and IsInvoking are not declared here, and the one
    /// Invoke overload always schedules with a Repeat of -1.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal readonly List<Invocation> _invokes = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_gameObject == null || !_gameObject.activeInHierarchy || _destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Messages.Invoke(this, methodName, value, true);
            if (r is IEnumerator e)
            {
                Coroutine c = StartCoroutine(e);
                if (c != null) c._methodName = methodName;
                return c;
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in _coroutines.ToArray()) if (ReferenceEquals(c._routine, routine)) Coroutines.Stop(c);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in _coroutines.ToArray()) if (c._methodName == methodName) Coroutines.Stop(c);
        }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        // Invoke uses scaled time; it is called at the invoke phase of the frame in which it falls due.
        public void Invoke(string methodName, float time) { _invokes.Add(new Invocation(methodName, Time.time + Math.Max(0f, time), -1f)); }
    }

    internal sealed class Invocation
    {
        public readonly string Method;
        public float Due;
        public readonly float Repeat;
        public Invocation(string method, float due, float repeat) { Method = method; Due = due; Repeat = repeat; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Placeholders.Fill(so, null, 0);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = TypeLookup.Find(className);
            return t == null ? null : CreateInstance(t);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }
}
