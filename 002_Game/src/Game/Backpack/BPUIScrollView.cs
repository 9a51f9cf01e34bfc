/*
 * Wraps a custom scroll view whose grid holds a fixed set of recycled item slots. Init finds the
 * slots once and wires each one's click, optional long-press and move-item events. DataBind
 * replaces the item list, sorting by a stat chosen from the first item's type, and binds slot i to
 * item i as either a BPMoveItem or a BPItem before repositioning. While the list scrolls, the grid
 * calls OnGridDragChange to rebind a recycled slot to a new index. Slot actions are re-sent as
 * BPUIScrollViewEvent; click, drag, drop and move are sent only for equipment items.
 */
using System.Collections.Generic;
using UnityEngine;
using TitanUtil;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Gui.Component;
using Game.Gui.Event;
using Game.Backpack.Stash;

namespace Game.Backpack
{
    public sealed class BPUIScrollView : MonoBehaviour
    {
        /// <summary>
        /// Above zero, each slot gets a UILongPress with this duration; at zero or below there is
        /// no long-press.
        /// </summary>
        [SerializeField]
        private float longPressDuration;
        private EventDispatcher<BPUIScrollViewEvent> _event;
        private UICustomScrollView _scrollView;
        private UICustomGrid _grid;
        private List<UIButton> _itemBtns;
        private List<VrItem> _items;
        /// <summary>
        /// Maps item uid to item. A repeated uid within one DataBind makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, VrItem> _itemLayerUid;
        private bool _initDone;

        public EventDispatcher<BPUIScrollViewEvent> Event
        {
            get
            {
                if (_event == null) _event = new EventDispatcher<BPUIScrollViewEvent>();
                return _event;
            }
            set
            {
                _event = value;
            }
        }

        void Awake()
        {
            if (!_initDone) Init();
        }

        void OnEnable()
        {
            // Init is guarded, so calling it from both Awake and OnEnable wires the slots only
            // once.
            if (!_initDone) Init();
        }

        void OnDestroy()
        {
            UnInit();
        }

        private void Init()
        {
            if (_initDone) return;
            _initDone = true;

            _scrollView = GetComponent<UICustomScrollView>();
            if (_scrollView == null)
                Log.Warn("Don't have UICustomScrollView component.");

            _grid = GetComponentInChildren<UICustomGrid>();
            if (_grid == null)
                Log.Warn("Don't have UICustomGrid child.");
            _grid.onDragChangeItem = OnGridDragChange;

            _itemBtns = new List<UIButton>();
            // Slots are collected only here, and their order becomes the index that DataBind and
            // HighLightItemBtn use.
            var svis = _grid.GetComponentsInChildren<UICustomScrollViewItem>();

            for (int i = 0; i < svis.Length; i++)
            {
                var btn = svis[i].gameObject.GetComponent<UIButton>();

                var el = btn.gameObject.GetAddComponent<UIEventListener>();
                // Assigning with = replaces any earlier onClick handler on that listener.
                el.onClick = OnItemBtnClick;

                if (longPressDuration > 0)
                {
                    var lp = btn.gameObject.GetAddComponent<UILongPress>();
                    lp.duration = this.longPressDuration;
                    lp.Event.AddListener(UILongPressEvent.LONG_PRESS, OnItemBtnLongPress);
                }

                var mi = btn.gameObject.GetComponent<UIMoveItem>();

                if(mi != null)
                {
                    mi.Event.AddListener(MoveItemEvent.ITEM_ON_DRAG, OnItemBtnDrag);
                    mi.Event.AddListener(MoveItemEvent.ITEM_ON_DROP, OnItemBtnDrop);
                    mi.Event.AddListener(MoveItemEvent.ITEM_ON_MOVE, OnItemBtnMove);
                }

                _itemBtns.Add(btn);
            }

            _items = new List<VrItem>();
            _itemLayerUid = new Dictionary<string, VrItem>();
        }

        /// <summary>
        /// Removes the long-press and move-item listeners that Init added, then drops all lists.
        /// </summary>
        private void UnInit()
        {
            if (_initDone)
            {
                var svis = _grid.GetComponentsInChildren<UICustomScrollViewItem>();

                for (int i = 0; i < svis.Length; i++)
                {
                    var btn = svis[i].gameObject.GetComponent<UIButton>();

                    if (btn == null || btn.gameObject == null)
                        continue;

                    if (longPressDuration > 0)
                    {
                        var lp = btn.gameObject.GetAddComponent<UILongPress>();
                        lp.Event.RemoveListener(UILongPressEvent.LONG_PRESS, OnItemBtnLongPress);
                    }

                    var mi = btn.gameObject.GetComponent<UIMoveItem>();

                    if (mi != null)
                    {
                        mi.Event.RemoveListener(MoveItemEvent.ITEM_ON_DRAG, OnItemBtnDrag);
                        mi.Event.RemoveListener(MoveItemEvent.ITEM_ON_DROP, OnItemBtnDrop);
                        mi.Event.RemoveListener(MoveItemEvent.ITEM_ON_MOVE, OnItemBtnMove);
                    }
                }

                _scrollView = null;
                _grid = null;
                _itemBtns.Clear();
                _itemBtns = null;
                _items.Clear();
                _items = null;
                _itemLayerUid.Clear();
                _itemLayerUid = null;
                _initDone = false;
            }
            this.Event = null;
        }

        private void Reposition()
        {
            if (!_initDone) return;
            // The grid lays out first, then the scroll view resets against that layout.
            _grid.Reposition();
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// Gives slot idx its hover colour as the default and resets every other slot. A negative
        /// idx changes nothing.
        /// </summary>
        private void HighLightItemBtn(int idx)
        {
            if (idx < 0) return;
            for (int i = 0; i < _itemBtns.Count; ++i)
            {
                if (i == idx)
                {
                    _itemBtns[i].defaultColor = _itemBtns[i].hover;
                }
                else
                {
                    _itemBtns[i].ResetDefaultColor();
                }
            }
        }

        /// <summary>
        /// Returns false only when the slot has no BPMoveItem, which lets callers fall back to
        /// BPItem. An out-of-range index clears the source and hides the slot.
        /// </summary>
        private bool MoveItemDataBind(int itemIdx, UICustomScrollViewItem scrollViewItem)
        {
            var mi = scrollViewItem.GetComponent<BPMoveItem>();
            if (mi == null) return false;

            bool valid = (itemIdx >= 0 && itemIdx < _items.Count);

            mi.sourceItem = valid ? _items[itemIdx] : null;
            mi.gameObject.SetActive(valid);

            return true;
        }

        private bool BPItemDataBind(int itemIdx, UICustomScrollViewItem scrollViewItem)
        {
            var bpItem = scrollViewItem.GetComponent<BPItem>();
            if (bpItem == null) return false;

            bool valid = (itemIdx >= 0 && itemIdx < _items.Count);

            bpItem.sourceItem = valid ? _items[itemIdx] : null;
            bpItem.gameObject.SetActive(valid);

            return true;
        }

        public void DataBind(BPItemInfos itemInfos)
        {
            _items.Clear();
            _itemLayerUid.Clear();

            // A null list returns after clearing, before any slot is rebound or the view
            // repositioned.
            if (itemInfos == null)
                return;

            if (itemInfos.Length > 0)
            {
                // Only the first item's type picks the sort key. Types not listed keep their input
                // order.
                switch (itemInfos[0].itemDesignData.type)
                {
                    case (int)ItemType.Weapon:
                        itemInfos.Sort(BPItemInfos.ComparisonType.AttackHigh);
                        break;
                    case (int)ItemType.Armor:
                        itemInfos.Sort(BPItemInfos.ComparisonType.DodgeHigh);
                        break;
                    case (int)ItemType.Decoration:
                        itemInfos.Sort(BPItemInfos.ComparisonType.LuckHigh);
                        break;
                    case (int)ItemType.Mount:
                        itemInfos.Sort(BPItemInfos.ComparisonType.PrecisionHigh);
                        break;
                }
            }

            for (var i = 0; i < itemInfos.Length; ++i)
            {
                _items.Add(itemInfos[i]);
                _itemLayerUid.Add(itemInfos[i].uid, itemInfos[i]);
            }

            // Slot i shows item i. With 8 slots and 5 items, slots 5 to 7 are hidden.
            for (var i = 0; i < _itemBtns.Count; ++i)
            {
                UICustomScrollViewItem svi = _itemBtns[i].GetComponent<UICustomScrollViewItem>();
                if (!MoveItemDataBind(i, svi))
                    BPItemDataBind(i, svi);
            }

            Reposition();
        }

        /// <summary>
        /// Rejects indices outside the item list without touching the slot; otherwise it binds the
        /// same way DataBind does.
        /// </summary>
        private bool OnGridDragChange(int idx, UICustomScrollViewItem scrollViewItem)
        {
            if (idx < 0 || idx >= _items.Count)
                return false;

            if (!MoveItemDataBind(idx, scrollViewItem))
                BPItemDataBind(idx, scrollViewItem);

            return true;
        }

        private void OnItemBtnClick(GameObject go)
        {
            if (go == null) return;
            var mi = go.GetComponent<BPMoveItem>();
            // Click is forwarded only for items whose itemCase is Equipment.
            if (mi == null || mi.sourceItem.itemDesignData.itemCase != (int)Game.Common.ItemCase.Equipment)
                return;
            this.Event.Dispatch(BPUIScrollViewEvent.ITEM_CLICK, new BPUIScrollViewEvent(mi));
        }

        private void OnItemBtnDrag(MoveItemEvent evt)
        {
            var svItem = evt.source.GetComponent<UICustomScrollViewItem>();
            // Highlighting comes before the equipment filter, so every dragged slot is
            // highlighted.
            HighLightItemBtn(svItem.Index);
            var mi = evt.source.GetComponent<BPMoveItem>();
            if (mi == null || mi.sourceItem.itemDesignData.itemCase != (int)Game.Common.ItemCase.Equipment)
                return;
            this.Event.Dispatch(BPUIScrollViewEvent.ITEM_DRAG, new BPUIScrollViewEvent(mi, evt.clone));
        }

        private void OnItemBtnDrop(MoveItemEvent evt)
        {
            // Drop undoes the drag highlight, whatever the item's case.
            evt.source.GetComponent<UIButton>().ResetDefaultColor();
            var mi = evt.source.GetComponent<BPMoveItem>();
            if (mi == null || mi.sourceItem.itemDesignData.itemCase != (int)Game.Common.ItemCase.Equipment)
                return;
            this.Event.Dispatch(BPUIScrollViewEvent.ITEM_DROP, new BPUIScrollViewEvent(mi, evt.clone, evt.dropSurface));
        }

        private void OnItemBtnMove(MoveItemEvent evt)
        {
            var mi = evt.source.GetComponent<BPMoveItem>();
            if (mi == null || mi.sourceItem.itemDesignData.itemCase != (int)Game.Common.ItemCase.Equipment)
                return;
            this.Event.Dispatch(BPUIScrollViewEvent.ITEM_MOVE, new BPUIScrollViewEvent(mi, evt.clone));
        }

        /// <summary>
        /// Long press is forwarded for any slot with a BPMoveItem, with no itemCase filter.
        /// </summary>
        private void OnItemBtnLongPress(UILongPressEvent evt)
        {
            var t = evt.target;
            if (t == null)
                return;
            var mi = t.GetComponent<BPMoveItem>();
            if (mi == null)
                return;
            this.Event.Dispatch(BPUIScrollViewEvent.ITEM_LONG_PRESS, new BPUIScrollViewEvent(mi));
        }
    }

    /// <summary>
    /// dragIcon is the clone taken from the move-item event, and dropSurface is set only for drops.
    /// </summary>
    public class BPUIScrollViewEvent : EventBase
    {
        public const int ITEM_CLICK = 1;
        public const int ITEM_DRAG = 2;
        public const int ITEM_DROP = 3;
        public const int ITEM_MOVE = 4;
        public const int ITEM_LONG_PRESS = 5;

        public BPUIScrollViewEvent(BPMoveItem target)
        {
            this.target = target;
        }

        public BPUIScrollViewEvent(BPMoveItem target, GameObject dragIcon)
        {
            this.target = target;
            this.dragIcon = dragIcon;
        }

        public BPUIScrollViewEvent(BPMoveItem target, GameObject dragIcon, GameObject dropSurface)
        {
            this.target = target;
            this.dragIcon = dragIcon;
            this.dropSurface = dropSurface;
        }

        public BPMoveItem target { get; private set; }
        public GameObject dragIcon { get; private set; }
        public GameObject dropSurface { get; private set; }
    }
}
