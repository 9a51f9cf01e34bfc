using UnityEngine;

namespace Game.Gui.Component
{
    /// <summary>
    /// Gives a scene object a fixed id set in the inspector. It turns itself off in Start because
    /// it has no per-frame work.
    /// </summary>
    public class SpecifiedGameObjectID : MonoBehaviour
    {
        [SerializeField]
        private int _id;

        public int ID
        {
            get
            {
                return _id;
            }
        }

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            enabled = false;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
