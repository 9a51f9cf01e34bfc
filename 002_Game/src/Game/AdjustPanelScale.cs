/*
 * Shrinks this GameObject to a fixed ratio when the root panel's window is narrower than the
 * UIRoot's manual width. Awake turns the component off unless a PanelBase sits on the same object.
 * Otherwise DoAdjust runs in Start and then every Update until it finds a parent, a UIRoot above
 * it and a UIPanel on that root. At that point it applies the scale if needed and disables itself.
 */
using UnityEngine;
using Game.Core.Gui.Panel;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            /// <summary>
            /// У░ЃТЋ┤panelтцДт░ЈжЂ┐тЁЇУбФУБЂтЅф
            /// </summary>
            [RequireComponent(typeof(UIPanel))]
            public class AdjustPanelScale : MonoBehaviour
            {
                /// <summary>
                /// Scale set on all three axes when the window is too narrow. With 0.9 the local
                /// scale becomes (0.9, 0.9, 0.9), whatever it was before.
                /// </summary>
                [SerializeField]
                private float _ratio = 0.9f;

                void Awake()
                {
                    if (GetComponent<PanelBase>() == null)
                    {
                        enabled = false;
                    }
                }
                // Use this for initialization
                void Start()
                {
                    DoAdjust();
                }

                // Update is called once per frame
                void Update()
                {
                    DoAdjust();
                }

                private void DoAdjust()
                {
                    // Each early return leaves the component enabled, so Update retries every
                    // frame until the hierarchy is in place.
                    if(transform.parent == null)
                    {
                        return;
                    }

                    UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
                    if (root == null)
                    {
                        return;
                    }
                    UIPanel panel = root.gameObject.GetComponent<UIPanel>();
                    if(panel == null)
                    {
                        return;
                    }
                    // Example: a window 960 wide against a manualWidth of 1136 takes the smaller
                    // scale. A window 1136 wide or wider leaves the scale untouched.
                    if(panel.GetWindowSize().x < root.manualWidth)
                    {
                        transform.localScale = Vector3.one*_ratio;
                    }
                    
                    // Reached only after every lookup succeeds. Disabling stops Update, so the
                    // check runs once per enable.
                    enabled = false;
                }
            }
        }
    }
}
