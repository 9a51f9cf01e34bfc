// Stand-in for the Unity engine (UnityEngine): the copying behind Object.Instantiate (serialized fields, references into the copied hierarchy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Plain-class values nested deeper than this are copied as null here, while Unity's
        /// serializer stops at a depth limit of 10.
        /// </summary>
        private const int MaxDepth = 7;

        private sealed class ByReference : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }

        public static Object Clone(Object original)
        {
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ByReference());
            GameObject clone = CloneTree(sourceObject, null, map);
            clone.name = sourceObject.name + "(Clone)";
            clone.transform.position = sourceObject.transform.position;
            clone.transform.rotation = sourceObject.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.SetActiveRaw(sourceObject.activeSelf);
            if (clone.activeInHierarchy)
            {
                EngineHost.OnActiveChanged(clone, true);
            }
            return map[original];
        }

        /// <summary>Copies the tree inactive (the root's flag is set by the caller) so that no script wakes early.</summary>
        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source, source.transform.CopyLocal());
            if (parent == null)
            {
                copy.SetActiveRaw(false);
            }
            else
            {
                copy.transform.AttachTo(parent);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.Components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component added = (Component)Activator.CreateInstance(component.GetType(), true);
                added.Attach(copy);
                copy.Components.Add(added);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)added).SetEnabledRaw(behaviour.enabled);
                }
                EngineHost.OnComponentAdded(added);
                map[component] = added;
            }
            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = ScriptableObject.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(new ByReference()));
            }
            else
            {
                copy = original.CloneShallow();
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// The engine's own components keep their state in private fields: all are copied. A script's fields are copied as
        /// the engine serializes them: public or [SerializeField], not [NonSerialized], of a serializable type.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component))
                {
                    continue;
                }
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(Flags))
                {
                    if (engineType ? !field.IsInitOnly : IsSerialized(field))
                    {
                        field.SetValue(target, engineType ? Remap(field.GetValue(source), map) : CloneValue(field.GetValue(source), map, 0));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object obj && map.TryGetValue(obj, out Object mapped) ? mapped : value;
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsInitOnly && !field.IsLiteral && !field.IsDefined(typeof(NonSerializedAttribute), false)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializableType(field.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                // An array of arrays or of lists counts as serializable here, and so does a list
                // of them below, while Unity serializes no such nested collection.
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(type.GetGenericArguments()[0]);
            }
            return !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
                && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly);
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null array, list or [Serializable] class value is copied as null here, whereas
            // Unity's serializer gives the copy an empty collection or a new default instance of
            // the class.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (depth > MaxDepth)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                return value;
            }
            object clone = type.IsValueType || type.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Flags))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(clone, CloneValue(field.GetValue(value), map, depth + 1));
                    }
                }
            }
            return clone;
        }
    }
}
