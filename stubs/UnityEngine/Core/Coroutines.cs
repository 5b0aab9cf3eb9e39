// Stand-in for the Unity engine: the coroutine scheduler behind MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> _all = new List<Coroutine>();
        static bool _endOfFramePhase;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
        {
            var c = new Coroutine { _owner = owner, _routine = routine, _parent = parent };
            owner._coroutines.Add(c);
            _all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c._done || c._stopped) return;
            c._stopped = true;
            Remove(c);
            if (c._wait is Coroutine child && child._parent == c && child._implicit) Stop(child);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb._coroutines.ToArray()) Stop(c);
        }

        static void Remove(Coroutine c)
        {
            _all.Remove(c);
            if (c._owner != null) c._owner._coroutines.Remove(c);
        }

        // Runs the routine until it yields something to wait for (or ends).
        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c._done || c._stopped) return;
                bool more;
                try { more = c._routine.MoveNext(); }
                catch (Exception ex)
                {
                    Engine.Report(ex);
                    c._stopped = true;
                    Remove(c);
                    return;
                }
                if (c._stopped) return;
                if (!more) { Finish(c); return; }
                object y = c._routine.Current;
                c._wait = y;
                c._yieldFrame = Time.frameCount;
                c._yieldAtEnd = _endOfFramePhase;
                if (y is WaitForSeconds w) { c._waitUntil = Time.time + w._seconds; return; }
                if (y is CustomYieldInstruction cy) { if (cy.keepWaiting) return; continue; }
                if (y is IEnumerator e)
                {
                    Coroutine child = Start(c._owner, e, c);
                    child._implicit = true;
                    c._wait = child;
                    if (child._done) continue;
                    return;
                }
                if (y is Coroutine co)
                {
                    if (co._done) continue;
                    co._parent = c;
                    return;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c._done = true;
            Remove(c);
            Coroutine p = c._parent;
            if (p != null && !p._done && !p._stopped && ReferenceEquals(p._wait, c)) Step(p);
        }

        // Resumes the coroutines whose wait is over: normal phase (after Update) or end-of-frame phase.
        internal static void Tick(bool endOfFrame)
        {
            _endOfFramePhase = endOfFrame;
            try
            {
                foreach (Coroutine c in _all.ToArray())
                {
                    if (c._done || c._stopped || c._owner == null || c._owner._destroyed) continue;
                    object w = c._wait;
                    if (w is Coroutine) continue; // resumed when that coroutine ends
                    if (endOfFrame)
                    {
                        if (w is WaitForEndOfFrame && (c._yieldFrame < Time.frameCount || !c._yieldAtEnd)) Step(c);
                        continue;
                    }
                    // Any yield not handled below, WaitForFixedUpdate included, resumes in this
                    // after-Update pass one frame later, since this player loop has no fixed-step
                    // phase; Unity resumes WaitForFixedUpdate after FixedUpdate.
                    if (w is WaitForEndOfFrame || c._yieldFrame >= Time.frameCount) continue;
                    if (w is WaitForSeconds) { if (Time.time >= c._waitUntil) Step(c); }
                    else if (w is CustomYieldInstruction cy) { if (!cy.keepWaiting) Step(c); }
                    else if (w is AsyncOperation op) { if (op.isDone) Step(c); }
                    else Step(c);
                }
            }
            finally { _endOfFramePhase = false; }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in _all) c._stopped = true;
            _all.Clear();
        }
    }
}
