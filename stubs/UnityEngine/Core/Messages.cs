// Stand-in for the engine's message dispatch: finds methods such as Awake or OnTriggerEnter2D by name (private ones too) and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // Set while the world is torn down: exceptions from messages are then dropped.
        internal static bool s_Quiet;

        // The methods of that name on the type and its bases, the most derived one per signature.
        public static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Cache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
            {
                return found;
            }

            List<MethodInfo> list = new List<MethodInfo>();
            HashSet<string> signatures = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    string signature = "";
                    foreach (ParameterInfo p in m.GetParameters())
                    {
                        signature += p.ParameterType.FullName + ";";
                    }
                    if (signatures.Add(signature))
                    {
                        list.Add(m);
                    }
                }
            }
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        private static MethodInfo FindParameterless(Type type, string name)
        {
            foreach (MethodInfo m in Find(type, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        public static bool Has(Type type, string name)
        {
            return FindParameterless(type, name) != null;
        }

        // Calls a parameterless engine message; an exception is logged, as the engine does.
        public static object Call(object target, string name)
        {
            MethodInfo m = FindParameterless(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            return Invoke(m, target, null);
        }

        // SendMessage: a method taking the value, or one taking nothing. Returns whether one was found.
        public static bool Send(object target, string name, object value)
        {
            MethodInfo chosen = null;
            MethodInfo[] methods = Find(target.GetType(), name);
            if (value != null)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        chosen = m;
                        break;
                    }
                }
            }
            if (chosen == null)
            {
                foreach (MethodInfo m in methods)
                {
                    if (m.GetParameters().Length == 0)
                    {
                        chosen = m;
                        break;
                    }
                }
            }
            if (chosen == null && value == null)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && !ps[0].ParameterType.IsValueType)
                    {
                        chosen = m;
                        break;
                    }
                }
            }
            if (chosen == null)
            {
                return false;
            }
            object[] args = chosen.GetParameters().Length == 1 ? new object[] { value } : null;
            Invoke(chosen, target, args);
            return true;
        }

        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // While s_Quiet is set during teardown, an exception thrown by a message is
                // dropped without a log, unlike Unity, which logs exceptions thrown by its
                // messages.
                if (!s_Quiet)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return null;
            }
        }
    }
}
