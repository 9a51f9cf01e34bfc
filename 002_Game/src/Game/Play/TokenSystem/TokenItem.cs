/*
 * One row of the token achievement list. It shows the reward item, its count and the needed token
 * count for an achievement id, and reports clicks on the row or its accept button through
 * clickTokenItemCb with that id. InitDeisgnTable must come before SetAchievementIDAndState,
 * because each state change redraws from both design tables.
 */
using Game.Core.Common;
using Game.Core.Extension;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using UnityEngine;
using System;

namespace Game.Play.TokenSystem
{
    public class TokenItem : MonoBehaviour
    {
        public ClickBtnCb clickTokenItemCb;
        public delegate void ClickBtnCb(int id);
        /// <summary>
        /// CantGet shows a disabled accept button, and CanGet enables both buttons. AlreadyGet
        /// hides the accept button and shows the dark overlay.
        /// </summary>
        public enum TokenBtnState
        {
            CantGet = 0,
            CanGet,
            AlreadyGet,
        }
        [SerializeField]
        private UIButton _itemBtn;
        [SerializeField]
        private UIButton _acceptBtn;
        [SerializeField]
        private UILabel _rewardLabel;
        [SerializeField]
        private UILabel _rewardCountLabel;
        [SerializeField]
        private UILabel _needTokenCountLabel;
        [SerializeField]
        private UILabel _acceptBtnLabel;
        [SerializeField]
        private UISprite _blackSprite;
        [SerializeField]
        private ItemIcon _itemIcon;

        private UILabelString _rewardLabelStr;
        private UILabelString _needTokenCountLabelStr;
        private int _achievementID;
        private TokenBtnState _state;
        private TokenAchievementDesignTable _taTable;
        private ItemDesignTable _iTable;

        public void InitDeisgnTable(TokenAchievementDesignTable taTable, ItemDesignTable iTable)
        {
            _taTable = taTable;
            _iTable = iTable;
        }
        public void SetAchievementIDAndState(int id, TokenBtnState state)
        {
            _achievementID = id;
            _state = state;
            UpdateItem();
        }

        /// <summary>
        /// Both buttons share ClickBtn, so either click reports the same achievement id. The label
        /// text helpers are attached here for UpdateItem; a missing label leaves its helper null,
        /// and that text is then skipped.
        /// </summary>
        void Awake()
        {
            if (_itemBtn != null)
            {
                UJUIEventListener.Get(_itemBtn.gameObject).onClick = ClickBtn;
            }
            if (_acceptBtn != null)
            {
                UJUIEventListener.Get(_acceptBtn.gameObject).onClick = ClickBtn;
            }
            if (_rewardLabel != null)
            {
                _rewardLabelStr = _rewardLabel.gameObject.GetAddComponent<UILabelString>();
            }
            if (_needTokenCountLabel != null)
            {
                _needTokenCountLabelStr = _needTokenCountLabel.gameObject.GetAddComponent<UILabelString>();
            }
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
        /// Drops the callback so a destroyed row no longer calls into its owner.
        /// </summary>
        void OnDestroy()
        {
            clickTokenItemCb = null;
        }
        private void ClickBtn(GameObject go)
        {
            if (clickTokenItemCb != null)
            {
                clickTokenItemCb(_achievementID);
            }
        }

        private void UpdateItem()
        {
            var taData = _taTable.GetDesignData(_achievementID);
            // An id with no design row hides the whole item instead of showing old data.
            if (taData == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            this.gameObject.SetActive(true);

            var rewardItemData = _iTable.GetDesignData(taData.rewardItem);
            var needTokenData = _iTable.GetDesignData(taData.token);

            _blackSprite.gameObject.SetActive(_state == TokenBtnState.AlreadyGet);

            _acceptBtn.gameObject.SetActive(!(_state == TokenBtnState.AlreadyGet));

            _itemBtn.isEnabled = _state == TokenBtnState.CanGet;
            _acceptBtn.isEnabled = _state == TokenBtnState.CanGet;
            _acceptBtn.SetState(_state == TokenBtnState.CanGet ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled,true);
            _itemIcon.SetItemID(taData.rewardItem);
            // Reward items of type 5, 6, 7 or 8 show no count number. Every other type shows
            // rewardCount, so a count of 3 shows "3".
            if (rewardItemData.type == 5 ||
                rewardItemData.type == 6 ||
                rewardItemData.type == 7 ||
                rewardItemData.type == 8)
            {
                _rewardCountLabel.text = string.Empty;
            }
            else
            {
                _rewardCountLabel.text = String.Format("{0}", taData.rewardCount);
            }
            if (_rewardLabelStr != null)
            {
                // Text id 791 is filled with the reward item name and count. Text id 790 below
                // takes the needed count and then the token item name, in that order.
                _rewardLabelStr.SetNewIdAndChangeText(791, rewardItemData.name, taData.rewardCount);
                
            }
            if (_needTokenCountLabelStr != null)
            {
                _needTokenCountLabelStr.SetNewIdAndChangeText(790, taData.needCount, needTokenData.name);   
            }
        }
    }
}
