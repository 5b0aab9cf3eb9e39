// Stand-in helper shared by the asset-store/SDK stand-ins (no vendor of its own): a hidden MonoBehaviour, created
// on first use and kept across scene loads, that runs deferred SDK callbacks on a later frame and ticks LeanTween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluginStandIns
{
    internal sealed class PluginDriver : MonoBehaviour
    {
        struct Pending { public int Frame; public Action Action; }

        static PluginDriver _instance;
        static readonly List<Pending> _pending = new List<Pending>();

        // Called once a frame with Time.deltaTime.
        internal static event Action<float> Tick;

        internal static void Ensure()
        {
            if (_instance) return;
            // A new driver means the old world is gone (e.g. Engine.Reset): its pending callbacks go with it.
            _pending.Clear();
            GameObject go = new GameObject("[PluginDriver]");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<PluginDriver>();
        }

        // Runs the action on a later frame than the current one.
        internal static void Later(Action action)
        {
            Ensure();
            _pending.Add(new Pending { Frame = Time.frameCount, Action = action });
        }

        void Update()
        {
            if (_instance != this) return;
            int now = Time.frameCount;
            List<Action> due = null;
            for (int i = 0; i < _pending.Count; i++)
            {
                if (_pending[i].Frame >= now) continue;
                (due ?? (due = new List<Action>())).Add(_pending[i].Action);
                _pending.RemoveAt(i);
                i--;
            }
            if (due != null)
                foreach (Action a in due)
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            if (Tick != null) Tick(Time.deltaTime);
        }
    }
}
