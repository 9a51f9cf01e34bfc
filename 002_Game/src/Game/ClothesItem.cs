/*
 * Drives one clothes slot, made of an ItemIcon, a level label and a marker anchor. SetItemIcon
 * hides the icon for id 0; for any other id it shows the icon and loads that item. SetActive tints
 * the icon white or gray, and SetLevel writes the level number as text.
 */
using UnityEngine;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            public class ClothesItem : MonoBehaviour
            {
                [SerializeField]
                private ItemIcon _itemIcon;
                [SerializeField]
                private Transform _markPosition;
                [SerializeField]
                private UILabel _levelLabel;

                // Use this for initialization
                void Awake()
                {

                }

                // Use this for initialization
                void Start()
                {

                }

                // Update is called once per frame
                void Update()
                {

                }

                /// <summary>
                /// Id 0 marks an empty slot. The icon object is only hidden, not cleared, so the
                /// previously loaded item stays on it while it is invisible.
                /// </summary>
                public void SetItemIcon(int itemId)
                {
                    if (itemId == 0)
                    {
                        _itemIcon.gameObject.SetActive(false);
                    }
                    else
                    {
                        _itemIcon.gameObject.SetActive(true);
                        _itemIcon.SetItemID(itemId);
                    }
                }

                /// <summary>
                /// Only the icon tint changes: white when active, gray when not. The item shown
                /// stays the same.
                /// </summary>
                public void SetActive(bool active)
                {
                    if (active)
                    {
                        _itemIcon.Icon.color = Color.white;
                    }
                    else
                    {
                        _itemIcon.Icon.color = Color.gray;
                    }
                }

                public void SetLevel(int level)
                {
                    _levelLabel.text = level.ToString();
                }

                /// <summary>
                /// Returns the serialized anchor as is. It is null if the anchor was not assigned
                /// in the inspector.
                /// </summary>
                public Transform MarkPosition { get { return _markPosition; } }
            }
        }
    }
}
