/*
 * Runs an album screen with a right-hand list of slice/character items, a left-hand scrolling grid
 * of CG thumbnails and a full-size CG overlay. OnPanelAwake collects the children of both grids,
 * hooks their clicks and builds per-item lists that later calls index into. Clicks are not handled
 * here: they are sent through Event as a PanelAlbumEvent carrying the item's Index (1 for a slice,
 * 2 for a CG). An outside listener then calls back SetCg, SetBigCg and the other setters.
 * Enabling, closing and showing or hiding the big CG all share one UIPlayTween, and each sets
 * tweenGroup before Play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Gui.Panel;
using Game.Core.Gui;
using Game.Core.Event;
using Game.Core.Gui.Component;
using Game.Core.Extension;
using Game.Gui.Component;

namespace Game.Gui.Panel
{
    public class PanelAlbum : PanelBase
    {
        #region inspector variable
        [SerializeField]
        private UIButton _homeBtn;     // 首頁按鈕
        [SerializeField]
        private UISprite _bigCgSprite; // 大CG顯示
        [SerializeField]
        private UICustomScrollView _rightScrollView; // slice
        [SerializeField]
        private UICustomScrollView _leftScrollView; // CG
        #endregion

        #region variable
        /// <summary>
        /// Created in OnPanelAwake, so it is null until the panel has awoken.
        /// </summary>
        public EventDispatcher<PanelAlbumEvent> Event
        {
            get;
            private set;
        }

        private UICustomGrid _leftGrid;
        /// <summary>
        /// Built in the order that grid.GetChildList returns, so list position matches the child
        /// order at awake time.
        /// </summary>
        private List<GameObject> _rightViewItemList; // 右側slice列表
        private List<GameObject> _leftViewItemList; // 左側CG列表
        /// <summary>
        /// Position i in this list and the shadow and control lists is assumed to belong to
        /// _leftViewItemList[i]. That holds only when every left item has exactly one child tagged
        /// with each of IDs 1, 2 and 3.
        /// </summary>
        private List<GameObject> _leftViewItemDefaultList; // 對應CG列表,show特殊圖
        private List<GameObject> _leftViewItemShadowList; // 對應CG列表,show陰影
        private List<AssignAtlasCtrl> _assignCgCtrlList; // 對應CG設定檔
        private List<CharacterItem> _charItemList; // 右側角色設定檔
        private AssignAtlasCtrl _bigCgAssignCgCtrl; // 對應大CG設定檔

        private UIPlayTween _playTween;
        #endregion

        public void SetItemChangeIndexToShowItemCb(UICustomGrid.OnDragItemChangeIndex cb)
        {
            // A null callback is ignored, so the previously assigned callback stays in place.
            if (cb == null) return;
            _leftGrid.onDragChangeItem = cb;
        }

        public enum ShowType
        {
            ShowCG,          // 顯示CG圖
            ShowDefault,     // 顯示預設圖
            NotShow,         // 隱藏
        }

        // 設置item
        public void SetCg(int idx, string atlasName, string spriteName, ShowType type)
        {
            if (type == ShowType.ShowCG)
            {
                _leftViewItemList[idx].SetActive(true);
                _leftViewItemShadowList[idx].SetActive(true);
                _assignCgCtrlList[idx].SetAtlas(GuiPathDefine.CGROOT, atlasName, spriteName);
                _assignCgCtrlList[idx].gameObject.SetActive(true);
                _leftViewItemDefaultList[idx].SetActive(false);
            }
            else if (type == ShowType.NotShow)
            {
                // Only the item root is hidden. The children keep whatever state the last ShowCG
                // or ShowDefault call gave them.
                _leftViewItemList[idx].SetActive(false);
            }
            else
            {
                _leftViewItemList[idx].SetActive(true);
                _leftViewItemShadowList[idx].SetActive(false);
                _assignCgCtrlList[idx].gameObject.SetActive(false);
                _leftViewItemDefaultList[idx].SetActive(true);
            }
        }

        // 重整CG排序
        public void SetCgsReposition()
        {
            _leftGrid.Reposition();
            _leftScrollView.ResetPosition();
        }

        // 透過item設置圖,主要是用在Item Change event
        public void SetCgWhenItemChange(UICustomScrollViewItem item, string atlasName, string spriteName, ShowType type)
        {
            // Maps a grid item back to its slot. An item that was not collected at awake gets -1
            // and is ignored.
            int idx = _leftViewItemList.IndexOf(item.gameObject);
            if (idx >= 0)
            {
                SetCg(idx, atlasName, spriteName, type);
            }
        }

        // 設置大CG開關
        public void SetBigCgActive(bool active)
        {
            if (active)
            {
                _bigCgSprite.gameObject.SetActive(true);
                // The tween group chosen here decides which tweens on the panel play.
                _playTween.tweenGroup = 11;
                _playTween.Play(true);
            }
            else
            {
                _playTween.tweenGroup = 12;
                // The callback is registered as one-shot, so the sprite is hidden only after the
                // hide tween finishes. Until then IsBigCgActive still reports true.
                EventDelegate.Add(_playTween.onFinished, new EventDelegate.Callback(()=>
                {
                    _bigCgSprite.gameObject.SetActive(false);
                }), true);
                _playTween.Play(true);
            }
        }

        // 設置大CG圖
        public void SetBigCg(string atlasName, string spriteName)
        {
            _bigCgAssignCgCtrl.SetAtlas(GuiPathDefine.CGROOT, atlasName, spriteName);
            SetBigCgActive(true);
        }

        public bool IsBigCgActive()
        {
            return _bigCgSprite.gameObject.activeInHierarchy;
        }

        // 取得目前顯示CGitem數量
        public int GetCgItemCount()
        {
            return _leftViewItemList.Count;
        }

        // 取得該index角色id
        public int GetCharacterID(int idx)
        {
            // An index past the end falls back to 1. For example, with 3 character items,
            // GetCharacterID(5) returns 1.
            return (_charItemList.Count > idx)?_charItemList[idx].Character:1;
        }

        // 關閉效果
        public void ClosePanel()
        {
            _playTween.tweenGroup = 2;
            // The one-shot callback deactivates the panel first and then dispatches event 3.
            // Listeners therefore see the close after the tween has ended.
            EventDelegate.Add(_playTween.onFinished, new EventDelegate.Callback(() =>
            {
                SetActive(false);
                this.Event.Dispatch(3); // 關閉
            }), true);
            _playTween.Play(true);
        }

        protected override void OnPanelAwake()
        {
            this.Event = new EventDispatcher<PanelAlbumEvent>();
            // Right item
            if (_rightScrollView != null)
            {
                var grid = _rightScrollView.GetComponentInChildren<UICustomGrid>();
                _rightViewItemList = new List<GameObject>();
                _charItemList = new List<CharacterItem>();
                var itemList = grid.GetChildList();
                for (int i = 0; i < itemList.Count; ++i)
                {
                    var go = itemList[i].gameObject;
                    UJUIEventListener.Get(go).onClick = OnClickRightItem;
                    _rightViewItemList.Add(go);
                    // Each right item gets a CharacterItem, which GetCharacterID later reads by
                    // the same list position.
                    _charItemList.Add(go.GetAddComponent<CharacterItem>());
                }
            }

            // Left item
            if (_leftScrollView != null)
            {
                _leftGrid = _leftScrollView.GetComponentInChildren<UICustomGrid>();
                _leftViewItemList = new List<GameObject>();
                _assignCgCtrlList = new List<AssignAtlasCtrl>();
                _leftViewItemDefaultList = new List<GameObject>();
                _leftViewItemShadowList = new List<GameObject>();
                var itemList = _leftGrid.GetChildList();
                for (int i = 0; i < itemList.Count; ++i)
                {
                    var go = itemList[i].gameObject;
                    UJUIEventListener.Get(go).onClick = OnClickLeftItem;
                    _leftViewItemList.Add(go);
                    // The true argument includes inactive children, so tagged parts that start
                    // hidden are still found.
                    var ids = go.GetComponentsInChildren<SpecifiedGameObjectID>(true);
                    foreach (var id in ids)
                    {
                        if (id != null)
                        {
                            if (id.ID == 1)
                            {
                                // A new AssignAtlasCtrl is added on each awake rather than looked
                                // up.
                                _assignCgCtrlList.Add(id.gameObject.AddComponent<AssignAtlasCtrl>());
                            }
                            else if (id.ID == 2)
                            {
                                _leftViewItemDefaultList.Add(id.gameObject);
                            }
                            else if (id.ID == 3)
                            {
                                _leftViewItemShadowList.Add(id.gameObject);
                            }
                        }
                    }
                }
            }

            // Big CG
            _bigCgAssignCgCtrl = _bigCgSprite.gameObject.AddComponent<AssignAtlasCtrl>();
            // Clicking the enlarged CG closes it through the hide tween.
            UJUIEventListener.Get(_bigCgSprite.gameObject).onClick = OnClickBigCg;

            // 回主控台
            EventDelegate.Add(_homeBtn.onClick, new EventDelegate.Callback(()=> {
                ClosePanel();
            }));
            // These settings make every play start fresh and move forward, so each tweenGroup
            // switch replays from its start.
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
            _playTween.tweenGroup = 1;
            _playTween.Play(true);
            // The overlay is hidden immediately on enable without its hide tween, so the panel
            // reopens without a leftover big CG.
            _bigCgSprite.gameObject.SetActive(false);

            // reset
            for (int i = 0; i < _rightViewItemList.Count; ++i)
            {
                var toggle = _rightViewItemList[i].GetComponent<UIToggle>();
                // Resets the toggles so only the first right item is selected. Items without a
                // UIToggle are skipped.
                if (toggle != null && i == 0)
                {
                    toggle.Set(true);
                }
                else if(toggle != null && i != 0)
                {
                    toggle.Set(false);
                }
            }
        }

        protected override void OnPanelDisable()
        {

        }

        protected override void OnPanelDestroy()
        {
            
        }

        private void OnClickRightItem(GameObject go)
        {
            var item = go.GetComponent<UICustomScrollViewItem>();
            // item.Index comes from the scroll view item, not from this panel's list position.
            this.Event.Dispatch(1, new PanelAlbumEvent(item.Index)); // 改變slice
        }

        private void OnClickLeftItem(GameObject go)
        {
            var item = go.GetComponent<UICustomScrollViewItem>();
            this.Event.Dispatch(2, new PanelAlbumEvent(item.Index)); // 改變CG
        }

        private void OnClickBigCg(GameObject go)
        {
            SetBigCgActive(false);
        }
    }

    public sealed class PanelAlbumEvent : EventBase
    {
        // 給的資料
        private object _value;

        public PanelAlbumEvent() { }

        /// <summary>
        /// The value is stored as object. The click handlers pass an int index, so listeners must
        /// cast Value back.
        /// </summary>
        public PanelAlbumEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
