/*
 * Drives a dressing-room screen. Buttons, a drag area and a scrolling grid of clothes slots turn
 * input into PanelDressingRoomEvent dispatches on Event, while the caller pushes data in through
 * SetCharId, SetDesignTable, SetClothesList and SetUsingClothes. The grid reuses a fixed pool of
 * ClothesItem slots: each slot's UICustomScrollViewItem.Index says which entry of _clothesList it
 * shows, and ItemDataBind refreshes a slot whenever the list, the equipped item or the scroll
 * position changes. A long press opens the clothes info view; while it is open, zoom, camera and
 * list clicks are ignored until the background is clicked.
 */
namespace Game.Gui.Panel
{
    using System.Collections.Generic;
    using Game.Clothes;
    using Game.Core.Event;
    using Game.Core.Extension;
    using Game.Form.Row;
    using Game.Form.Table;
    using Game.Gui.Component;
    using TitanUtil;
    using UnityEngine;

    public class PanelDressingRoom : Core.Gui.Panel.PanelBase
    {
        #region Inspector Accessible
        [SerializeField]
        private UIButton _zoomInBtn;

        [SerializeField]
        private UIButton _zoomOutBtn;

        [SerializeField]
        private UIButton _cameraBtn;

        [SerializeField]
        private UIButton _homeBtn;

        [SerializeField]
        private UIButton _shopBtn;

        [SerializeField]
        private UIClothesInfo _uiClothesInfo;

        [SerializeField]
        private UICustomGrid _grid;

        [SerializeField]
        private UISprite _usingMark;

        /// <summary>
        /// Fixed pool of slot objects that the grid rebinds to different list indexes as it
        /// scrolls.
        /// </summary>
        [SerializeField]
        private List<ClothesItem> _clothesItemList;

        [SerializeField]
        private GameObject _dragArea;

        [SerializeField]
        private GameObject _blackBackground;

        /// <summary>
        /// Seconds a slot must be held before its long press opens the info view.
        /// </summary>
        [SerializeField]
        private float _longPressDuration = 0.3f;
        #endregion

        /// <summary>
        /// List index of the equipped or last clicked clothes; a click on this index is ignored.
        /// </summary>
        private int _curClothesIdx;

        /// <summary>
        /// Item id that receives the using mark during binding.
        /// </summary>
        private int _curEquipItemId;
       
        private Vector3 _pressPos;

        /// <summary>
        /// The panel's own copy of the clothes; SetClothesList refills it instead of keeping the
        /// caller's list.
        /// </summary>
        private List<ClothesBase> _clothesList = new List<ClothesBase>();

        /// <summary>
        /// Only clothes whose CharId equals this value are shown as active and can be clicked.
        /// </summary>
        private int _charId;

        private ItemDesignTable _itemTable;

        public PanelDressingRoom()
        {
        }

        public EventDispatcher<PanelDressingRoomEvent> Event { get; private set; }

        protected override void OnPanelAwake()
        {
            this.Event = new EventDispatcher<PanelDressingRoomEvent>();

            EventDelegate.Add(this._zoomInBtn.onClick, new EventDelegate.Callback(this.ZoomInOnClick));
            EventDelegate.Add(this._zoomOutBtn.onClick, new EventDelegate.Callback(this.ZoomOutOnClick));
            EventDelegate.Add(this._cameraBtn.onClick, new EventDelegate.Callback(this.CameraOnClick));
            EventDelegate.Add(this._homeBtn.onClick, new EventDelegate.Callback(this.HomeOnClick));
            EventDelegate.Add(this._shopBtn.onClick, new EventDelegate.Callback(this.ShopOnClick));

            // Handlers are attached to each slot object once. Because the slots are reused, the
            // handlers read the slot's current index when the event fires.
            for (int i = 0; i < _clothesItemList.Count; i++)
            {
                // 註冊欄位上點擊事件
                _clothesItemList[i].gameObject.GetAddComponent<UIEventListener>().onClick = ListButtonOnClick;

                // 註冊長按事件
                var longPress = _clothesItemList[i].gameObject.GetAddComponent<UILongPress>();
                longPress.duration = _longPressDuration;
                longPress.Event.AddListener((int)UILongPressEvent.LONG_PRESS, ListButtonOnLongPress);
            }

            if (this._dragArea != null)
            {
                this._dragArea.GetAddComponent<UIEventListener>().onDrag = this.AreaOnDrag;
            }

            if (this._blackBackground != null)
            {
                this._blackBackground.GetAddComponent<UIEventListener>().onClick = this.AreaOnClick;
            }

            // Called when scrolling moves a slot to a new index.
            this._grid.onDragChangeItem = OnGridDragChange;
        }

        protected override void OnPanelStart()
        { 
        }

        /// <summary>
        /// Closes any info view left open from a previous visit.
        /// </summary>
        protected override void OnPanelEnable()
        {
            this._grid.Reposition();
            this._uiClothesInfo.gameObject.SetActive(false);
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelUpdate()
        { 
        }

        protected override void OnPanelDestroy()
        {
            this.Event = null;
        }

        public void SetCharId(int charId)
        {
            this._charId = charId;
        }

        public void SetDesignTable(ItemDesignTable itemTable)
        {
            this._itemTable = itemTable;
        }
        
        /// <summary>
        /// Replaces the list, rebinds pool slot i to list index i and scrolls back to the start.
        /// itemId sets which entry is equipped, and slots past the end of the list are hidden.
        /// </summary>
        public void SetClothesList(List<ClothesBase> list, int itemId)
        {
            this._clothesList.Clear();
            // The mark is detached from whichever slot held it before the slots are rebound.
            this._usingMark.gameObject.transform.parent = this._grid.transform;

            this._curEquipItemId = itemId;

            for (int i = 0; i < list.Count; i++)
            {
                this._clothesList.Add(list[i]);
            }

            for (int i = 0; i < this._clothesItemList.Count; i++)
            {
                var scrollViewItem = this._clothesItemList[i].gameObject.GetComponent<UICustomScrollViewItem>();
                this.ItemDataBind(i, scrollViewItem);
            }

            var scrollView = this._grid.gameObject.transform.parent.GetComponent<UICustomScrollView>();

            scrollView.ResetPosition();
            this._grid.Reposition();
        }

        /// <summary>
        /// Moves the equipped state to list entry index; indexes at or past the end are ignored.
        /// Only the slot currently showing that index is rebound, which moves the single mark onto
        /// it.
        /// </summary>
        public void SetUsingClothes(int index)
        {
            if (index + 1 > this._clothesList.Count)
            {
                return;
            }

            this._curEquipItemId = this._clothesList[index].ItemId;

            for (var i = 0; i < this._clothesItemList.Count; ++i)
            {
                var scrollViewItem = this._clothesItemList[i].gameObject.GetComponent<UICustomScrollViewItem>();
                if (scrollViewItem.Index == index)
                {
                    this.ItemDataBind(index, scrollViewItem);
                }
            }
        }

        /// <summary>
        /// Fills the info view from the clothes entry and its design row, then shows it; the design
        /// table must be set first.
        /// </summary>
        public void SetClothesInfo(int index)
        {
            if (this._itemTable == null)
            {
                Log.Warn("item design table is null.");
                return;
            }

            // 服飾資訊需要注意很多種屬性，要綜合各表想出設計
            var clothes = this._clothesList[index];
            ItemDesignData itemData = this._itemTable.GetDesignData(clothes.ItemId);
            this._uiClothesInfo.SetItemIcon(clothes.ItemId);
            this._uiClothesInfo.SetItemName(itemData.name);
            this._uiClothesInfo.SetLevel(clothes.Level);
            this._uiClothesInfo.SetDesc(clothes.AbilityData);
            this._uiClothesInfo.gameObject.SetActive(true);
        }

        public void ActiveInfoUI(bool active)
        {
            this._uiClothesInfo.gameObject.SetActive(active);
        }

        /// <summary>
        /// Fills a slot from list entry itemIdx, or hides the slot when the index is outside the
        /// list. It returns false only when the slot has no ClothesItem. Binding the equipped item
        /// also records its index in _curClothesIdx.
        /// </summary>
        private bool ItemDataBind(int itemIdx, UICustomScrollViewItem scrollViewItem)
        {
            ClothesItem itemScript = scrollViewItem.GetComponent<ClothesItem>();
            if (itemScript == null)
            {
                return false;
            }

            bool itemData = itemIdx >= 0 && itemIdx < this._clothesList.Count;
            if (itemData)
            {
                itemScript.SetItemIcon(this._clothesList[itemIdx].ItemId);
                itemScript.SetLevel(this._clothesList[itemIdx].Level);
                if (this._clothesList[itemIdx].ItemId == this._curEquipItemId)
                {
                    this._curClothesIdx = itemIdx;
                    this._usingMark.gameObject.transform.parent = itemScript.MarkPosition;
                    this._usingMark.gameObject.transform.localPosition = Vector3.zero;
                    this._usingMark.gameObject.SetActive(true);
                }
                else if (this._usingMark.gameObject.transform.parent == itemScript.MarkPosition)
                {
                    this._usingMark.gameObject.SetActive(false);
                }
                
                // Clothes that belong to another character stay visible but are set inactive.
                if (this._clothesList[itemIdx].CharId == this._charId)
                {
                    itemScript.SetActive(true);
                }
                else
                {
                    itemScript.SetActive(false);
                }
            }

            scrollViewItem.gameObject.SetActive(itemData);
            return true;
        }

        #region Event Handler
        /// <summary>
        /// Ignored while the info view is open, as are the camera and list clicks; the home and
        /// shop buttons still work.
        /// </summary>
        private void ZoomInOnClick()
        {
            if (this._uiClothesInfo.gameObject.activeSelf)
            {
                return;
            }

            this.Event.Dispatch(PanelDressingRoomEventType.ZOOM_IN_ON_CLICK, new PanelDressingRoomEvent());
        }

        private void ZoomOutOnClick()
        {
            if (this._uiClothesInfo.gameObject.activeSelf)
            {
                return;
            }

            this.Event.Dispatch(PanelDressingRoomEventType.ZOOM_OUT_ON_CLICK, new PanelDressingRoomEvent());
        }

        private void CameraOnClick()
        {
            if (this._uiClothesInfo.gameObject.activeSelf)
            {
                return;
            }

            this.Event.Dispatch(PanelDressingRoomEventType.CAMERA_ON_CLICK, new PanelDressingRoomEvent());
        }

        private void HomeOnClick()
        {
            this.Event.Dispatch(PanelDressingRoomEventType.HOME_ON_CLICK, new PanelDressingRoomEvent());
        }

        private void ShopOnClick()
        {
            this.Event.Dispatch(PanelDressingRoomEventType.SHOP_ON_CLICK, new PanelDressingRoomEvent());
        }

        private void AreaOnDrag(GameObject go, Vector2 delta)
        {
            // The drag delta travels as the event's Value.
            this.Event.Dispatch(PanelDressingRoomEventType.ON_DRAG, new PanelDressingRoomEvent(delta));
        }

        private void AreaOnClick(GameObject go)
        {
            if (this._uiClothesInfo.gameObject.activeSelf)
            {
                this._uiClothesInfo.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ignores clicks while the info view is open, on unbound slots (Index -1), on the already
        /// selected entry and on another character's clothes. Otherwise it records the index and
        /// sends it as the event's Value.
        /// </summary>
        private void ListButtonOnClick(GameObject go)
        {
            if (this._uiClothesInfo.gameObject.activeSelf)
            {
                return;
            }

            var scrollViewItem = go.GetComponent<UICustomScrollViewItem>();
            if (scrollViewItem == null)
            {
                return;
            }

            var idx = scrollViewItem.Index;
            if (idx == -1)
            {
                return;
            }

            if (idx == this._curClothesIdx)
            {
                return;
            }

            if (this._clothesList[idx].CharId != this._charId)
            {
                return;
            }

            this._curClothesIdx = idx;
            this.Event.Dispatch(PanelDressingRoomEventType.CLOTHES_ON_CLICK, new PanelDressingRoomEvent(idx));
        }

        /// <summary>
        /// Opens the info view for whatever index the held slot currently shows.
        /// </summary>
        private void ListButtonOnLongPress(UILongPressEvent e)
        {
            GameObject go = e.target;
            if (go == null)
            {
                return;
            }
            
            var scrollViewItem = go.GetComponent<UICustomScrollViewItem>();
            if (scrollViewItem == null)
            {
                return;
            }
            
            this.SetClothesInfo(scrollViewItem.Index);
        }

        /// <summary>
        /// Refuses out-of-range indexes with false and leaves that slot unbound.
        /// </summary>
        private bool OnGridDragChange(int idx, UICustomScrollViewItem scrollViewItem)
        {
            // 判斷是否為超過範圍
            if (idx < 0 || idx >= this._clothesList.Count)
            {
                return false;
            }

            ItemDataBind(idx, scrollViewItem);
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Value holds an int list index for clothes clicks, a Vector2 delta for drags, and null for
    /// the other events.
    /// </summary>
    public sealed class PanelDressingRoomEvent : EventBase
    {
        private object _value;
        public PanelDressingRoomEvent()
        {
        }

        public PanelDressingRoomEvent(object value)
        {
            this._value = value;
        }

        public object Value
        {
            get
            {
                return this._value;
            }
        }
    }
}
