// Stand-in for the Unity engine: Coroutine and the yield instructions (WaitForSeconds, WaitForEndOfFrame, AsyncOperation ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal string _methodName;
        internal object _wait;           // what the routine yielded last
        internal float _waitUntil;       // for WaitForSeconds (scaled time)
        internal Coroutine _parent;      // a coroutine waiting for this one
        internal bool _done, _stopped;
        internal bool _implicit;         // started by yielding an IEnumerator
        internal int _yieldFrame;        // the frame of the last yield
        internal bool _yieldAtEnd;       // the last yield happened in the end-of-frame phase
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    // Waits in unscaled time, so it ends while timeScale is 0.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _waitUntil;
        public WaitForSecondsRealtime(float time) { _waitUntil = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < _waitUntil; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // An operation that completes later; subclasses (scene loads, web requests) set isDone/progress.
    public class AsyncOperation : YieldInstruction
    {
        bool _isDone;
        Action<AsyncOperation> _completed;
        public virtual bool isDone { get { return _isDone; } }
        public virtual float progress { get; protected internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (_isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }
        // Marks the operation done and raises completed.
        protected internal void Complete()
        {
            if (_isDone) return;
            _isDone = true;
            progress = 1f;
            Action<AsyncOperation> c = _completed;
            _completed = null;
            if (c != null) c(this);
        }
    }
}
