// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are built by the host's Engine.SceneBuilder).
// Loads are carried out at the start of the next Engine.Frame(), like Unity's.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string _name;
        internal Scene(string name) { _name = name; }

        public string name { get { return _name ?? ""; } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> _loaded = new List<string>();
        static readonly List<Action> _pending = new List<Action>();

        public static Scene GetActiveScene() { return new Scene(World.ActiveScene); }
        internal static bool IsLoaded(string name) { return _loaded.Contains(name); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(() => DoLoad(sceneName, mode, null)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Progress reads 0.9 at once, while Unity's rises as the scene loads and stops at 0.9
            // until allowSceneActivation is true.
            op.progress = 0.9f;
            Queue(() => DoLoad(sceneName, mode, op));
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            if (!IsLoaded(sceneName)) return false;
            DoUnload(sceneName);
            return true;
        }

        static void Queue(Action a) { _pending.Add(a); }

        // Runs the loads asked for since the last frame (called at the start of Engine.Frame).
        internal static void ProcessPending()
        {
            Action[] now = _pending.ToArray();
            _pending.Clear();
            foreach (Action a in now)
            {
                try { a(); } catch (Exception e) { Engine.Report(e); }
            }
        }

        static void DoLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (op != null && !op.allowSceneActivation) { Queue(() => DoLoad(name, mode, op)); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (string s in _loaded.ToArray()) DoUnload(s);
                World.DestroyScene(null, true);
                World.ActiveScene = name;
                Time.SceneLoaded();
            }
            if (!_loaded.Contains(name)) _loaded.Add(name);
            Engine.BuildScene(name);
            if (op != null) op.Complete();
        }

        static void DoUnload(string name)
        {
            World.DestroyScene(name, true);
            _loaded.Remove(name);
        }

        internal static void Reset() { _loaded.Clear(); _pending.Clear(); }
    }
}
