// Stand-in for the Unity engine: UnityEngine.Resources, reading files under Engine.ResourcesRoot.
// <path>.prefab.json is a prefab: {"name":"X","components":["Full.Type.Name",...],"children":[{...}]}
// (optional "active", "tag", "layer", "controller" (the Animator's controller), and "fields": {"_field": "Child/Path"
// or ["Child/Path", ...], the objects that a component's serialized field references (a path from the prefab's root
// when it starts with "/", else the name of another prefab, an asset), or another value, see Value});
// <path>.controller.json is an animator controller: {"states":{"Name":{"length":0,"loop":false,"next":"Other"}},
// "transitions":[{"from":null,"to":"Name","parameter":"P"}],"behaviours":["StateMachineBehaviour type"]};
// <path>.json/.txt/.bytes/.csv/.xml is a TextAsset; any other asset type gives a blank asset named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static Transform _root;   // the prefab whose fields are being set

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = type.FullName + "|" + path;
            Object cached;
            if (_cache.TryGetValue(key, out cached) && Object.Alive(cached)) return cached;
            Object result = LoadUncached(path, type);
            if (result != null) _cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            string full = Path.Combine(Engine.ResourcesRoot, path);
            string prefab = full + ".prefab.json";
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab && File.Exists(prefab))
            {
                GameObject go = (GameObject)Load(path + "\u0001prefab", typeof(GameObject), prefab);
                if (go == null || type == typeof(Object) || type == typeof(GameObject)) return go;
                return go.GetComponent(type);
            }
            if (type == typeof(RuntimeAnimatorController) && File.Exists(full + ".controller.json")) return LoadController(full + ".controller.json");
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in TextExtensions)
                    if (File.Exists(full + ext)) { var ta = new TextAsset(File.ReadAllBytes(full + ext)); ta.name = Path.GetFileName(path); return ta; }
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        static Object Load(string key, Type type, string file)
        {
            Object cached;
            if (_cache.TryGetValue(key, out cached) && Object.Alive(cached)) return cached;
            GameObject go;
            World.CreatingAssets++;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    var fields = new List<KeyValuePair<GameObject, JsonElement>>();
                    go = BuildPrefab(doc.RootElement, Path.GetFileName(key.Substring(0, key.IndexOf('\u0001'))), fields);
                    // Set once the whole prefab is built, so that a field can reference any object of it.
                    Transform outer = _root;
                    _root = go._transform;
                    try { foreach (var f in fields) foreach (JsonProperty field in f.Value.EnumerateObject()) SetReference(f.Key, field); }
                    finally { _root = outer; }
                }
            }
            finally { World.CreatingAssets--; }
            _cache[key] = go;
            return go;
        }

        static RuntimeAnimatorController LoadController(string file)
        {
            var controller = new RuntimeAnimatorController { name = Path.GetFileName(file) };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement e = doc.RootElement, v;
                if (e.TryGetProperty("states", out v))
                    foreach (JsonProperty state in v.EnumerateObject())
                        controller.states[state.Name] = (RuntimeAnimatorController.State)Value(null, typeof(RuntimeAnimatorController.State), state.Value);
                if (e.TryGetProperty("transitions", out v))
                    foreach (JsonElement t in v.EnumerateArray()) controller.transitions.Add((RuntimeAnimatorController.Transition)Value(null, typeof(RuntimeAnimatorController.Transition), t));
                if (e.TryGetProperty("behaviours", out v))
                    foreach (JsonElement b in v.EnumerateArray()) controller.behaviours.Add(ScriptableObject.CreateInstance(TypeLookup.Find(b.GetString())) as StateMachineBehaviour);
            }
            foreach (KeyValuePair<string, RuntimeAnimatorController.State> state in controller.states) state.Value.name = state.Key;
            return controller;
        }

        static GameObject BuildPrefab(JsonElement e, string defaultName, List<KeyValuePair<GameObject, JsonElement>> fields)
        {
            JsonElement v;
            string name = e.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultName;
            var go = new GameObject(name);
            if (e.TryGetProperty("tag", out v) && v.ValueKind == JsonValueKind.String) go.tag = v.GetString();
            if (e.TryGetProperty("layer", out v) && v.ValueKind == JsonValueKind.Number) go.layer = v.GetInt32();
            if (e.TryGetProperty("components", out v) && v.ValueKind == JsonValueKind.Array)
                foreach (JsonElement c in v.EnumerateArray())
                {
                    string tn = c.GetString();
                    Type t = TypeLookup.Find(tn);
                    if (t == null) Debug.LogError("Resources: prefab '" + name + "' names an unknown component type '" + tn + "'");
                    else go.AddComponent(t);
                }
            if (e.TryGetProperty("children", out v) && v.ValueKind == JsonValueKind.Array)
                foreach (JsonElement c in v.EnumerateArray())
                {
                    GameObject child = BuildPrefab(c, "GameObject", fields);
                    if (go._transform is RectTransform && !(child._transform is RectTransform)) World.MakeRectTransform(child);
                    child._transform.SetParent(go._transform, false);
                }
            if (e.TryGetProperty("fields", out v) && v.ValueKind == JsonValueKind.Object) fields.Add(new KeyValuePair<GameObject, JsonElement>(go, v));
            if (e.TryGetProperty("controller", out v)) go.GetComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>(v.GetString());
            if (e.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False) go.SetActive(false);
            return go;
        }

        // Sets the serialized field of go's component to the prefab's value: a child path (or a list of them) for an
        // object reference (the GameObject, or its component of the field's type), replacing the placeholder made for
        // the field; for any other field, the JSON value (an object sets the fields of a [Serializable] class or struct).
        static void SetReference(GameObject go, JsonProperty field)
        {
            foreach (Component c in go._components)
                foreach (System.Reflection.FieldInfo f in Placeholders.SerializedFields(c.GetType(), false))
                {
                    if (f.Name != field.Name) continue;
                    Component placeholder = f.GetValue(c) as Component;
                    GameObject old = placeholder != null ? placeholder.gameObject : f.GetValue(c) as GameObject;
                    f.SetValue(c, Value(go, f.FieldType, field.Value));
                    if (old != null && old.name == f.Name && old._transform.parent == go._transform) Object.DestroyImmediate(old);
                    return;
                }
            Debug.LogError("Resources: prefab '" + go.name + "' has no serialized field '" + field.Name + "'");
        }

        // A child path (from the prefab's root when it starts with "/"), else another prefab's name, for a GameObject or
        // component; an asset's Resources path, or for a ScriptableObject its fields
        // as a JSON object, for another asset (an AudioClip's name and length) its properties;
        // a list or array from a JSON array (or one value); a [Serializable] class or struct from a
        // JSON object; else the JSON value.
        static object Value(GameObject go, Type t, JsonElement v)
        {
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String)
            {
                if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return Load(v.GetString(), t);
                Transform child = (v.GetString().StartsWith("/") ? _root : go._transform).Find(v.GetString());
                GameObject target = child != null ? child.gameObject : Load<GameObject>(v.GetString());
                return target == null ? null : t == typeof(GameObject) ? (object)target : target.GetComponent(t);
            }
            if (t.IsArray || list)
            {
                Type element = list ? t.GetGenericArguments()[0] : t.GetElementType();
                var items = new List<JsonElement>();
                if (v.ValueKind == JsonValueKind.Array) items.AddRange(v.EnumerateArray()); else items.Add(v);
                var values = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in items) values.Add(Value(go, element, item));
                if (list) return values;
                Array array = Array.CreateInstance(element, items.Count);
                values.CopyTo(array, 0);
                return array;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : Activator.CreateInstance(t, true);
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    System.Reflection.FieldInfo f = t.GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (f != null) { f.SetValue(o, Value(go, f.FieldType, p.Value)); continue; }
                    System.Reflection.PropertyInfo property = t.GetProperty(p.Name);
                    property.SetValue(o, Value(go, property.PropertyType, p.Value));
                }
                return o;
            }
            return t.IsEnum ? Enum.Parse(t, v.ToString()) : JsonSerializer.Deserialize(v.GetRawText(), t);
        }

        internal static void ClearCache() { _cache.Clear(); }
    }
}
