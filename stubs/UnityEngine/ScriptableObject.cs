// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data asset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return CreateLoaded(type, null);
        }

        /// <summary>An asset read from data: its fields are filled before Awake and OnEnable, as the engine loads one.</summary>
        internal static ScriptableObject CreateLoaded(Type type, Action<ScriptableObject> fill)
        {
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("ScriptableObject.CreateInstance: " + type.FullName + " is not a concrete ScriptableObject");
                return null;
            }
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            fill?.Invoke(instance);
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
