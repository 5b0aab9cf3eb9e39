// Stand-in for the Unity engine: the host API (UnityEngine.StandIn.Engine) that the player and the tests drive.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        static string _resourcesRoot;

        // Length of one frame in unscaled seconds (Time.deltaTime = DeltaTime * Time.timeScale).
        public static float DeltaTime { get; set; } = 1f / 30f;

        // Folder that Resources.Load reads; default <AppContext.BaseDirectory>/Resources.
        public static string ResourcesRoot
        {
            get { return _resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { _resourcesRoot = value; Resources.ClearCache(); }
        }

        // Creates the root objects of a scene by name (set by the player); called by SceneManager loads.
        // Objects created while it runs belong to that scene. Engine.Reset() keeps it.
        public static Action<string> SceneBuilder { get; set; }

        // Set by Application.Quit / Engine.Quit; Frame() does nothing afterwards until Reset().
        public static bool HasQuit { get; private set; }

        // When true, exceptions thrown by game code inside messages/coroutines are rethrown to the
        // caller of Frame() (or of the call that raised them) instead of being logged like Unity does.
        public static bool ThrowExceptions { get; set; }

        internal static void Report(Exception e)
        {
            if (ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        }

        // One frame of the player loop: time, input, scene loads, Start, Update, coroutines, Invoke,
        // LateUpdate, end-of-frame coroutines, canvas sizes, deferred destroys.
        public static void Frame()
        {
            if (HasQuit) return;
            Time.Advance(DeltaTime);
            Input.BeginFrame();
            SceneManager.ProcessPending();
            World.CheckRootCanvases();

            foreach (Component c in World.LiveComponents())
            {
                if (c._started || !c._enabledCalled || c._destroyed) continue;
                c._started = true;
                object r = Messages.Invoke(c, "Start", null, false);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && !mb._destroyed && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e, null);
            }
            Phase("Update");
            Coroutines.Tick(false);
            RunInvokes();
            Phase("LateUpdate");
            Coroutines.Tick(true);
            World.CheckRootCanvases();
            World.ProcessDestroys();
        }

        static void Phase(string message)
        {
            foreach (Component c in World.LiveComponents())
                if (c._started && c._enabledCalled && !c._destroyed) Messages.Call(c, message);
        }

        // Invokes fire on disabled behaviours and inactive objects too, like Unity's.
        static void RunInvokes()
        {
            foreach (Component c in World.LiveComponents())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb._invokes.Count == 0) continue;
                foreach (Invocation inv in mb._invokes.ToArray())
                {
                    if (mb._destroyed || !mb._invokes.Contains(inv) || inv.Due > Time.time) continue;
                    if (inv.Repeat > 0f) inv.Due += inv.Repeat;
                    else mb._invokes.Remove(inv);
                    Messages.Call(mb, inv.Method);
                }
            }
        }

        public static void Frames(int n) { for (int i = 0; i < n && !HasQuit; i++) Frame(); }

        // Runs frames until s seconds of unscaled time have passed (at least one frame if s > 0).
        public static void Seconds(float s)
        {
            int n = (int)Math.Ceiling(s / DeltaTime - 1e-4);
            Frames(Math.Max(n, s > 0f ? 1 : 0));
        }

        // Sets the screen size; root canvases announce it (OnRectTransformDimensionsChange).
        public static void SetScreenSize(int width, int height)
        {
            Screen._width = width;
            Screen._height = height;
            World.CheckRootCanvases();
        }

        // OnApplicationQuit on every active object, PlayerPrefs saved; then stops.
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Broadcast("OnApplicationQuit", null, false);
            try { PlayerPrefs.Save(); } catch (Exception e) { Debug.LogException(e); }
        }

        // OnApplicationPause(paused) / OnApplicationFocus(focused) on every active object.
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused, true); }

        static void Broadcast(string message, object arg, bool given)
        {
            foreach (Component c in World.LiveComponents())
                if (c is MonoBehaviour && c.gameObject.activeInHierarchy) Messages.Invoke(c, message, arg, given);
        }

        // Builds a scene with the SceneBuilder (called by the scene manager).
        internal static void BuildScene(string name)
        {
            if (SceneBuilder == null) { Debug.LogWarning("Engine: no SceneBuilder set; scene '" + name + "' is empty"); return; }
            string prev = World.BuildingScene;
            World.BuildingScene = name;
            try { SceneBuilder(name); }
            catch (Exception e) { Report(e); }
            finally { World.BuildingScene = prev; }
        }

        // All live root objects (every scene, DontDestroyOnLoad ones included), in sibling order.
        public static GameObject[] RootObjects()
        {
            var l = new List<GameObject>();
            foreach (Transform t in World.Roots()) if (!t._destroyed) l.Add(t.gameObject);
            return l.ToArray();
        }

        // Finds a scene object by name or path like GameObject.Find, optionally among inactive ones too.
        public static GameObject Find(string path, bool includeInactive = false)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (!includeInactive) return GameObject.Find(path);
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject g in World.LiveGameObjects())
            {
                if (g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t._parent; ok = t != null && t.gameObject.name == parts[i]; }
                if (ok && (!path.StartsWith("/") || t._parent == null)) return g;
            }
            return null;
        }

        // The path "root/child/..." of an object, as GameObject.Find takes it.
        public static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform._parent; t != null; t = t._parent) p = t.gameObject.name + "/" + p;
            return p;
        }

        // Leaves a clean world: every object destroyed (OnDisable/OnDestroy run), coroutines, invokes,
        // pending loads, time, input, screen size and the quit flag cleared, the Resources cache and the
        // in-memory PlayerPrefs dropped (the file is kept). SceneBuilder, ResourcesRoot, DeltaTime and
        // ThrowExceptions are kept.
        public static void Reset()
        {
            bool thr = ThrowExceptions;
            ThrowExceptions = false;
            try
            {
                World.Clear();
                Coroutines.Clear();
                SceneManager.Reset();
                Resources.ClearCache();
                PlayerPrefs.Unload();
                Time.Reset();
                Input.Reset();
                Screen.Reset();
                Application.ResetPaths();
                EngineStatics.Reset();
                HasQuit = false;
            }
            finally { ThrowExceptions = thr; }
        }

        // ---- host input for the next frame (see Core/Input.cs)
        public static void SetTouches(params Touch[] touches) { Input._touchesNext.Clear(); if (touches != null) Input._touchesNext.AddRange(touches); }
        public static void SetMouse(Vector3 position, bool leftButtonHeld) { Input._mousePositionNext = position; Input._mouseNext[0] = leftButtonHeld; }
        public static void PressKey(KeyCode key) { Input._keysPressOnce.Add(key); }
    }
}
