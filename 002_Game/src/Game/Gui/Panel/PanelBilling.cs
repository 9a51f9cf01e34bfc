/*
 * Shows a scrollable list of store products and turns clicks into PanelBillingEvent dispatches for
 * an outside listener to act on. On the first enable, Init binds each scroll-view item under the
 * grid to a PurchaseItem slot and builds lookups from slot objects and buy buttons back to slot
 * indices; InitUI then decides whether the MP prepay button shows and plays the Enter tween.
 * DataBind merges store SKUs with server product descriptions into _productInfo, sorted by design
 * price, and SetPurchaseItemInfo writes one entry into one slot, both on bind and whenever the
 * grid recycles a slot during a drag. Destroy clears the built state and the injected references.
 */
using System;
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Gui.Panel;
using Game.Core.Gui;
using Game.Gui.Component;
using UnityEngine;
using Game.Play.Currency;
using Game.Core.Form;
using Game.Common;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Extension;

namespace Game.Gui.Panel
{
    public sealed class PanelBilling : PanelBase
    {
        /// <summary>
        /// One displayable product, built from the store's title and price strings plus the
        /// matching server product description.
        /// </summary>
        private class ThridPartyProductInfo
        {
            public string title;
            public string price;
            public string productId;
            public Game.Play.Billing.BillingGetListRequest.ProductItem productDesign;

            public ThridPartyProductInfo()
            {
            }

            /// <summary>
            /// Reduces the store strings to display text: the title keeps only the part before the
            /// first '(' and the price has its currency markers and a trailing ".00" removed.
            /// </summary>
            public ThridPartyProductInfo(string t, string pri, string pro, Game.Play.Billing.BillingGetListRequest.ProductItem pd )
            {
                // Example: "Gem Pack (Game)" splits into "Gem Pack " and "Game)", so the title is
                // "Gem Pack ". A title with no '(' is kept whole.
                string[] s = t.Split( new char[] { '(' }, StringSplitOptions.RemoveEmptyEntries );
                title = s[ 0 ];

                // The separators are "NT$", "USD$" and ".00", with empty pieces dropped.
                // "NT$150.00" leaves just "150", and "USD$4.99" leaves "4.99".
                string[] p = pri.Split( "NT$,USD$,.00".Split(','), StringSplitOptions.RemoveEmptyEntries );
                // With one piece left it is the number; when text precedes the currency marker, as
                // in "x NT$150.00" giving "x " and "150", the second piece is the number.
                price = p.Length > 1 ? p[1] : p[0];
                productId = pro;
                productDesign = pd;
            }
        }

        public Game.Core.Conf.ConfigManager ConfigManager { private get; set; }
        public Game.Core.Form.DesignTableManager DesignTableManager { private get; set; }
        /// <summary>
        /// Null when no ConfigManager has been injected, which makes InitUI keep the MP prepay
        /// button hidden.
        /// </summary>
        private Game.Conf.ConfigBilling ConfigBilling
        {
            get
            {
                return ConfigManager == null ? null : ConfigManager.GetConfig<Game.Conf.ConfigBilling>();
            }
        }

        [SerializeField]
        private UIButton _home;
        [SerializeField]
        private UIButton _mpPrepay;

        /// <summary>
        /// Created on first access of Event, so listeners can subscribe before the panel is
        /// enabled; UnInit sets it to null, and the next access creates a fresh dispatcher with no
        /// listeners.
        /// </summary>
        private EventDispatcher<PanelBillingEvent> _event;
        public EventDispatcher<PanelBillingEvent> Event {
            get
            {
                if( _event == null )
                    _event = new EventDispatcher<PanelBillingEvent>();
                return _event;
            }
            set { _event = value; }
        }
        public Game.Play.Player Player { private get; set; }

        /// <summary>
        /// The integer values are written into UIPlayTween.tweenGroup by Init and are reported back
        /// in PlayTweenGroupFinished events.
        /// </summary>
        public enum TweenGroup
        {
            Enter = 1,
            Exit = 2,
        }

        /// <summary>
        /// Cached references into one recycled scroll-view slot; productID is null while the slot
        /// shows no product, which makes clicks on it do nothing.
        /// </summary>
        private class PurchaseItem
        {
            public GameObject gameObject;
            public ItemIcon icon;
            public UILabel title;
            public UILabel price;
            public UILabelString note;
            public UIButton buy; 
            public UIButton firstTimeBuy;
            public string productID;
        }

        private UICustomScrollView _scrollView;
        private UICustomGrid _grid;
        private List<PurchaseItem> _purchaseItems;
        /// <summary>
        /// Maps each scroll-view item to its slot position in _purchaseItems, so a recycled item
        /// reported by the grid can be found again.
        /// </summary>
        private Dictionary<UICustomScrollViewItem, int> _swItemLookupIndex;
        /// <summary>
        /// Maps a normal buy button's GameObject to its slot index.
        /// </summary>
        private Dictionary<GameObject, int> _buyLookupPurchaseIndex;
        /// <summary>
        /// Same mapping for the first-time buy buttons, which share OnPurchaseItemClick with the
        /// normal buttons.
        /// </summary>
        private Dictionary<GameObject, int> _buyLookupPurchaseIndex2;
        private Dictionary<TweenGroup, UIPlayTween> _playTwns;
        private bool _mpPrepayEnabled;

        private bool _initDone;

        protected override void OnPanelAwake()
        {
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        /// <summary>
        /// Init runs only once, but InitUI runs on every enable, so the prepay check and the Enter
        /// tween are repeated each time the panel is shown.
        /// </summary>
        protected override void OnPanelEnable()
        {
            Init();
         
            InitUI();
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
            UnInit();
        }

        protected override void OnParentSetted()
        {
        }

        /// <summary>
        /// Builds the slot table from the prefab hierarchy. _initDone is set before the lookups, so
        /// when the scroll view or grid is missing, later enables return at once instead of trying
        /// again.
        /// </summary>
        private void Init()
        {
            if (_initDone)
                return;
            _initDone = true;

            _scrollView = transform.GetComponentInChildren<UICustomScrollView>();
            if (_scrollView == null)
            {
                TitanUtil.Log.Warn("Don't have UICustomScrollView component.");
                return;
            }
            _grid = _scrollView.gameObject.GetComponentInChildren<UICustomGrid>();
            if (_grid == null)
            {
                TitanUtil.Log.Warn("Don't have UICustomGrid child.");
                return;
            }
            // The grid calls this back when a drag moves a slot to a new data index, so the slot
            // can be refilled.
            _grid.onDragChangeItem = OnGridDragChange;

            _purchaseItems = new List<PurchaseItem>();
            _swItemLookupIndex = new Dictionary<UICustomScrollViewItem, int>();
            _buyLookupPurchaseIndex = new Dictionary<GameObject, int>();
            _buyLookupPurchaseIndex2 = new Dictionary<GameObject, int>();
            Transform trans = null;
            PurchaseItem item = null;
            // Passing true includes inactive items, so slots hidden by an earlier bind are still
            // picked up.
            var items = _grid.GetComponentsInChildren<UICustomScrollViewItem>(true);
            for (int swIdx = 0; swIdx < items.Length; ++swIdx)
            {
                item = new PurchaseItem();
                item.gameObject = items[swIdx].gameObject;
                // Every slot starts hidden; SetPurchaseItemInfo shows only the slots that have a
                // product.
                item.gameObject.SetActive(false);
             
                trans = item.gameObject.transform.FindChild("item_icon");
                if (trans != null)
                {
                    item.icon = trans.gameObject.GetAddComponent<ItemIcon>();
                }
                trans = item.gameObject.transform.FindChild("lebels/05_label_title");
                if (trans != null)
                {
                    item.title = trans.gameObject.GetComponent<UILabel>();
                }
                trans = item.gameObject.transform.FindChild("lebels/05_label_cost");
                if (trans != null)
                {
                    item.price = trans.gameObject.GetComponent<UILabel>();
                }
                trans = item.gameObject.transform.FindChild("lebels/05_label_note");
                if (trans != null)
                {
                    item.note = trans.gameObject.GetComponent<UILabelString>();
                }
                trans = item.gameObject.transform.FindChild("button_buy");
                if (trans != null)
                {
                    item.buy = trans.gameObject.GetComponent<UIButton>();
                    // Both buy buttons route to the same handler, which finds the slot through the
                    // lookup dictionaries rather than through the button itself.
                    item.buy.gameObject.GetAddComponent<UIEventListener>().onClick = OnPurchaseItemClick;
                }
                trans = item.gameObject.transform.FindChild("button_buy_firsttime");
                if (trans != null)
                {
                    item.firstTimeBuy = trans.gameObject.GetComponent<UIButton>();
                    item.firstTimeBuy.gameObject.GetAddComponent<UIEventListener>().onClick = OnPurchaseItemClick;
                }
                _purchaseItems.Add(item);
                // The slot index equals the item's position in the children array, which keeps
                // _purchaseItems and the lookups aligned.
                _swItemLookupIndex.Add(items[swIdx], swIdx);
                if (item.buy != null)
                {
                    _buyLookupPurchaseIndex.Add(item.buy.gameObject, swIdx);
                }
                if (item.firstTimeBuy != null)
                {
                    _buyLookupPurchaseIndex2.Add(item.firstTimeBuy.gameObject, swIdx);
                }
            }

            // Unlike the slot children, these two serialized buttons have no null check, so the
            // prefab must assign both.
            _mpPrepay.gameObject.GetAddComponent<UIEventListener>().onClick = OnMPPrepayBtnClick;
            _home.gameObject.GetAddComponent<UIEventListener>().onClick = OnHomeBtnClick;

            _playTwns = new Dictionary<TweenGroup, UIPlayTween>();
            // Two separate UIPlayTween components on this object, one per group, each playing only
            // the tweens whose group number matches.
            _playTwns.Add(TweenGroup.Enter, gameObject.AddComponent<UIPlayTween>());
            _playTwns.Add(TweenGroup.Exit, gameObject.AddComponent<UIPlayTween>());
            foreach( var group in _playTwns.Keys )
            {
                var twn = _playTwns[group];
                twn.tweenTarget = gameObject;
                twn.includeChildren = true;
                // The enum values 1 and 2 become the group numbers that the child tweens must
                // carry to be played.
                twn.tweenGroup = (int)group;
                twn.resetOnPlay = true;
            }
        }

        /// <summary>
        /// Releases what Init built and resets _initDone so the next enable rebuilds. The injected
        /// references and the dispatcher are cleared even when Init never ran.
        /// </summary>
        private void UnInit()
        {
            if (_initDone)
            {
                _scrollView = null;
                _grid = null;
                _purchaseItems.Clear();
                _purchaseItems = null;
                _swItemLookupIndex.Clear();
                _swItemLookupIndex = null;
                _buyLookupPurchaseIndex.Clear();
                _buyLookupPurchaseIndex = null;
                _playTwns.Clear();
                _playTwns = null;
                _mpPrepayEnabled = false;
                _initDone = false; 
            }
            // Goes through the Event setter; any later read of Event creates a new, empty
            // dispatcher.
            Event = null;
            Player = null;
            ConfigManager = null;
            DesignTableManager = null;
        }

        /// <summary>
        /// Recomputes the prepay flag on each enable so a change in player level is picked up.
        /// </summary>
        private void InitUI()
        {
            _mpPrepayEnabled = false;
         
            var bilCfg = ConfigBilling;
            if( bilCfg != null && Player != null )
            {
                // Enabled only when the config threshold is positive and the player's level has
                // reached it. Example: threshold 10 with level 12 shows the button, level 9 hides
                // it, and a threshold of 0 always hides it.
                _mpPrepayEnabled = bilCfg.UJPluginMyCard > 0 && bilCfg.UJPluginMyCard <= Player.PlayerCommonInfo.Level;
            }
            _mpPrepay.gameObject.SetActive( _mpPrepayEnabled );
            
            PlayTweenGroup( TweenGroup.Enter, true, null );
        }

        /// <summary>
        /// Plays one tween group and, when it ends, runs cb and then dispatches
        /// PLAY_TWEEN_GROUP_FINISHED with the group.
        /// </summary>
        private void PlayTweenGroup(TweenGroup tweenGroup, bool forward, Action cb)
        {
            if (!_playTwns.ContainsKey(tweenGroup))
            {
                TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", tweenGroup);
                return;
            }

            UIPlayTween playTween = _playTwns[tweenGroup];
            // The final true registers the delegate as one-shot in NGUI, so each play adds exactly
            // one finish notification and repeated plays do not pile up callbacks.
            EventDelegate.Add(playTween.onFinished, new EventDelegate.Callback(() => 
            {
                if (cb != null)
                    cb();
                
                PanelBillingEvent.PlayTweenGroupFinished evt = new PanelBillingEvent.PlayTweenGroupFinished();
                evt.tweenGroup = tweenGroup;
                Event.Dispatch(PanelBillingEvent.PLAY_TWEEN_GROUP_FINISHED, new PanelBillingEvent(evt));
            }), true);

            // Play is called after the callback is registered, so even a tween that finishes at
            // once still reports.
            playTween.Play(forward);
        }

        /// <summary>
        /// Fills one slot from _productInfo[infoIdx], or blanks and hides it when there is no entry
        /// at that index.
        /// </summary>
        private void SetPurchaseItemInfo( int infoIdx, PurchaseItem item )
        {
            var itemDesignTable = DesignTableManager == null ? null : DesignTableManager.GetDesignTable<Game.Form.Table.ItemDesignTable>();
            // Example: with 3 products and 5 slots, indices 0 to 2 are filled and slots 3 and 4
            // are hidden with null text.
            bool enabled = _productInfo != null && _productInfo.Count > infoIdx;
            ThridPartyProductInfo info = enabled ? _productInfo[ infoIdx ] : null;
            item.title.text = enabled ? info.title : null;
            item.price.text = enabled ? info.price : null;
            item.productID = enabled ? info.productId : null;

            // The icon is shown only when the product's item ID exists in the item design table;
            // otherwise the icon is cleared.
            if( enabled && itemDesignTable != null && itemDesignTable.IsIDExist( info.productDesign.itemID ) )
            {
                item.icon.SetItemID( info.productDesign.itemID );
            }
            else
            {
                item.icon.SetEmpty();
            }
            // The note appears only for products that also send a mail item; it shows that item's
            // design name and the amount through the label's existing string ID.
            if( enabled && itemDesignTable != null && info.productDesign.HasMailItem() && itemDesignTable.IsIDExist( info.productDesign.mailItemID ) )
            {
                Game.Form.Row.ItemDesignData itemData = itemDesignTable.GetDesignData( info.productDesign.mailItemID );
                item.note.SetNewIdAndChangeText(item.note.StringID, new object[]{itemData.name, info.productDesign.mailItemAmount});
                item.note.gameObject.SetActive( true );
            }
            else
            {
                item.note.gameObject.SetActive( false );
            }
            
            // Reads prepaid state from the global Player singleton, not from the injected Player.
            // With prepaid gems the normal buy button shows, and otherwise the first-time button
            // shows.
            bool checkPrepaid = Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerCurrency.IsPrepaid( CurrencyType.Gem );
            item.buy.gameObject.SetActive( checkPrepaid );
            item.firstTimeBuy.gameObject.SetActive( !checkPrepaid );
            item.gameObject.SetActive( enabled );
        }

        private List<ThridPartyProductInfo> _productInfo;
        /// <summary>
        /// Rebuilds the product list from store SKUs and the server's product map keyed by product
        /// ID, then refreshes every slot and resets the scroll position.
        /// </summary>
        public void DataBind(List<GoogleSkuInfo> skus, Dictionary<string, Game.Play.Billing.BillingGetListRequest.ProductItem> sProductItemLayerID)
        {
            // Data that arrives while the panel is inactive is dropped, and the previous
            // _productInfo stays in place.
            if (!this.gameObject.activeInHierarchy)
                return;

            if (skus == null)
                skus = new List<GoogleSkuInfo>();
            // Reverse works in place, so the caller's SKU list comes back in reversed order.
            skus.Reverse();

            _productInfo = new List<ThridPartyProductInfo>();
            // A null product map ends the loop immediately and leaves _productInfo empty; SKUs
            // with no entry in the map are skipped.
            for (int i = 0; i < skus.Count&&sProductItemLayerID!=null; i++)
            {
                string productId = skus[i].productId;
                if (!sProductItemLayerID.ContainsKey(productId))
                {
                    continue;
                }
                _productInfo.Add(new ThridPartyProductInfo(skus[i].title,skus[i].price, productId, sProductItemLayerID[productId]));
            }

            // Orders products by the server design price, ascending; equal prices compare as 0, so
            // their relative order is not fixed.
            _productInfo.Sort( ( ThridPartyProductInfo x, ThridPartyProductInfo y ) => {
                float l = x.productDesign.price;
                float r = y.productDesign.price;
                if( l > r )
                    return 1;
                if( l < r )
                    return -1;
                return 0;
            } );

            // Every slot is refilled, and slots past the product count are hidden.
            for( int i = 0; i < _purchaseItems.Count; ++i )
            {
                SetPurchaseItemInfo( i, _purchaseItems[ i ] );
            }

            // Repositioning after the slots change visibility lays the grid out again and scrolls
            // back to the start.
            _grid.Reposition();
            _scrollView.ResetPosition();
        }

        #region UIOnClick
        /// <summary>
        /// Only plays the Exit tween; any closing is left to whoever listens for
        /// PLAY_TWEEN_GROUP_FINISHED.
        /// </summary>
        private void OnHomeBtnClick( GameObject go )
        {
            PlayTweenGroup( TweenGroup.Exit, true, null );
        }
        /// <summary>
        /// Checks the flag as well as button visibility, so a stray click while prepay is disabled
        /// dispatches nothing.
        /// </summary>
        private void OnMPPrepayBtnClick( GameObject go )
        {
            if ( !_mpPrepayEnabled )
                return;
            Event.Dispatch(PanelBillingEvent.TO_MP_PREPAY, new PanelBillingEvent( null ) );
        }
        /// <summary>
        /// Returns true when the slot was filled, and false to tell the grid that idx has no
        /// product or the item is not a known slot.
        /// </summary>
        private bool OnGridDragChange(int idx, UICustomScrollViewItem scrollViewItem)
        {
            // Example: with 4 products, idx 4 or -1 returns false.
            if (idx < 0 || idx >= _productInfo.Count)
                return false;

            if (!_swItemLookupIndex.ContainsKey(scrollViewItem))
                return false;

            int itemIdx = _swItemLookupIndex[ scrollViewItem ];
            SetPurchaseItemInfo( idx, _purchaseItems[ itemIdx ] );
            return true;
        }
        /// <summary>
        /// Turns a click on either buy button into a PURCHASE_PRODUCT event carrying the slot's
        /// product ID.
        /// </summary>
        private void OnPurchaseItemClick(GameObject go)
        {
            if (!_buyLookupPurchaseIndex.ContainsKey(go) && !_buyLookupPurchaseIndex2.ContainsKey( go ))
                return;
            // The normal-button map is checked first; the first-time map is used only when the
            // object is not in it.
            int itemIdx = _buyLookupPurchaseIndex.ContainsKey( go ) ? _buyLookupPurchaseIndex[go] : _buyLookupPurchaseIndex2[go];
            // A slot left without a product has a null ID, so clicking it sends nothing.
            if (string.IsNullOrEmpty(_purchaseItems[itemIdx].productID))
                return;

            PurchaseItem item = _purchaseItems[itemIdx];
            PanelBillingEvent.PurchaseProduct evt = new PanelBillingEvent.PurchaseProduct();
            evt.productID = item.productID;
            Event.Dispatch(PanelBillingEvent.PURCHASE_PRODUCT, new PanelBillingEvent(evt));
        }

        /// <summary>
        /// Uses the clicked object's name as the product ID for a PURCHASE_CONSUME event.
        /// </summary>
        private void OnConsumeItemClick(GameObject go)
        {
            PanelBillingEvent.PurchaseConsume evt = new PanelBillingEvent.PurchaseConsume();
            evt.productID = go.name;
            Event.Dispatch(PanelBillingEvent.PURCHASE_CONSUME, new PanelBillingEvent(evt));
        }
        #endregion
    }
}
