// Stand-in for the Unity engine: Object.Instantiate (clones a hierarchy with its components' serialized fields;
// references into the cloned hierarchy are remapped to the clones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component oc ? oc.gameObject : null);
            if (src == null) return original.CloneAssetInternal();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            World.Cloning++;
            try
            {
                clone = CloneTree(src, map);
                clone.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component sc) CopyFields(sc, kv.Value, map, 0);

                // place it: under the parent (local values kept, or world values kept), then position/rotation if given
                Transform t = clone._transform;
                if (parent != null)
                {
                    Vector3 wp = src._transform.position; Quaternion wr = src._transform.rotation;
                    World.SetParent(t, parent, false);
                    if (worldSpace && position == null) { t.position = wp; t.rotation = wr; }
                }
                if (position != null) t.position = position.Value;
                if (rotation != null) t.rotation = rotation.Value;
            }
            finally { World.Cloning--; }

            if (World.Live(clone)) World.ActivateTree(clone);
            return original is Component c ? (Object)map[c] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            map[src] = go;
            foreach (Component sc in src._components)
            {
                if (sc._destroyed) continue;
                if (sc is Transform st)
                {
                    Transform dt = st is RectTransform ? World.MakeRectTransform(go) : go._transform;
                    dt._localPosition = st._localPosition;
                    dt._localRotation = st._localRotation;
                    dt._localScale = st._localScale;
                    if (st is RectTransform sr && dt is RectTransform dr)
                    {
                        dr._anchorMin = sr._anchorMin; dr._anchorMax = sr._anchorMax; dr._pivot = sr._pivot;
                        dr._sizeDelta = sr._sizeDelta; dr._anchoredPosition = sr._anchoredPosition;
                    }
                    map[st] = dt;
                    continue;
                }
                var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
                World.Attach(go, dc);
                if (sc is Behaviour sb) ((Behaviour)dc)._enabled = sb._enabled;
                map[sc] = dc;
            }
            foreach (Transform ch in src._transform._children.ToArray())
            {
                if (ch._destroyed) continue;
                GameObject cc = CloneTree(ch.gameObject, map);
                World.SetParent(cc._transform, go._transform, false);
            }
            return go;
        }

        // Fields copied: for the game's types, the serialized ones (public or [SerializeField]); for the engine's
        // own types, every field but links, delegates and [NonSerialized] ones.
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform)) continue;
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Placeholders.NotSerialized(f) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)))) continue;
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !engine) continue;
                    if (!CopyableType(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        static bool CopyableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return true;
            // Nested arrays and lists such as int[][] or List<List<int>> pass this check and are
            // copied into the clone, whereas Unity does not serialize nested collections and so
            // leaves them out of a clone.
            if (t.IsArray) return t.GetArrayRank() == 1 && CopyableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CopyableType(t.GetGenericArguments()[0]);
            // Fields of interface or abstract type are accepted here, and CopyValue hands the
            // clone the original's same object; Unity serializes such fields only when they carry
            // [SerializeReference].
            return t.IsInterface || t.IsAbstract || Placeholders.IsSerializableClass(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                object v = f.GetValue(src);
                if (f.IsInitOnly)
                {
                    // engine types' readonly collections: refill the clone's own list
                    if (v is IList sl && f.GetValue(dst) is IList dl && !dl.IsFixedSize && !ReferenceEquals(sl, dl))
                    {
                        dl.Clear();
                        foreach (object item in sl) dl.Add(CopyValue(item, map, depth + 1));
                    }
                    continue;
                }
                f.SetValue(dst, CopyValue(v, map, depth + 1));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a copied class type stays null in the clone here, whereas Unity's
            // serializer gives such a field, without [SerializeReference], a new default instance.
            if (v == null) return null;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) nl.Add(CopyValue(item, map, depth + 1));
                return nl;
            }
            if (Placeholders.IsSerializableClass(t))
            {
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, depth);
                return n;
            }
            return v;
        }
    }
}
