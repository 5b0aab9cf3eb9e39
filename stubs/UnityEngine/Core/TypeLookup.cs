// Stand-in for the Unity engine: finding a type by name across the loaded assemblies (prefab files, scripts by name).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class TypeLookup
    {
        static readonly Dictionary<string, Type> _cache = new Dictionary<string, Type>();

        // A full name ("EvtaTix.Match.Core.Piece"), or a plain name for a global-namespace type,
        // or failing those any type with that plain name.
        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (_cache)
            {
                Type found;
                if (_cache.TryGetValue(name, out found)) return found;
                Type byPlain = null;
                LoadReferencedAssemblies();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null) continue;
                        if (t.FullName == name || (t.Namespace == null && t.Name == name)) { found = t; break; }
                        if (byPlain == null && t.Name == name && typeof(Object).IsAssignableFrom(t)) byPlain = t;
                    }
                    if (found != null) break;
                }
                found = found ?? byPlain;
                if (found != null) _cache[name] = found;
                return found;
            }
        }

        static bool _loaded;

        // Assemblies load lazily; make sure the program's references (the game, plugins) are in.
        static void LoadReferencedAssemblies()
        {
            if (_loaded) return;
            _loaded = true;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>();
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null) queue.Enqueue(entry);
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                foreach (AssemblyName n in a.GetReferencedAssemblies())
                {
                    if (!seen.Add(n.FullName) || n.Name.StartsWith("System") || n.Name.StartsWith("Microsoft") || n.Name == "netstandard" || n.Name == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(n)); } catch (Exception) { }
                }
            }
        }
    }
}
