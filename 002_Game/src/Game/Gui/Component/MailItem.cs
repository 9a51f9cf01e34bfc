/*
 * Shows one mail entry in a list: subject, content, deadline, a read marker and an optional item
 * icon that shows a tooltip when pressed. The caller fills it through the setters. SetItemIcon
 * stores the id that picks the tooltip layout, and SetItemData stores the item name and amount
 * that fill it, so the tooltip needs both. The press handler is bound once in Awake.
 */
using Game.Core.Common;
using Game.Core.Extension;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using UnityEngine;

namespace Game.Gui.Component
{
    public class MailItem : MonoBehaviour
    {
        #region Serialize Fields

        [SerializeField]
        private ItemIcon _itemIcon;

        [SerializeField]
        private UILabel _subjectLabel;

        [SerializeField]
        private UILabel _contentLabel;

        [SerializeField]
        private UILabel _deadlineLabel;

        [SerializeField]
        private UISprite _readSprite;

        #endregion

        private int _itemId;
        private int _itemAmount;
        private ItemDesignData _itemData;

        void Awake()
        {
            // GetAddComponent is used because the icon may or may not already carry a listener,
            // and assigning onPress replaces any earlier handler.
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
        /// Only stored here. Nothing is redrawn; the data is read later when the icon is pressed.
        /// </summary>
        public void SetItemData(ItemDesignData data, int itemAmount)
        {
            _itemData = data;
            _itemAmount = itemAmount;
        }

        /// <summary>
        /// An id of 0 hides the icon instead of loading it. The id is stored in both branches
        /// because the press handler uses it to choose the tooltip layout.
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
            _itemId = itemId;
        }

        public void SetSubject(string s) 
        {
            _subjectLabel.text = s;
        }

        public void SetContent(string s)
        {
            _contentLabel.text = s;
        }

        public void SetDeadline(string s) 
        {
            _deadlineLabel.text = s;       
        }

        public void SetRead(bool read)
        {
            _readSprite.gameObject.SetActive(read);
        }

        /// <summary>
        /// Read state comes from the visibility of the read sprite itself, so it matches whatever
        /// SetRead last set.
        /// </summary>
        public bool Read
        {
            get { return _readSprite.gameObject.activeSelf; }
        }
   
        /// <summary>
        /// A press down shows a tooltip only when item data has been set. A release always closes
        /// the tooltip, even if none was shown.
        /// </summary>
        private void ItemOnPress(GameObject go, bool state)
        {
            if (state)
            {
                if (_itemData != null)
                {
                    string showContent;
                    // Ids 1 and 2 put the amount first. With amount 50 and name N, this gives "50
                    // N"; any other id gives "N x 50".
                    if (_itemId == 1 || _itemId == 2)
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
    }
}
