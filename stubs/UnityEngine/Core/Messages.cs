// Stand-in for the Unity engine: calling script messages (Awake, Update, SendMessage ...) by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> _zero = new Dictionary<(Type, string), MethodInfo>();

        // The methods named `name` that the type would answer: the most derived declaration first
        // (private ones too), walking the base classes; overrides are not listed twice.
        static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            lock (_cache)
            {
                if (_cache.TryGetValue((type, name), out found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                        MethodInfo b = m.GetBaseDefinition();
                        if (list.Exists(x => x.GetBaseDefinition() == b)) continue;
                        list.Add(m);
                    }
                found = list.ToArray();
                _cache[(type, name)] = found;
            }
            return found;
        }

        // With an argument: a one-parameter overload that takes it, else a parameterless one;
        // without: a parameterless one only (cached, as the player loop asks every frame).
        static MethodInfo Pick(Type type, string name, object arg, bool argGiven)
        {
            if (!argGiven)
            {
                MethodInfo z;
                lock (_zero)
                {
                    if (_zero.TryGetValue((type, name), out z)) return z;
                    foreach (MethodInfo m in Find(type, name)) if (m.GetParameters().Length == 0) { z = m; break; }
                    _zero[(type, name)] = z;
                }
                return z;
            }
            MethodInfo zero = null;
            foreach (MethodInfo m in Find(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (zero == null) zero = m; continue; }
                Type pt = ps[0].ParameterType;
                if (arg == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(Argument(arg, pt))) return m;
            }
            return zero;
        }

        // Calls the message on the target; exceptions are logged (like Unity) and do not propagate.
        public static object Invoke(object target, string name, object arg, bool argGiven)
        {
            MethodInfo m = Pick(target.GetType(), name, arg, argGiven);
            if (m == null) return null;
            return Run(target, m, arg);
        }

        // A game object given for a component parameter stands for its component of that type, as an
        // object argument wired to a button in the inspector does.
        static object Argument(object arg, Type parameterType)
        {
            return arg is GameObject go && typeof(Component).IsAssignableFrom(parameterType) ? go.GetComponent(parameterType) : arg;
        }

        static object Run(object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { Argument(arg, ps[0].ParameterType) ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); }
            return null;
        }

        public static void Call(object target, string name) { Invoke(target, name, null, false); }
        public static void Call(object target, string name, object arg) { Invoke(target, name, arg, true); }

        // SendMessage: every MonoBehaviour of an active game object that has the method gets it
        // (disabled ones too, like Unity); messages are not sent to inactive objects.
        public static bool Send(GameObject go, string name, object arg, bool argGiven)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = Pick(c.GetType(), name, arg, argGiven);
                if (m == null) continue;
                any = true;
                Run(c, m, arg);
            }
            return any;
        }

    }
}
