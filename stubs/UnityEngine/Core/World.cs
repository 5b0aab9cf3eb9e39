// Stand-in for the Unity engine: the object world behind the stand-in (registries, activation, destruction, hierarchy).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class World
    {
        static readonly List<GameObject> _objects = new List<GameObject>();   // live scene objects, creation order
        static readonly List<Component> _components = new List<Component>();  // live scene components, creation order
        static readonly List<Transform> _roots = new List<Transform>();       // scene roots, sibling order
        static readonly List<(Object obj, float due)> _pendingDestroy = new List<(Object, float)>();
        static int _order;

        internal static int CreatingAssets;       // > 0 while a prefab asset is being built
        internal static int Cloning;              // > 0 while Instantiate builds a clone (no placeholders, no messages)
        internal static string BuildingScene;      // the scene whose builder is running
        internal static string ActiveScene = "";
        internal static string CurrentSceneName { get { return BuildingScene ?? ActiveScene; } }

        // ---- registries
        internal static void Register(GameObject go)
        {
            if (go._isAsset) return;
            _objects.Add(go);
        }

        internal static List<Transform> RootList(Transform t) { return t.gameObject._isAsset ? null : _roots; }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject g in _objects.ToArray()) if (!g._destroyed) yield return g;
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (Component c in _components.ToArray()) if (!c._destroyed) yield return c;
        }

        internal static Transform[] Roots() { return _roots.ToArray(); }

        internal static bool Live(GameObject go) { return go != null && !go._isAsset && !go._destroyed && go.activeInHierarchy; }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject g in LiveGameObjects()) if (g.activeInHierarchy) yield return g;
                yield break;
            }
            foreach (Component c in LiveComponents())
                if (type.IsInstanceOfType(c) && c._gameObject.activeInHierarchy) yield return c;
        }

        internal static IEnumerable<Transform> SelfAndDescendants(Transform t, bool activeOnly)
        {
            if (activeOnly && !t.gameObject._activeSelf) yield break;
            yield return t;
            foreach (Transform c in t._children.ToArray())
                foreach (Transform d in SelfAndDescendants(c, activeOnly)) yield return d;
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (Transform t in SelfAndDescendants(go._transform, !includeInactive))
                foreach (Component c in t.gameObject._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        // GameObject.Find: an active object by name, or by path "a/b/c" (a leading '/' anchors at a root).
        internal static GameObject FindGameObject(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool anchored = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject g in LiveGameObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g._transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t._parent;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && (!anchored || t._parent == null)) return g;
            }
            return null;
        }

        // ---- components
        internal static Component AddComponentInternal(GameObject go, Type type, bool initialTransform)
        {
            if (go == null || go._destroyed) throw new MissingReferenceException("The GameObject has been destroyed.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type) && !initialTransform)
            {
                if (type == typeof(RectTransform) && !(go._transform is RectTransform)) return MakeRectTransform(go);
                return go._transform;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && req != type && go.GetComponent(req) == null && !req.IsAbstract) AddComponentInternal(go, req, false);

            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (Cloning > 0) return c;
            Placeholders.Fill(c, go);
            if (Live(go)) Activate(c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            c._order = ++_order;
            if (c is Transform t) { go._transform = t; if (!go._isAsset && t._parent == null) _roots.Add(t); }
            go._components.Add(c);
            if (!go._isAsset) _components.Add(c);
        }

        // Replaces the plain Transform of a game object with a RectTransform (keeping place, parent and children).
        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go._transform;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt._gameObject = go;
            rt._order = old._order;
            rt._localPosition = new Vector3(0f, 0f, old._localPosition.z);
            rt._anchoredPosition = new Vector2(old._localPosition.x, old._localPosition.y);
            rt._localRotation = old._localRotation;
            rt._localScale = old._localScale;
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            else { int i = _roots.IndexOf(old); if (i >= 0) _roots[i] = rt; }
            foreach (Transform ch in old._children) { ch._parent = rt; rt._children.Add(ch); }
            old._children.Clear();
            go._components[go._components.IndexOf(old)] = rt;
            int k = _components.IndexOf(old);
            if (k >= 0) _components[k] = rt;
            go._transform = rt;
            old._destroyed = true;
            return rt;
        }

        // ---- lifecycle
        static void Activate(Component c)
        {
            if (c._destroyed || !Live(c._gameObject)) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Messages.Call(c, "Awake");
            }
            if (!c._destroyed && !c._enabledCalled && c.EnabledFlag && Live(c._gameObject))
            {
                c._enabledCalled = true;
                Messages.Call(c, "OnEnable");
            }
        }

        static void Deactivate(Component c, bool stopCoroutines)
        {
            if (c._enabledCalled)
            {
                c._enabledCalled = false;
                Messages.Call(c, "OnDisable");
            }
            if (stopCoroutines && c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        // Awake/OnEnable on every component of the active part of a subtree (parents first).
        internal static void ActivateTree(GameObject go)
        {
            foreach (Transform t in SelfAndDescendants(go._transform, true))
                foreach (Component c in t.gameObject._components.ToArray()) Activate(c);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go._activeSelf == value) return;
            // A destroyed object only takes the new flag here, while Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (go._isAsset || go._destroyed) { go._activeSelf = value; return; }
            bool was = go.activeInHierarchy;
            go._activeSelf = value;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        static void DeactivateTree(GameObject go)
        {
            // go is now inactive itself, so walk its children by the activeSelf flags below it.
            var list = new List<Transform> { go._transform };
            foreach (Transform ch in go._transform._children.ToArray()) list.AddRange(SelfAndDescendants(ch, true));
            foreach (Transform t in list)
                foreach (Component c in t.gameObject._components.ToArray()) Deactivate(c, true);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._destroyed || !Live(b._gameObject)) return;
            if (b._enabled) Activate(b);
            else Deactivate(b, false);
        }

        // ---- hierarchy
        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (p == t._parent) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("Can't parent a transform to one of its own children."); return; }
            bool wasActive = Live(t.gameObject);
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            if (t._parent != null) t._parent._children.Remove(t);
            else _roots.Remove(t);
            t._parent = p;
            if (p != null)
            {
                p._children.Add(t);
                string scene = p.gameObject._scene;
                foreach (Transform d in SelfAndDescendants(t, false)) d.gameObject._scene = scene;
            }
            else if (!t.gameObject._isAsset) _roots.Add(t);
            if (worldPositionStays)
            {
                t.position = pos;
                t.rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                t._localScale = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
            }
            if (Cloning == 0 && !t.gameObject._isAsset && !t.gameObject._destroyed)
            {
                // Only the components on t itself get OnTransformParentChanged, and neither parent
                // gets OnTransformChildrenChanged; Unity sends the first to every component in the
                // moved subtree and the second to the old and the new parent.
                foreach (Component c in t.gameObject._components.ToArray()) if (!c._destroyed && Live(c._gameObject)) Messages.Call(c, "OnTransformParentChanged");
                bool nowActive = Live(t.gameObject);
                if (nowActive && !wasActive) ActivateTree(t.gameObject);
                else if (!nowActive && wasActive) DeactivateTree(t.gameObject);
            }
        }

        // OnRectTransformDimensionsChange on this RectTransform's object and on stretching children below it.
        internal static void DimensionsChanged(RectTransform rt)
        {
            if (!Live(rt.gameObject)) return;
            foreach (Component c in rt.gameObject._components.ToArray())
                if (!c._destroyed) Messages.Call(c, "OnRectTransformDimensionsChange");
            foreach (Transform ch in rt._children.ToArray())
                if (ch is RectTransform r && (r._anchorMin.x != r._anchorMax.x || r._anchorMin.y != r._anchorMax.y)) DimensionsChanged(r);
        }

        // Root canvases follow the screen: announce a size they have not announced yet.
        internal static void CheckRootCanvases()
        {
            var size = new Vector2(Screen.width, Screen.height);
            foreach (Transform t in _roots.ToArray())
                if (t is RectTransform rt && rt._lastRootSize != size && Live(rt.gameObject) && rt.IsRootCanvas)
                {
                    rt._lastRootSize = size;
                    DimensionsChanged(rt);
                }
        }

        // ---- destruction
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f)
            {
                if (obj._destroyPending) return;
                obj._destroyPending = true;
            }
            _pendingDestroy.Add((obj, Time.time + t));
        }

        internal static void ProcessDestroys()
        {
            if (_pendingDestroy.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < _pendingDestroy.Count; i++)
                if (_pendingDestroy[i].due <= Time.time) { due.Add(_pendingDestroy[i].obj); _pendingDestroy.RemoveAt(i--); }
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj._dying) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed: destroy the game object instead.");
            else if (obj is Component c) DestroyComponent(c);
            else
            {
                obj._dying = true;
                if (obj is ScriptableObject) { Messages.Call(obj, "OnDisable"); Messages.Call(obj, "OnDestroy"); }
                obj._destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            c._dying = true;
            Deactivate(c, true);
            if (c._awoken) Messages.Call(c, "OnDestroy");
            Kill(c);
            c._gameObject._components.Remove(c);
        }

        static void Kill(Component c)
        {
            c._destroyed = true;
            _components.Remove(c);
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); mb._invokes.Clear(); }
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = new List<Transform>(SelfAndDescendants(go._transform, false));
            foreach (Transform t in tree) t.gameObject._dying = true;
            if (Live(go))
                foreach (Transform t in tree)
                    if (Live(t.gameObject))
                        foreach (Component c in t.gameObject._components.ToArray()) Deactivate(c, true);
            foreach (Transform t in tree)
                foreach (Component c in t.gameObject._components.ToArray())
                    if (c._awoken && !c._destroyed) { c._dying = true; Messages.Call(c, "OnDestroy"); }
            Transform root = go._transform;
            if (root._parent != null) root._parent._children.Remove(root);
            else _roots.Remove(root);
            foreach (Transform t in tree)
            {
                GameObject g = t.gameObject;
                foreach (Component c in g._components) Kill(c);
                g._destroyed = true;
                _objects.Remove(g);
            }
        }

        // ---- scenes
        internal const string DontDestroyScene = "DontDestroyOnLoad";

        internal static void MarkDontDestroy(GameObject root)
        {
            foreach (Transform t in SelfAndDescendants(root._transform, false)) t.gameObject._scene = DontDestroyScene;
        }

        internal static void DestroyScene(string scene, bool keepDontDestroy)
        {
            foreach (Transform t in _roots.ToArray())
                if (!t._destroyed && (scene == null || t.gameObject._scene == scene) && !(keepDontDestroy && t.gameObject._scene == DontDestroyScene))
                    DestroyNow(t.gameObject);
        }

        internal static void Clear()
        {
            foreach (Transform t in _roots.ToArray()) if (!t._destroyed) DestroyNow(t.gameObject);
            foreach (GameObject g in _objects) g._destroyed = true;
            foreach (Component c in _components) c._destroyed = true;
            _objects.Clear(); _components.Clear(); _roots.Clear(); _pendingDestroy.Clear();
            CreatingAssets = 0; Cloning = 0; BuildingScene = null; ActiveScene = "";
        }
    }
}
