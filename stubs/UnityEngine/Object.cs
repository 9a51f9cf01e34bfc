// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        /// <summary>
        /// IDs count up from 1 for every object, clones included, unlike Unity, where objects made
        /// at run time get negative IDs.
        /// </summary>
        private int _instanceId = ++_nextInstanceId;
        private string _name;

        /// <summary>Set once the object is destroyed; it then compares equal to null.</summary>
        internal bool IsDestroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if (other != null && obj == null)
            {
                return false;
            }
            return this == obj;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return (IsDestroyed ? "null" : name) + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.IsDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return Cloner.Clone(original);
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.ScheduleDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target))
            {
                return;
            }
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                EngineHost.KeepOnLoad(go.transform.root.gameObject);
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object obj in EngineHost.FindActive(type))
            {
                return obj;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new System.Collections.Generic.List<Object>(EngineHost.FindActive(type)).ToArray();
        }

        /// <summary>A shallow copy with a fresh identity; the cloner fills in the rest.</summary>
        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = ++_nextInstanceId;
            return copy;
        }

        /// <summary>Called by the engine when the object is destroyed (after the life-cycle messages).</summary>
        internal virtual void OnEngineDestroy()
        {
            IsDestroyed = true;
        }
    }
}
