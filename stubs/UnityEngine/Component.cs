// Stand-in for the Unity engine (UnityEngine): Component, a part attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject != null ? _gameObject.transform : null; }
        }

        public Renderer renderer
        {
            get { return _gameObject.renderer; }
        }

        public Animation animation
        {
            get { return _gameObject.animation; }
        }

        public AudioSource audio
        {
            get { return _gameObject.GetComponent<AudioSource>(); }
        }

        internal override string GetName()
        {
            return _gameObject != null ? _gameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        internal void Attach(GameObject go)
        {
            _gameObject = go;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }
}
