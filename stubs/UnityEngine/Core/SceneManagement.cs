// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are built by the host's Engine.SceneBuilder).
// Loads are carried out at the start of the next Engine.Frame(), like Unity's.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly string _name;
        internal Scene(string name) { _name = name; }

        public string name { get { return _name ?? ""; } }
        public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
        public int handle { get { return _name == null ? 0 : _name.GetHashCode(); } }

        public bool Equals(Scene other) { return name == other.name; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.Equals(b); }
        public static bool operator !=(Scene a, Scene b) { return !a.Equals(b); }
    }

    public static class SceneManager
    {
        internal static readonly List<string> _loaded = new List<string>();
        static readonly List<string> _known = new List<string>();   // build indices in order of first use
        static readonly List<Action> _pending = new List<Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return new Scene(World.ActiveScene); }
        internal static bool IsLoaded(string name) { return _loaded.Contains(name); }
        internal static int IndexOf(string name) { return name == null ? -1 : _known.IndexOf(name); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(() => DoLoad(sceneName, mode, null)); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(_known[sceneBuildIndex]); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.progress = 0.9f;
            Queue(() => DoLoad(sceneName, mode, op));
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            if (!IsLoaded(sceneName)) return false;
            DoUnload(sceneName);
            return true;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!IsLoaded(sceneName)) return null;
            var op = new AsyncOperation();
            Queue(() => { DoUnload(sceneName); op.Complete(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        static void Queue(Action a) { _pending.Add(a); }

        // Runs the loads and unloads asked for since the last frame (called at the start of Engine.Frame).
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
            if (!_known.Contains(name)) _known.Add(name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (string s in _loaded.ToArray()) DoUnload(s);
                World.DestroyScene(null, true);
                Scene old = GetActiveScene();
                World.ActiveScene = name;
                Time.SceneLoaded();
                if (activeSceneChanged != null) activeSceneChanged(old, new Scene(name));
            }
            if (!_loaded.Contains(name)) _loaded.Add(name);
            Engine.BuildScene(name);
            if (sceneLoaded != null) sceneLoaded(new Scene(name), mode);
            if (op != null) op.Complete();
        }

        static void DoUnload(string name)
        {
            World.DestroyScene(name, true);
            _loaded.Remove(name);
            if (sceneUnloaded != null) sceneUnloaded(new Scene(name));
        }

        internal static void Reset() { _loaded.Clear(); _pending.Clear(); }
    }
}
