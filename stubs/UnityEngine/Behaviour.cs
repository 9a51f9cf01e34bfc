// Stand-in for the Unity engine (UnityEngine): Behaviour, a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                EngineHost.OnEnabledChanged(this);
            }
        }

        internal void SetEnabledRaw(bool value)
        {
            _enabled = value;
        }

        internal bool isActiveAndEnabled
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }
}
