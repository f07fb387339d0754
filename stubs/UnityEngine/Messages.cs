// Part of the stand-in for the Unity engine (UnityEngine): script messages found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>The method of that name with at most one parameter, private ones and base classes' included.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo>();
                MethodInfo found;
                if (byName.TryGetValue(name, out found)) return found;
                for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
                byName[name] = found;
                return found;
            }
        }

        static object[] Args(MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            if (value == Type.Missing || value == null)
            {
                if (ps[0].HasDefaultValue) return new[] { ps[0].DefaultValue };
                Type pt = ps[0].ParameterType;
                return new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            return new[] { value };
        }

        /// <summary>Calls the message if the component has it; exceptions are logged. False when there is no such method.</summary>
        internal static bool Send(Component target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, Args(m, value));
                IEnumerator routine = r as IEnumerator;
                if (routine != null && target is MonoBehaviour) Coroutines.Start((MonoBehaviour)target, routine, name);
            }
            catch (Exception e) { EngineHost.LogException(e); }
            return true;
        }

        internal static IEnumerator CallCoroutine(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                EngineHost.Log("[error] Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            try { return (IEnumerator)m.Invoke(target, Args(m, value)); }
            catch (Exception e) { EngineHost.LogException(e); return null; }
        }
    }
}
