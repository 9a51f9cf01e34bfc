// Stand-in for the Unity engine (UnityEngine): the engine's calls to script messages (Awake, Update...) by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string, int), MethodInfo> _cache =
            new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method of that name taking argCount parameters, private ones included.</summary>
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            if (_cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Flags))
                {
                    if (method.Name == name && method.GetParameters().Length == argCount && !method.IsGenericMethodDefinition)
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            _cache[key] = found;
            return found;
        }

        public static bool Has(object target, string name)
        {
            return Find(target.GetType(), name, 0) != null;
        }

        /// <summary>Calls the message if the target has it; an exception is logged, as the engine does.</summary>
        public static object Send(object target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
