/*
 * Lets the player pick a gift for a character from the potions in the backpack, choose none, or
 * ask for the shop. SetTargetChar reads the character's present data from PresentTbl and builds
 * the list of matching backpack potions. OnEnable then initializes the pooled scroll items and
 * binds them, and the grid's drag callback rebinds recycled items as the list scrolls. Clicking an
 * item asks for confirmation through the scene's notice message. A confirmed choice, like the none
 * button, looks up a map event ID and dispatches SELECTED with it, while the shop button
 * dispatches SHOP. Player and PresentTbl must be set before SetTargetChar, which must run before
 * enabling because binding happens only in OnEnable.
 */
using UnityEngine;

namespace Game.Avg
{
    using TitanUtil;
    using Game.Backpack;
    using Game.Backpack.Stash;
    using Game.Common;
    using Game.Core.Event;
    using Game.Core.Extension;
    using Game.Form.Table;
    using Game.Gui.Component;
    using Game.Play;
    using Game.Core.Scene;
    using System;
    using System.Collections.Generic;

    public sealed class AvgUIPresentOptions : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Created on first access, so listeners can subscribe before the component has been
        /// enabled.
        /// </summary>
        public EventDispatcher<AvgUIPresentOptionsEvent> Event
        {
            get
            {
                if (_event == null)
                    _event = new EventDispatcher<AvgUIPresentOptionsEvent>();

                return _event;
            }
            private set
            {
                _event = value;
            }
        }

        #endregion

        #region Properties

        private EventDispatcher<AvgUIPresentOptionsEvent> _event;

        private Player _player;
        private SceneGlobal _sceneGlobal;

        private UICustomScrollView _scrollView;
        private UICustomGrid _grid;

        /// <summary>
        /// Every pooled scroll item, in the order found under the grid; OnEnable binds item i to
        /// data index i.
        /// </summary>
        private List<UICustomScrollViewItem> _optionItems;
        private Dictionary<UICustomScrollViewItem, OptionItemInfo> _optionItemInfo;
        /// <summary>
        /// Finds the pooled scroll item from the GameObject that raised a click.
        /// </summary>
        private Dictionary<GameObject, UICustomScrollViewItem> _goLookupOpItem;

        private AvgPresentDesignTable.AvgPresentData _presentData;
        private BPItemInfos _dataSource;

        private UITweener[] _twns;
        private bool _initDone;

        [SerializeField]
        private int itemNum;

        [SerializeField]
        private UIButton btnNone;
        [SerializeField]
        private UIButton btnShop;

        #endregion

        public Player Player
        {
            set
            {
                _player = value;
            }
        }

        public AvgPresentDesignTable PresentTbl { private get; set; }
        public SceneGlobal SceneGlobal
        {
            set
            {
                _sceneGlobal = value;
            }
        }

        public bool Active
        {
            set
            {
                // Tweens play only on a real change, forward when shown and backward when hidden.
                // Showing an inactive object runs OnEnable first, so Init is already done when the
                // check runs.
                bool change = gameObject.activeInHierarchy != value;

                gameObject.SetActive(value);

                if (_initDone && change)
                    PlayTween(value);
            }
        }

        #region Init/UnInit
        private void OnEnable()
        {
            // Init returns at once after the first call, but items are rebound on every enable
            // from the list SetTargetChar last built.
            Init();
            DataBind();
        }

        private void OnDestroy()
        {
            UnInit();
        }

        private void Init()
        {
            if (_initDone)
                return;

            _initDone = true;

            UICustomScrollView[] svs = transform.GetComponentsInChildren<UICustomScrollView>(true);
            if (svs.Length == 0)
                Log.Warn("Don't have UICustomScrollView component.");

            _scrollView = svs[0];

            UICustomGrid[] grids = transform.GetComponentsInChildren<UICustomGrid>(true);
            if (grids.Length == 0)
                Log.Warn("Don't have UICustomGrid child.");

            _grid = grids[0];
            _grid.onDragChangeItem = OnGridDragChange;

            _optionItems = new List<UICustomScrollViewItem>();
            _optionItemInfo = new Dictionary<UICustomScrollViewItem, OptionItemInfo>();
            _goLookupOpItem = new Dictionary<GameObject, UICustomScrollViewItem>();

            UICustomScrollViewItem[] opItems = _grid.GetComponentsInChildren<UICustomScrollViewItem>(true);

            // Example: with 2 items under the grid and itemNum set to 6, four clones of the first
            // item are added beside it. With no items, nothing can be cloned.
            if (opItems.Length > 0 && opItems.Length < itemNum)
            {
                GameObject prefab = opItems[0].gameObject;
                GameObject parent = opItems[0].transform.parent.gameObject;

                for (int i = 0; i < (itemNum - opItems.Length); ++i)
                    NGUITools.AddChild(parent, prefab);
            }

            // The grid is searched again so the clones just added are included.
            foreach (UICustomScrollViewItem item in _grid.GetComponentsInChildren<UICustomScrollViewItem>(true))
            {
                item.gameObject.GetAddComponent<UIEventListener>().onClick = OnOptionItemClick;
                _optionItems.Add(item);
                _optionItemInfo.Add(item, new OptionItemInfo
                {
                    icon = item.GetComponentInChildren<ItemIcon>(),
                    label = item.GetComponentInChildren<UILabel>(),
                });
                _goLookupOpItem.Add(item.gameObject, item);
            }

            // Gathered without including inactive children, so tweeners under objects that are
            // inactive at this point are not played.
            _twns = GetComponentsInChildren<UITweener>();

            btnNone.gameObject.GetAddComponent<UIEventListener>().onClick = OnBtnNoneClick;
            btnShop.gameObject.GetAddComponent<UIEventListener>().onClick = OnBtnShopClick;
        }

        private void UnInit()
        {
            if (_initDone)
            {
                _scrollView = null;
                _grid = null;

                _optionItems.Clear();
                _optionItems = null;

                _optionItemInfo.Clear();
                _optionItemInfo = null;

                _goLookupOpItem.Clear();
                _goLookupOpItem = null;

                _initDone = false;
            }
        }
        #endregion

        #region private method

        private void ShowSysMsg(SysMsgID contentID, Action confirmCb, Action cancelCb, params object[] contentArgs)
        {
            // Without a SceneGlobal no confirmation appears, so item clicks have no effect.
            if (_sceneGlobal == null)
                return;

            _sceneGlobal.ShowNoticeMsg(contentID, confirmCb, cancelCb, contentArgs);
        }

        private void SelectedDone(int itemID)
        {
            // Stays 0 when no present data was found for the character.
            int mapEventID = 0;

            if (_presentData != null)
                mapEventID = _presentData.GetMapEventID(itemID);

            AvgUIPresentOptionsEvent.Selected avgEventData = new AvgUIPresentOptionsEvent.Selected { EventID = mapEventID };
            Event.Dispatch(AvgUIPresentOptionsEvent.SELECTED, new AvgUIPresentOptionsEvent(avgEventData));
        }

        private void DataBindItem(int dataIdx, UICustomScrollViewItem svItem)
        {
            VrItem item = null;

            // Indexes outside the data list bind null, which hides the item and leaves its label
            // empty and its icon without data.
            if (_dataSource != null && dataIdx >= 0 && dataIdx < _dataSource.Length)
                item = _dataSource[dataIdx];

            OptionItemInfo info = _optionItemInfo[svItem];
            info.item = item;
            info.icon.SetItemData(item == null ? null : item.itemDesignData);
            // The label shows how many of that item the backpack holds, queried at bind time.
            info.label.text = item == null ? string.Empty : _player.PlayerBackpack.GetItemCount(item.id).ToString();
            svItem.gameObject.SetActive(item == null ? false : true);
        }

        private void DataBind()
        {
            for (int i = 0; i < _optionItems.Count; ++i)
                DataBindItem(i, _optionItems[i]);

            // Layout and scroll position are reset after every item is bound.
            _grid.Reposition();
            _scrollView.ResetPosition();
        }

        public void SetTargetChar(int charID)
        {
            // Both are cleared first, so an unknown character or a missing player leaves an empty
            // list.
            _presentData = null;
            _dataSource = null;

            if (PresentTbl != null)
                _presentData = PresentTbl.GetAvgPresentData(charID);

            if (_player != null && _presentData != null)
            {
                int[] needItem = _presentData.GetAllItemID();
                Dictionary<int, bool> need = new Dictionary<int, bool>();
                List<VrItem> curItem = new List<VrItem>();

                // One entry per gift item ID from the present data, flagged false until a matching
                // potion is taken.
                for (int i = 0; i < needItem.Length; ++i)
                    need.Add(needItem[i], false);

                BPItemInfos potions = _player.PlayerBackpack.GetElseItemList(ItemType.Potion);
                if (potions != null)
                {
                    for (int i = 0; i < potions.Length; ++i)
                    {
                        // Only the first backpack potion with each wanted ID is listed. Example:
                        // if IDs 101 and 102 are wanted and the backpack holds two 101 entries and
                        // one 205, the list holds a single 101 entry.
                        if (need.ContainsKey(potions[i].id))
                        {
                            if (!need[potions[i].id])
                            {
                                need[potions[i].id] = true;
                                curItem.Add(potions[i]);
                            }
                        }
                    }
                }

                _dataSource = new BPItemInfos(curItem.ToArray());
                // Sorted in the backpack's Newest order before binding.
                _dataSource.Sort(BPItemInfos.ComparisonType.Newest);
            }
        }

        private void PlayTween(bool forward)
        {
            for (int i = 0; i < _twns.Length; ++i)
            {
                _twns[i].Play(forward);
                _twns[i].ResetToBeginning();
            }
        }

        private bool OnGridDragChange(int idx, UICustomScrollViewItem scrollViewItem)
        {
            // Returns false for an index outside the list, and true after rebinding the recycled
            // item to that index.
            if (_dataSource == null || idx < 0 || idx >= _dataSource.Length)
                return false;

            DataBindItem(idx, scrollViewItem);
            return true;
        }
        #endregion

        #region button event
        private void OnBtnNoneClick(GameObject go)
        {
            // Choosing nothing passes item ID 0, so the map event comes from the present data's
            // lookup for 0.
            SelectedDone(0);
        }

        private void OnBtnShopClick(GameObject go)
        {
            // SHOP is sent without event data.
            Event.Dispatch(AvgUIPresentOptionsEvent.SHOP);
        }

        private void OnOptionItemClick(GameObject go)
        {
            OptionItemInfo info = null;

            if (_goLookupOpItem.ContainsKey(go))
            {
                UICustomScrollViewItem item = _goLookupOpItem[go];
                if (item != null && _optionItemInfo.ContainsKey(item))
                    info = _optionItemInfo[item];
            }

            // Hidden or unbound items have no item and are ignored.
            if (info == null || info.item == null)
                return;

            // Only the confirm callback completes the choice; cancel does nothing. The item's name
            // is passed as the message argument.
            ShowSysMsg(SysMsgID.AvgPresentConfirm,
                () =>
                {
                    SelectedDone(info.item.itemDesignData.id);
                }, null, info.item.itemDesignData.name);
        }
        #endregion

        /// <summary>
        /// Per-item state kept alongside each pooled scroll item; item is null when nothing is
        /// bound.
        /// </summary>
        class OptionItemInfo
        {
            public VrItem item;
            public ItemIcon icon;
            public UILabel label;
        }
    }
}
