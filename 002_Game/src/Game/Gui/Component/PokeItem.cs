/*
 * Drives one slot of a pick-and-open item grid. It shows a covering top icon, the item icon and an
 * amount label, and it can rotate and reveal its item. Enabling the slot resets it to a covered,
 * empty state. A caller then sets the slot id and the item info, can play the rotation tween, and
 * reveals the item with SetItemOpened, which fades the top icon out. Pressing the item icon shows
 * a tooltip with the name and amount, and releasing it closes the tooltip. Destroying the slot
 * drops the item data.
 */
using Game.Core.Common;
using Game.Core.Extension;
using Game.Form.Row;
using UnityEngine;
using Game.Backpack;

namespace Game.Gui.Component
{
    public class PokeItem : MonoBehaviour
    {
        #region Serialize Fields

        [SerializeField]
        private UISprite _topIcon;

        [SerializeField]
        private ItemIcon _itemIcon;

        [SerializeField]
        private UILabel _itemAmountLabel;

        #endregion

        /// <summary>
        /// The value must match the tweenGroup set on the child tweeners, because UIPlayTween plays
        /// only the tweeners in its group.
        /// </summary>
        private enum TweenGroup
        {
            Rotate = 3,
        }

        private int _slotID;
        private int _itemAmount;
        private ItemDesignData _itemData;

        void Awake()
        {
            _itemIcon.gameObject.GetAddComponent<UIEventListener>().onPress = ItemOnPress;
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
        /// The reset runs each time the slot is enabled, so a reused slot starts covered and empty
        /// again.
        /// </summary>
        void OnEnable()
        {
            Init();
        }

        void OnDisable()
        {

        }

        void OnDestroy()
        {
            UnInit();
        }

        public UISprite TopIcon
        {
            get { return _topIcon; }
        }

        public int SlotID
        {
            get { return _slotID; }
        }

        public void SetSlotID(int slotID)
        {
            _slotID = slotID;
        }

        public void SetItemInfo(ItemDesignData itemData, int itemAmount)
        {
            _itemData = itemData;
            _itemAmount = itemAmount;
            ShowItemInfo();
        }

        /// <summary>
        /// Reveals the item by making the icon's sprite fully opaque and the top icon fully
        /// transparent. Nothing is shown or hidden as a GameObject.
        /// </summary>
        public void SetItemOpened()
        {
            ShowOpened();
        }

        public void RotateItem()
        {
            ShowRotation();
        }

        /// <summary>
        /// Unlike the mail item, the tooltip layout is chosen from the item data's own id. Ids 1
        /// and 2 give "amount name", and any other id gives "name x amount".
        /// </summary>
        private void ItemOnPress(GameObject go, bool state)
        {
            if (state)
            {
                if (_itemData != null)
                {
                    int itemId = _itemData.id;
                    string showContent;
                    if (itemId == 1 || itemId == 2)
                    {
                        showContent = string.Format("{0} {1}", _itemAmount, _itemData.name);
                    }
                    else
                    {
                        showContent = string.Format("{0} x {1}", _itemData.name, _itemAmount);
                    }
                    SingletonBase<Core.Scene.SceneGlobal>.Instance.ShowToolTip(showContent);
                    
                }
            }
            else
            {
                SingletonBase<Core.Scene.SceneGlobal>.Instance.CloseToolTip();
            }
        }
    
        /// <summary>
        /// Each reference is null-checked, so the reset works on a slot that is only partly wired.
        /// </summary>
        private void Init()
        {
            if (_topIcon != null)
            {
                _topIcon.alpha = 1;
            }

            if (_itemIcon != null)
            {
                _itemIcon.SetEmpty();
            }

            if (_itemAmountLabel != null)
            {
                _itemAmountLabel.text = string.Empty;
                _itemAmountLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the item data is cleared; the slot id and amount keep their values.
        /// </summary>
        private void UnInit()
        {
            if (_itemData != null)
            {
                _itemData = null;
            }
        }

        private void ShowItemInfo()
        {
            if (_itemData == null)
            {
                return;
            }

            _itemIcon.SetItemData(_itemData);

            // The integer type from the design data is cast straight to ItemType. Values outside
            // the listed cases fall to the default branch and show the amount.
            ItemType kind = (ItemType)_itemData.type;
            switch (kind)
            {
                case ItemType.Weapon:   //装备、冠、气泡
                case ItemType.Armor:
                case ItemType.Decoration:
                case ItemType.Mount:
                    {
                        _itemAmountLabel.gameObject.SetActive(false);
                    }
                    break;
                default:                        //其余道具、装备
                    {
                        _itemAmountLabel.gameObject.SetActive(true);

                        _itemAmountLabel.text = string.Format("{0}", _itemAmount);
                    }
                    break;
            }

            // The text is set for every type; the switch above decides whether it shows.
            _itemAmountLabel.text = string.Format("{0}", _itemAmount);
        }

        //道具打开后
        private void ShowOpened()
        {
            if (_itemIcon != null)
            {
                _itemIcon.GetComponent<UISprite>().alpha = 1;
            }

            if (_topIcon != null)
            {
                _topIcon.alpha = 0;
            }
        }

        /// <summary>
        /// resetOnPlay restarts the tweens from their start state on each call, so repeated
        /// rotations don't stack. The UIPlayTween component is added the first time and reused
        /// after that.
        /// </summary>
        private void ShowRotation()
        {
            UIPlayTween tween = this.gameObject.GetAddComponent<UIPlayTween>();
            tween.includeChildren = true;
            tween.tweenGroup = (int)TweenGroup.Rotate;
            tween.resetOnPlay = true;
            tween.Play(true);
        }
    }
}
