// Part of the engine stand-in: finds Unity messages (Awake, Update, OnTriggerEnter2D, ...) by name up the class chain.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            if (s_Cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { found = m; break; }
                }
                if (found != null) break;
            }
            s_Cache[key] = found;
            return found;
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

        /// <summary>Calls the message if the object has it; exceptions are logged as the engine does.</summary>
        internal static bool Call(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            try
            {
                Invoke(m, target, arg);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static object Invoke(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : Invoke(m, target, arg);
        }

        static object Invoke(MethodInfo m, object target, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            return m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
        }
    }
}
