// Stand-in for the Unity engine (UnityEngine): GameObject, a node of the scene holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private readonly Transform _transform;
        private bool _activeSelf = true;
        private int _layer;
        private string _tag = "Untagged";

        /// <summary>An asset, not in the scene: never active in the hierarchy, never found, left alone by level loads.</summary>
        private bool _isPrefab;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.Attach(this);
            Components.Add(_transform);
            EngineHost.Register(this);
        }

        private GameObject(string name, bool isPrefab)
        {
            this.name = name;
            _isPrefab = isPrefab;
            _transform = new Transform();
            _transform.Attach(this);
            Components.Add(_transform);
        }

        /// <summary>A blank prefab placeholder for an asset that can't be loaded here.</summary>
        internal static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>For the cloner: a node whose transform is a copy of the original's.</summary>
        internal GameObject(GameObject original, Transform transformCopy)
        {
            name = original.name;
            _activeSelf = original._activeSelf;
            _layer = original._layer;
            _tag = original._tag;
            _transform = transformCopy;
            _transform.Attach(this);
            Components.Add(_transform);
            EngineHost.Register(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return _layer; }
            // Any value is stored here, unlike Unity, which rejects a layer outside 0 to 31 with
            // an error.
            set { _layer = value; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is stored here, unlike Unity, which throws for a tag that is not defined
            // in the project's tag list.
            set { _tag = value; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || IsDestroyed || _isPrefab)
                {
                    return false;
                }
                Transform parent = _transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }

        /// <summary>
        /// This is internal here and does not check the tag, unlike Unity, where CompareTag is
        /// public and reports an error for a tag that is not defined.
        /// </summary>
        internal bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                EngineHost.OnActiveChanged(this, isActive);
            }
        }

        /// <summary>Sets the flag without the life-cycle messages (for the cloner).</summary>
        internal void SetActiveRaw(bool value)
        {
            _activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return _transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: " + componentType.FullName + " can't be added as a component");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.RequiredType) == null)
                {
                    AddComponent(require.RequiredType);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            Components.Add(component);
            EngineHost.OnComponentAdded(component);
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            CollectOwn(found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T[] found = GetComponentsInParent<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        /// <summary>
        /// This is private here, while Unity makes the overload that takes includeInactive public.
        /// </summary>
        private T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    t.gameObject.CollectOwn(found);
                }
            }
            return found.ToArray();
        }

        private void CollectOwn<T>(List<T> found)
        {
            foreach (Component component in Components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(found);
            foreach (Transform child in _transform.Children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (go.name != first || !go.activeInHierarchy || (fromRoot && go.transform.parent != null))
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                Transform found = go.transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // The tag is not checked here, unlike Unity, which throws for a tag that is not
            // defined.
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (go._tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Every primitive gets only a MeshRenderer and a BoxCollider here, while Unity also
            // adds a MeshFilter holding the shape's mesh and picks a matching collider, such as a
            // SphereCollider for a sphere.
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
