// Stand-in for the Unity engine: in place of scene and prefab data, fills a new component's serialized
// fields the way Unity's serializer would leave them, with blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Placeholders
    {
        const int MaxObjectDepth = 5;     // children made for component fields, nested
        const int MaxClassDepth = 10;     // nested [Serializable] classes
        static int _objectDepth;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        // The serialized instance fields of a type and its bases, as Unity would see them.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool includeEngineFields)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (!includeEngineFields && t.Assembly == EngineAssembly) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || NotSerialized(f)) continue;
                    // Fields marked SerializeReference get placeholders like any other field here,
                    // while Unity leaves a managed reference null until one is assigned.
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray && Serializable(t) && !t.IsGenericTypeDefinition
                && !typeof(IDictionary).IsAssignableFrom(t);
        }

#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] are what Unity's serializer reads
        internal static bool NotSerialized(FieldInfo f) { return (f.Attributes & FieldAttributes.NotSerialized) != 0; }
        static bool Serializable(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }
#pragma warning restore SYSLIB0050

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // Fills the null serialized fields of obj (a component on go, a ScriptableObject, or a [Serializable] object).
        internal static void Fill(object obj, GameObject go) { Fill(obj, go, 0); }

        internal static void Fill(object obj, GameObject go, int classDepth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType(), false))
            {
                if (f.FieldType.IsValueType || f.GetValue(obj) != null) continue;
                object v = null;
                try { v = Make(f.FieldType, f.Name, go, classDepth); }
                catch (Exception e) { Engine.Report(e); }
                if (v != null) f.SetValue(obj, v);
            }
        }

        static object Make(Type t, string name, GameObject go, int classDepth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (IsList(t)) return Activator.CreateInstance(t);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.ContainsGenericParameters) return null;
            if (typeof(Object).IsAssignableFrom(t)) return MakeObject(t, name, go);
            if (IsSerializableClass(t) && classDepth < MaxClassDepth && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object inst = Activator.CreateInstance(t, true);
                Fill(inst, go, classDepth + 1);
                return inst;
            }
            return null;
        }

        static Object MakeObject(Type t, string name, GameObject go)
        {
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            // Unity leaves an unassigned GameObject or component field null. Here a child game
            // object named after the field is made and parented under go when there is one. The
            // field then gets that child or its component of the field's type.
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (_objectDepth >= MaxObjectDepth) return null;
                _objectDepth++;
                bool asset = go == null || go._isAsset;
                if (asset) World.CreatingAssets++;
                try
                {
                    var child = new GameObject(name);
                    if (go != null)
                    {
                        if (go._transform is RectTransform) World.MakeRectTransform(child);
                        child._transform.SetParent(go._transform, false);
                    }
                    if (t == typeof(GameObject)) return child;
                    if (typeof(Transform).IsAssignableFrom(t)) return t == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child._transform;
                    return child.AddComponent(t);
                }
                finally
                {
                    if (asset) World.CreatingAssets--;
                    _objectDepth--;
                }
            }
            // A ScriptableObject field or another engine asset field gets a fresh instance named
            // after the field here, while Unity would leave it null.
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                so.name = name;
                return so;
            }
            if (t.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset2 = (Object)Activator.CreateInstance(t);
            asset2.name = name;
            return asset2;
        }
    }
}
