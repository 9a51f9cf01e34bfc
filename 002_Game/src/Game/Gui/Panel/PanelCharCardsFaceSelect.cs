/*
 * Shows a panel of selectable character card faces in a custom scroll grid and reports user
 * actions through its Event dispatcher. Each CardsFaceSelectItem finds its sprite, coin and labels
 * by ID among the scroll item's children, and forwards clicks with the scroll item's index. The
 * panel turns these clicks into SELECT_CG_FACE events, and the back button into CLICK_BACK_BTN.
 * Callers fill cards by list index, or by scroll item through SetCardWhenItemChange as the grid
 * reports item changes. Event is null before OnPanelAwake and after OnPanelDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Gui.Component;
using Game.Play.CommonInfo;
using UnityEngine;

namespace Game.Gui.Panel
{
    public class PanelCharCardsFaceSelect : PanelBase
    {
        #region ---属性 ---
        /// <summary>
        /// How a card is filled: with a coin cost, with the select label, or not shown at all.
        /// </summary>
        public enum CardShowType
        {
            ShowCoin = 0,
            ShowDefault,
            NotShow,
        }
        #endregion
        #region --- 域 ---
        private UIPlayTween _playTween;
        [SerializeField]
        private UIButton _backBtn;

        [SerializeField]
        private UICustomGrid _grid;
        [SerializeField]
        private List<CardsFaceSelectItem> _itemList;

        #endregion
        #region --- 构造函数 ---
        public PanelCharCardsFaceSelect()
        {
        }
        #endregion
        #region --- 属性 ---

        /// <summary>
        /// Listeners must subscribe after OnPanelAwake has created the dispatcher.
        /// </summary>
        public EventDispatcher<PanelCharCardsFaceSelectEvent> Event { get; private set; }

        #endregion
        #region --- 功能函数 ---

        /// <summary>
        /// idx indexes _itemList directly, so it must lie between 0 and GetItemCount()-1. NotShow
        /// hides the card and leaves its face and labels as they were. ShowCoin hides the select
        /// label and shows the cost, so a cost of 30 reads "X 30".
        /// </summary>
        public void SetCardByListIndex(int idx, string atlasName, string spriteName, CardShowType type, int cost)
        {
            var item = _itemList[idx];
            switch (type)
            {
                case CardShowType.NotShow:
                item.SetActive(false);
                break;
                case CardShowType.ShowCoin:
                item.SetActive(true);
                item.SetSelectLabelActive(false);
                item.SetCoinActive(true);
                item.SetCoinCostLabel(cost);
                item.SetFace(atlasName, spriteName);
                break;
                case CardShowType.ShowDefault:
                item.SetActive(true);
                item.SetCoinActive(false);
                item.SetSelectLabelActive(true);
                item.SetFace(atlasName, spriteName);
                break;
                default:
                    break;
            }
        }

        public void SetCardWhenItemChange(UICustomScrollViewItem item, string atlasName, string spriteName, CardShowType type, int cost)
        {
            // Matches on the scroll item reference; an item that belongs to no entry in _itemList
            // is ignored.
            var idx = _itemList.FindIndex(card => card.Item.Equals(item));
            if (idx >= 0)
            {
                SetCardByListIndex(idx, atlasName, spriteName, type, cost);
            }
            
        }

        public int GetItemCount()
        {
            return _itemList.Count;
        }

        /// <summary>
        /// A null callback is ignored, and the previous callback stays in place.
        /// </summary>
        public void SetItemChangeIndexToShowItemCb(UICustomGrid.OnDragItemChangeIndex cb)
        {
            if (cb != null)
            {
                _grid.onDragChangeItem = cb;
            }
        }

        #endregion
        #region --- 内部实现 ---

        protected override void OnPanelAwake()
        {

            // Each item is initialised once here, and its clicks are routed to SelectCard.
            for (int i = 0; i < _itemList.Count; i++)
            {
                _itemList[i].InitItem();
                _itemList[i].onClick = SelectCard;
            }

            if (_backBtn != null)
            {
                EventDelegate.Add(_backBtn.onClick, ClickBackBtn);
            }
            Event = new EventDispatcher<PanelCharCardsFaceSelectEvent>();
	        _playTween = gameObject.GetAddComponent<UIPlayTween>();
	        _playTween.includeChildren = true;
	        _playTween.resetOnPlay = true;
	        _playTween.playDirection = AnimationOrTween.Direction.Forward;
        }
        protected override void OnPanelStart()
        {
        }
        
        protected override void OnPanelUpdate()
        {
        }
        protected override void OnPanelEnable()
        {
            _playTween.tweenGroup = (int)PanelPlayTweenGroup.OpenTween;

            // The one-shot callback makes ENTER_DONE fire once each time the panel opens.
            EventDelegate.Add(_playTween.onFinished, () =>
            {
                Event.Dispatch(PanelCharCardsFaceSelectEventType.ENTER_DONE);
            },true);

		    _playTween.Play(true);
        }
        protected override void OnPanelDisable()
        {
        }
        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        /// <summary>
        /// idx is the scroll item's Index passed by CardsFaceSelectItem.Click, not a position in
        /// _itemList.
        /// </summary>
        private void SelectCard(int idx)
        {
            Event.Dispatch(PanelCharCardsFaceSelectEventType.SELECT_CG_FACE, new PanelCharCardsFaceSelectEvent(idx));
        }

        private void ClickBackBtn()
        {
            Event.Dispatch(PanelCharCardsFaceSelectEventType.CLICK_BACK_BTN);
        }

        /// <summary>
        /// Plays the close tween group forward and deactivates the panel once it finishes.
        /// </summary>
        private void ClosePanel()
        {
            _playTween.tweenGroup = (int)PanelPlayTweenGroup.CloseTween;

            EventDelegate.Add(_playTween.onFinished, () =>
            {
                SetActive(false);
            }, true);

            _playTween.Play(true);
        }

        #endregion
    }

    /// <summary>
    /// Wraps one scroll item. InitItem finds the item's parts and must run before any of the
    /// setters.
    /// </summary>
    [Serializable]
    internal class CardsFaceSelectItem
    {

        #region --- sptireID ---
        /// <summary>
        /// Values matched against SpecifiedGameObjectID.ID on the item's children.
        /// </summary>
        private const int CgSptireID = 1;
        private const int CoinSptireID = 2;
        private const int BtnLableID = 3;
        private const int BtnLableWithCoinID = 4;
        #endregion
        #region --- 域 ---

        public OnClick onClick;

        [SerializeField]
        private UICustomScrollViewItem _item;
        private UIButton _btn;
        private UISprite _sprite;
        private UnityEngine.GameObject _coinGo;
        private UILabel _costLabel;
        private UILabel _selectLabel;
        private AssignAtlasCtrl _cgAssignCtrl;

        #endregion
        #region --- 委托 ---

        public delegate void OnClick(int idx);

        #endregion
        #region --- 构造函数 ---

        public CardsFaceSelectItem()
        {
        }

        #endregion
        #region --- 属性 ---

        public UICustomScrollViewItem Item
        {
            get
            {
                return _item;
            }
        }

        #endregion
        #region --- 功能函数 ---

        public void InitItem()
        {
            _btn = _item.GetComponentInChildren<UIButton>();
            // Inactive children are searched too, so hidden coin and label objects are still
            // found; children with any other ID are ignored.
            SpecifiedGameObjectID[] gos = _item.GetComponentsInChildren<SpecifiedGameObjectID>(true);
            for (int i = 0; i < gos.Length; i++)
            {
                UnityEngine.GameObject go = gos[i].gameObject;
                switch (gos[i].ID)
                {
                    case CgSptireID:
                        _sprite = go.GetComponent<UISprite>();
                        // A new AssignAtlasCtrl is added on each call; OnPanelAwake calls InitItem
                        // once per item.
                        _cgAssignCtrl = _sprite.gameObject.AddComponent<AssignAtlasCtrl>();
                        break;
                    case CoinSptireID:
                        _coinGo = go;
                        break;
                    case BtnLableID:
                        _selectLabel = go.GetComponent<UILabel>();
                        break;
                    case BtnLableWithCoinID:
                        _costLabel = go.GetComponent<UILabel>();
                        break;
                    default:
                        break;
                }
            }
            EventDelegate.Add(_btn.onClick, Click);
        }

        public void SetActive(bool active)
        {
            _item.gameObject.SetActive(active);
        }

        public void SetFace(string atlasName, string spriteName)
        {
            _cgAssignCtrl.SetAtlas(GuiPathDefine.CGROOT, atlasName, spriteName, null, new object[0]);
        }

        public void SetSelectLabelActive(bool active)
        {
            _selectLabel.gameObject.SetActive(active);
        }

        public void SetCoinActive(bool active)
        {
            _coinGo.SetActive(active);
        }

        public void SetCoinCostLabel(int cost)
        {
            _costLabel.text = string.Format("X {0}", cost);
        }

        private void Click()
        {
            if (onClick != null)
            {
                // Passes the scroll item's own Index, which the grid assigns.
                onClick.Invoke(_item.Index);
            }
        }

        #endregion

    }
}
