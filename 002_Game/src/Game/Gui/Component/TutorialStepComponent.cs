/*
 * Marks a tutorial step object with the kind of next-step action it expects and exposes its
 * "model_position" child as the parent for a model. It disables itself in Start, so Update never
 * runs.
 */
using UnityEngine;

namespace Game.Gui.Component
{
    public class TutorialStepComponent : MonoBehaviour
    {
        public DoNextStepType Type
        {
            get { return _type; }
        }

        public Transform ModelParent
        {
            get { return _modelPos; }
        }

        [SerializeField]
        private DoNextStepType _type;

        private Transform _modelPos;

        void Awake()
        {
            // FindChild returns null when there is no such child, so ModelParent can be null.
            _modelPos = transform.FindChild("model_position");
        }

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
