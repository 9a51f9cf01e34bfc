using UnityEngine;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            public class CharacterItem : MonoBehaviour
            {
                [SerializeField]
                private int _character = 1;
                /// <summary>
                /// Set in the inspector and defaults to 1.
                /// </summary>
                public int Character { get { return _character; } }

                // Use this for initialization
                void Awake()
                {
                }

                // Use this for initialization
                void Start()
                {
                    // This component only carries data, so it disables itself to skip per-frame
                    // updates.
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
