using UnityEngine;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            public class EndingMenuRelationshipItem : MonoBehaviour
            {
                [SerializeField]
                private int[] _charIDs;
                /// <summary>
                /// Set in the inspector. The component disables itself after Start.
                /// </summary>
                public int[] CharIDs { get { return _charIDs; } }

                // Use this for initialization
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
    }
}
