/*
 * Runs the store screen, which has three pages: a goods list paid for with gems, gold or token
 * items, a gacha page that draws from mall design entries, and a token-reward page, plus a
 * character model shown beside them. Enabling the panel builds or reuses that model, and once it
 * is ready GoPanel picks the page from the player's shop state. Purchases and draws first open a
 * confirmation dialog through SceneGlobal, then send a ShopRpcReq that a coroutine watches;
 * BuyProductRply and PickupRply handle the outcome. The _showBuyMenu and _showPickupMenu flags
 * stop a second dialog from opening, and _wiatRpc blocks re-entering the store while a shop-open
 * request is pending.
 */
namespace Game.Gui.Panel
{
    using Game.Backpack;
    using Game.Backpack.Stash;
    using Game.Common;
    using Game.Core.Asset;
    using Game.Core.Common;
    using Game.Core.Event;
    using Game.Core.Extension;
    using Game.Core.Form;
    using Game.Core.Gui;
    using Game.Core.Gui.Component;
    using Game.Core.Gui.Panel;
    using Game.Core.Model.Character;
    using Game.Core.Scene;
    using Game.Form.Row;
    using Game.Form.Table;
    using Game.Gui.Component;
    using Game.Play;
    using Game.Play.Clothes;
    using Game.Play.Currency;
    using Game.Play.Shop;
    using Game.Play.TokenSystem;
    using Game.Scene.Global;
    using Game.Scene.SubScene;
    using Game.Shop;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TitanUtil;
    using UnityEngine;

    /// <summary>
    /// The serialized fields hold the widgets set up in the Unity inspector; the private fields
    /// further down carry page, dialog, gacha and model state from one handler to the next.
    /// </summary>
    public class PanelStore : PanelBase
    {
        //logic parameters
        private Player _player;
        /// <summary>
        /// Filled in Init and used for dialogs, currency checks, backpack prompts and tutorial
        /// steps; OnPanelDestroy clears it.
        /// </summary>
        private SceneGlobal _sceneGlobal;
        /// <summary>
        /// The shop whose list the grid currently shows. SetShopList sets it, and GridDragChange
        /// reads it to find the product for a recycled grid item.
        /// </summary>
        private int panelShopID;
        //event
        private const int EVENT_BACK = 1;
        /// <summary>
        /// Ids passed to Event.Dispatch: 1 from Home or a failed model build, 3 when the store page
        /// opens (its argument is 1 if store2Button opened it and 0 otherwise), 4 when the player
        /// must go free backpack space, and 5 from the VIP button.
        /// </summary>
        private const int EVENT_OPEN_PICKUP = 3;
        private const int EVENT_OPEN_BACKPACK = 4;
        private const int EVENT_ENTER_VIP = 5;
        private EventDispatcher<PanelStoreEvent> _event;

        /// <summary>
        /// Created on first read. Init assigns a fresh dispatcher during Awake, so listeners
        /// attached to one created earlier are no longer reached.
        /// </summary>
        public EventDispatcher<PanelStoreEvent> Event
        {
            get
            {
                if (_event == null)
                {
                    _event = new EventDispatcher<PanelStoreEvent>();
                }

                return _event;
            }
            private set { _event = value; }
        }

        /// <summary>
        /// Write-only. Init overwrites it with the Player singleton during Awake, so a value set
        /// before Awake does not last.
        /// </summary>
        public Player Player
        {
            set { _player = value; }
        }

        /// <summary>
        /// Set to false by Init and on every enable, and set to true only once SetShopList has
        /// filled or emptied the grid.
        /// </summary>
        public bool IsSetShopComplete { get; private set; }

        /// <summary>
        /// A model handed in from outside is marked as not owned, so ResetModel(true) drops the
        /// reference without destroying it. CbBuildChar marks the models this panel builds as
        /// owned.
        /// </summary>
        public CharCtrl ModelCtrl
        {
            get { return _modelCtrl; }
            set
            {
                _modelCtrl = value;
                canDestroyModel = false;
            }
        }
        //UI Component
        [SerializeField]
        private UILabel _tittle;
        [SerializeField]
        private GameObject nowPanel;
        [SerializeField]
        private UICustomGrid grid;
        [SerializeField]
        private GameObject item;
        [SerializeField]
        private GameObject storeObj;
        [SerializeField]
        private GameObject pickupObj;
        [SerializeField]
        private UIButton homeButton;
        [SerializeField]
        private UIButton pickupButton;
        [SerializeField]
        private UIButton storeButton;
        [SerializeField]
        private UIButton store2Button;
        [SerializeField]
        private UIButton vipButton;
        //kc
        [SerializeField]
        private GameObject moneyGO;
        //token
        [SerializeField]
        private GameObject moneyTokenGO;
        [SerializeField]
        private UILabel moneyKc;
        [SerializeField]
        private UIButton addMoneyKcBtn;
        [SerializeField]
        private UILabel moneyFranc;
        [SerializeField]
        private UILabel moneyFriend;

        [SerializeField]
        private UILabel moneyPickupKc;
        [SerializeField]
        private UIButton addMoneyPickupKcBtn;
        [SerializeField]
        private UILabel moneyPickupFranc;
        [SerializeField]
        private UILabel moneyKcToken;
        [SerializeField]
        private UIButton addMoneyKcTokenBtn;
        [SerializeField]
        private UILabel moneyFrancToken;
        [SerializeField]
        private UILabel tokenMoneyLabel;
        [SerializeField]
        private UISprite tokenMoneySprite;

        #region pickup
        [SerializeField] private GameObject tweenTitle;
        [SerializeField] public GameObject modelPosition;
        [SerializeField] private GameObject tweenStore;
        [SerializeField] private GameObject tweenBottom;
        [SerializeField] private GameObject tweenGacha;
        [SerializeField] private UIButton pick1Btn;
        [SerializeField] private UIButton pick10Btn;
        [SerializeField] private UIButton gachaListBtn;
        [SerializeField] private GameObject rightArrow;
        [SerializeField] private GameObject leftArrow;
        [SerializeField] private AssignTextureCtrl banner;
        [SerializeField] private UILabel bannerName;
        [SerializeField] private UILabel pick1Coin;
        [SerializeField] private UILabel pick10Coin;
        [SerializeField] private UISprite pick1Sprite;
        [SerializeField] private UISprite pick10Sprite;
        [SerializeField] private GameObject hint;
        [SerializeField] private UISprite _storeBgSprite;
        #endregion

        #region token system
        [SerializeField]
        private UIButton _tokenDescBtn;
        [SerializeField]
        private UILabelString _haveTokenString;
        [SerializeField]
        private GameObject _introGo;
        [SerializeField]
        private UILabel _introLabel;
        [SerializeField]
        private UILabel _introRankLabel;
        [SerializeField]
        private UIButton _introCloseBtn;
        #endregion

        private const string ICON_COIN_GOLD = "icon_coin_gold";
        private const string ICON_COIN_SILVER = "icon_coin_silver";
        /// <summary>
        /// GoStore indexes this map with nowShopID cast to ShopId. Every shop id that reaches
        /// GoStore while the title label exists must be a key here, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ShopId, SysMsgID> ShopToTittle = new Dictionary<ShopId, SysMsgID>()
        {
            {ShopId.Global, SysMsgID.Mall},
            {ShopId.Map, SysMsgID.JamesStore},
            {ShopId.Gift, SysMsgID.GiftStore},
            {ShopId.Clothes, SysMsgID.ClothesStore},
            {ShopId.Activity, SysMsgID.ActivityStore},
            {ShopId.Relationship, SysMsgID.RelationshipStore},
            {ShopId.Vip, SysMsgID.VipStore},
            {ShopId.Random, SysMsgID.RandomStore},
        };
        /// <summary>
        /// InitObj creates it only when _storeBgSprite is assigned; while it is null, SetBg does
        /// nothing.
        /// </summary>
        private AssignAtlasCtrl _storeBgCtrl;
        private CharCtrl _modelCtrl;

        //table
        private CharacterDesignTable _characterDesignTbl;
        private ClothDesignTable _clothDesignTbl;
        private MallDesignTable _mallDesignTbl;
        private ShopDesignTable _shopDesignTbl;
        private ItemDesignTable _itemDesignTbl;

        //balance
        private long _kcBalance = 99999999;
        /// <summary>
        /// These hold the last balances shown. Only the friend value is compared before its label
        /// is written, so the starting value set here and in Init decides whether the first friend
        /// update changes the text.
        /// </summary>
        private long _frncBalance = 99999999;
        private long _friendBalance = 99999999;

        /// <summary>
        /// The number of products in the current list. GridDragChange refuses indexes at or above
        /// it, which stops the grid from recycling items past the end.
        /// </summary>
        private int _shopListLen;
        /// <summary>
        /// These stay true while a confirmation or error dialog for a purchase or a draw is open;
        /// the click handlers return early while they are set.
        /// </summary>
        private bool _showBuyMenu;
        private bool _showPickupMenu;

        //buy item info
        private ProductInfo _buyItem;
        /// <summary>
        /// The GameObject name of the clicked grid item. BuyProductSuccess finds the item by this
        /// name to mark it sold out, because the reply only carries ids.
        /// </summary>
        private String _buyItemObjName;

        //model
        private string _model_face_normal;
        /// <summary>
        /// Face material names built by SetFace from the avatar model name. ResetModel, ShowModel
        /// and ModelSmile switch between them.
        /// </summary>
        private string _model_face_smile;

        //pickup
        private int _nowGacha = -1;
        /// <summary>
        /// _nowGacha starts at -1, which means no gacha is chosen, and InitGacha replaces it on the
        /// first pickup visit. _totalGacha counts all mall ids; the arrow handlers do nothing while
        /// it is 1 or less.
        /// </summary>
        private int _totalGacha;
        private PickupType _nowPickupType;
        private UICustomScrollView _scrollview;
        /// <summary>
        /// Each flag makes sure its tutorial step starts at most once between Init calls, even
        /// though the gacha tween finishes every time the panel opens.
        /// </summary>
        private bool _playTutorialOpenGacha;
        private bool _playTutorialClickShopping;

        private UILabelString _tittleLbString;

        //token system
        private UICustomScrollView _scrollview2;
        /// <summary>
        /// The token page and the gacha list reuse these. Whichever of SetTokenInfo or
        /// OpenGachaList runs first finds _scrollview2 and caches it.
        /// </summary>
        private UICustomGrid _tokenGrid;

        /// <summary>
        /// Set through SetCharID before the panel is enabled. A nonzero value makes OnPanelEnable
        /// build that character's model, and OnPanelDisable clears it.
        /// </summary>
        private int _charID;
        /// <summary>
        /// True from sending a shop-open request until SetShopList runs. GoStore returns at once
        /// while it is set, so the page cannot be entered again mid-request.
        /// </summary>
        private bool _wiatRpc;
        /// <summary>
        /// The atlas pick1Sprite started with. SetPickupInfo puts it back after a gacha ticket icon
        /// has replaced it.
        /// </summary>
        private UIAtlas _oriAtlas;
        /// <summary>
        /// Tells ResetModel whether the current model belongs to this panel and may be destroyed.
        /// It is true for models built here and false for ones set through ModelCtrl.
        /// </summary>
        private bool canDestroyModel = true;

        /// <summary>
        /// An id of 0 hides the background sprite; any other id shows it and loads that background
        /// atlas. Both steps need the atlas controller that InitObj creates.
        /// </summary>
        public void SetBg(int id)
        {
            if (_storeBgCtrl != null)
            {
                if (id != 0)
                {
                    _storeBgSprite.gameObject.SetActive(true);
                    _storeBgCtrl.SetBgAtlasById(id);
                }
                else
                {
                    _storeBgSprite.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Must be called before the panel is enabled, because OnPanelEnable reads the id once.
        /// Disabling the panel resets it to 0.
        /// </summary>
        public void SetCharID(int id)
        {
            _charID = id;
        }

        #region Init && Reset Function

        /// <summary>
        /// Init runs first because it fills the design tables and hides the pages and grid items
        /// that the handlers below expect. The original atlas is saved before SetPickupInfo can
        /// swap in a ticket icon. If there is no close button, clicking the intro object itself
        /// closes it, since ClickTokeIntroBtn only opens the intro for the description button.
        /// </summary>
        protected override void OnPanelAwake()
        {
            this.Init();
            this.SetAllTweenActive(false);
            grid.onDragChangeItem = new UICustomGrid.OnDragItemChangeIndex(this.GridDragChange);

            if (pick1Sprite != null)
            {
                _oriAtlas = pick1Sprite.atlas;
            }

            if (_tokenDescBtn != null)
            {
                UJUIEventListener.Get(_tokenDescBtn.gameObject).onClick = this.ClickTokeIntroBtn;
            }

            if (_introCloseBtn != null)
            {
                UJUIEventListener.Get(_introCloseBtn.gameObject).onClick = this.ClickTokeIntroBtn;
            }
            else if (_introGo != null)
            {
                UJUIEventListener.Get(_introGo).onClick = this.ClickTokeIntroBtn;
            }

            if (addMoneyKcBtn != null)
            {
                UJUIEventListener.Get(addMoneyKcBtn.gameObject).onClick = this.OpenBilling;
            }

            if (addMoneyPickupKcBtn != null)
            {
                UJUIEventListener.Get(addMoneyPickupKcBtn.gameObject).onClick = this.OpenBilling;
            }
        }

        /// <summary>
        /// GetAddComponent reuses a listener that is already there, so assigning onClick here
        /// replaces any earlier handler rather than stacking a second one. Both store buttons share
        /// GoStore, which uses the clicked object to tell them apart.
        /// </summary>
        protected override void OnPanelStart()
        {
            if (homeButton)
            {
                homeButton.gameObject.GetAddComponent<UIEventListener>().onClick = this.Home;
            }

            if (pickupButton)
            {
                pickupButton.gameObject.GetAddComponent<UIEventListener>().onClick = this.GoPickup;
            }

            if (storeButton)
            {
                storeButton.gameObject.GetAddComponent<UIEventListener>().onClick = this.GoStore;
            }

            if (store2Button)
            {
                store2Button.gameObject.GetAddComponent<UIEventListener>().onClick = this.GoStore;
            }

            if (vipButton)
            {
                vipButton.gameObject.GetAddComponent<UIEventListener>().onClick = this.GoVip;
            }

            if (pick1Btn)
            {
                pick1Btn.gameObject.GetAddComponent<UIEventListener>().onClick = this.PickOne;
            }

            if (pick10Btn)
            {
                pick10Btn.gameObject.GetAddComponent<UIEventListener>().onClick = this.PickTen;
            }

            if (gachaListBtn)
            {
                gachaListBtn.gameObject.GetAddComponent<UIEventListener>().onClick = this.OpenGachaList;
            }
        }

        protected override void OnPanelUpdate()
        { }

        /// <summary>
        /// When a character id is set, the model is built asynchronously and CbBuildChar later
        /// shows the page. When a model was handed in instead, the page is shown at once. When
        /// neither is true, no page or tween starts during this enable.
        /// </summary>
        protected override void OnPanelEnable()
        {
            this.IsSetShopComplete = false;
            if (_charID != 0)
            {
                CharacterDesignData charCD = _characterDesignTbl.GetDesignData(_charID);
                if (charCD != null)
                {
                    SetFace(charCD.avgModelName);
                    BuildModel(charCD.avgModelName, charCD.avgFace, charCD.avgHair);
                }
            }
            else if (_modelCtrl != null)
            {
                ShowModel(true);
                this.SetAllTweenActive(true);
                this.GoPanel();
                this.PlayStartTween();
            }
        }

        /// <summary>
        /// Destroys an owned model, stops the tweens and closes both dialogs so nothing from this
        /// visit carries into the next enable. Because _charID is cleared, SetCharID must be called
        /// again.
        /// </summary>
        protected override void OnPanelDisable()
        {
            this.ResetModel(true);
            this.SetAllTweenActive(false);
            
            this.CloseBuyMenu();
            this.ClosePickupMenu();

            _charID = 0;
        }

        /// <summary>
        /// Drops the references this panel took from singletons and its scene so they are not kept
        /// alive after the panel is destroyed.
        /// </summary>
        protected override void OnPanelDestroy()
        {
            _player = null;
            _scrollview = null;
            _sceneGlobal = null;
            _oriAtlas = null;
        }

        /// <summary>
        /// Resets every flag and cache to its starting state. The order matters: design tables load
        /// first, then the pages and pooled grid items are hidden, then the arrow and tween
        /// callbacks are attached.
        /// </summary>
        private void Init()
        {
            _player = SingletonBase<Player>.Instance;
            _sceneGlobal = SceneGlobal.Instance;

            Event = new EventDispatcher<PanelStoreEvent>();

            _kcBalance = 99999999;
            _frncBalance = 99999999;
            _friendBalance = 99999999;

            _shopListLen = 0;
            _showBuyMenu = false;
            _showPickupMenu = false;

            _wiatRpc = false;

            _nowGacha = -1;

            _charID = 0;
            _playTutorialOpenGacha = false;
            _playTutorialClickShopping = false;
            this.IsSetShopComplete = false;
            
            if (_tittle != null)
            {
                // The title text changes through a string-id component so GoStore can set it from
                // the ShopToTittle message ids.
                _tittleLbString = _tittle.gameObject.GetAddComponent<UILabelString>();
            }

            this.InitDesign();
            this.InitObj();
            this.InitItemObj();
            this.InitArrow();
            this.InitTween();
        }

        /// <summary>
        /// Caches the design tables used throughout the panel. Some methods still fetch the item
        /// table again from the manager instead of using this cache.
        /// </summary>
        private void InitDesign()
        {
            _characterDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            _clothDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            _mallDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<MallDesignTable>();
            _shopDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ShopDesignTable>();
            _itemDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
        }

        /// <summary>
        /// Both pages start hidden so that only the page GoPanel chooses is shown.
        /// </summary>
        private void InitObj()
        {
            if (storeObj)
            {
                storeObj.SetActive(false);
            }

            if (pickupObj)
            {
                pickupObj.SetActive(false);
            }

            if (_storeBgSprite != null)
            {
                _storeBgCtrl = _storeBgSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            }
        }

        /// <summary>
        /// AddComponent adds a new listener each time. This is called only from Init, which runs
        /// once in Awake.
        /// </summary>
        private void InitArrow()
        {
            if (rightArrow)
            {
                rightArrow.AddComponent<UIEventListener>().onClick = this.ClickRightArrow;
            }

            if (leftArrow)
            {
                leftArrow.AddComponent<UIEventListener>().onClick = this.ClickLeftArrow;
            }
        }

        /// <summary>
        /// When the gacha slide-in tween finishes, TweenGachaOnFinished decides whether to start a
        /// gacha or shopping tutorial step. The component is fetched without a null check, so the
        /// tweenGacha object must carry a TweenPosition.
        /// </summary>
        private void InitTween()
        {
            if (tweenGacha)
            {
                TweenPosition tweenComponent = tweenGacha.GetComponent<TweenPosition>();
                EventDelegate.Add(tweenComponent.onFinished, () =>
                {
                    this.TweenGachaOnFinished();
                });
            }
        }
        #endregion

        /// <summary>
        /// OpenStoreFl is a one-shot request that overrides panelType. It opens the store without
        /// the title tween and is cleared so the next open follows panelType again. A panel type
        /// other than Mall, Store or Token leaves both pages hidden.
        /// </summary>
        private void GoPanel()
        {
            PanelType nowPanelType = _player.PlayerShop.panelType;
            if (_player.PlayerShop.OpenStoreFl)
            {
                this.GoStore(null);
                this.SetTweenActive(tweenTitle, false);
                _player.PlayerShop.OpenStoreFl = false;
            }
            else if (nowPanelType == PanelType.Mall)
            {
                this.GoPickup(null);
            }
            else if (nowPanelType == PanelType.Store)
            {
                this.GoStore(null);
            }
            else if (nowPanelType == PanelType.Token)
            {
                this.GoToken(null);
            }
        }

        /// <summary>
        /// Destroys the model if it is owned, locks keyboard input and tells listeners to go back;
        /// the panel does not close itself.
        /// </summary>
        public void Home(GameObject home)
        {
            this.ResetModel(true);
            SceneGlobal.Instance.InputKey.Lock = true;
            Event.Dispatch(EVENT_BACK, new PanelStoreEvent());
        }

        #region Shop Function
        /// <summary>
        /// A null argument, as GoPanel passes, leaves the store toggles as they are. Otherwise the
        /// clicked button's toggle is switched on. The pickup toggle may be unset only after
        /// optionCanBeNone is allowed, which lets its group end with no pickup page selected.
        /// </summary>
        private void GoStore(GameObject store)
        {
            if (_wiatRpc)
            {
                return;
            }
            
            if (pickupObj)
            {
                pickupObj.SetActive(false);
            }

            if (storeObj)
            {
                storeObj.SetActive(true);
            }

            _showBuyMenu = false;

            if (storeButton && storeButton.gameObject == store)
            {
                storeButton.gameObject.GetComponent<UIToggle>().value = true;
            }
            else if (store2Button && store2Button.gameObject == store)
            {
                store2Button.gameObject.GetComponent<UIToggle>().value = true;
            }

            if (pickupButton)
            {
                pickupButton.gameObject.GetComponent<UIToggle>().optionCanBeNone = true;
                pickupButton.gameObject.GetComponent<UIToggle>().value = false;
            }

            if(store2Button != null)
            {
                // The argument is 1 when store2Button triggered the call and 0 for storeButton or
                // a null caller. If store2Button is not assigned, no event is sent.
                Event.Dispatch(EVENT_OPEN_PICKUP, new PanelStoreEvent(((store == store2Button.gameObject) ? 1 : 0)));
            }
            
            if(_tittleLbString != null)
            {
                _tittleLbString.SetNewIdAndChangeText((int)ShopToTittle[(ShopId)_player.PlayerShop.nowShopID]);
            }
            // Shop 1 shows the currency bar and shop 6 shows the token bar. Any other shop id
            // leaves both bars as they were.
            if (SingletonBase<Player>.Instance.PlayerShop.nowShopID == 1)
            {
                if (moneyGO != null)
                {
                    moneyGO.SetActive(true);
                }
                if (moneyTokenGO != null)
                {
                    moneyTokenGO.SetActive(false);
                }
            }
            else if(SingletonBase<Player>.Instance.PlayerShop.nowShopID == 6)
            {
                if (moneyGO != null)
                {
                    moneyGO.SetActive(false);
                }
                if (moneyTokenGO != null)
                {
                    moneyTokenGO.SetActive(true);
                }
            }

            // Balances refresh before the list so the labels are current even when a shop-open
            // request is still pending.
            UpdateAfterBuyProduct();

            // The shop list is refreshed once per game day for each shop. A shop seen for the
            // first time records day 0. For example, if LastOpenStoreDay[3] is 5 and today is 6,
            // an open-shop request is sent and _wiatRpc blocks re-entry; if both are 6, the cached
            // list is shown straight away through SetShopList.
            if (_player && storeObj.activeSelf)
            {
                int shopId = _player.PlayerShop.nowShopID;
                if (!_player.PlayerShop.LastOpenStoreDay.ContainsKey(shopId))
                {
                    _player.PlayerShop.LastOpenStoreDay[shopId] = 0;
                }

                if (_player.PlayerShop.LastOpenStoreDay[shopId] != _player.PlayerSchedule.Day)
                {
                    this._wiatRpc = true;
                    ShopRpcReq req = _player.PlayerShop.SendOpenShopReq(shopId);
                    StartCoroutine(this.WaitShopRpcReq(req));
                }
                else
                {
                    this.SetShopList(shopId);
                }
            }
        }
        #endregion

        #region Pickup Function

        /// <summary>
        /// When the panel type is Token, the pickup button opens the token page instead. With a
        /// null caller the three toggles are set by code. optionCanBeNone is allowed around each
        /// change and then turned off again, so the group accepts a state the player could not
        /// click into.
        /// </summary>
        private void GoPickup(GameObject pickup)
        {
            if (_player.PlayerShop.panelType == PanelType.Token)
            {
                this.GoToken(pickup);
                return;
            }

            if (pickup == null)
            {
                if (pickupButton)
                {
                    pickupButton.gameObject.GetComponent<UIToggle>().optionCanBeNone = true;
                    pickupButton.gameObject.GetComponent<UIToggle>().value = true;
                    pickupButton.gameObject.GetComponent<UIToggle>().optionCanBeNone = false;
                }

                if (storeButton)
                {
                    storeButton.gameObject.GetComponent<UIToggle>().optionCanBeNone = true;
                    storeButton.gameObject.GetComponent<UIToggle>().value = false;
                    storeButton.gameObject.GetComponent<UIToggle>().optionCanBeNone = false;
                }

                if (store2Button)
                {
                    store2Button.gameObject.GetComponent<UIToggle>().optionCanBeNone = true;
                    store2Button.gameObject.GetComponent<UIToggle>().value = false;
                    store2Button.gameObject.GetComponent<UIToggle>().optionCanBeNone = false;
                }
            }

            if (storeObj)
            {
                storeObj.SetActive(false);
            }

            if (pickupObj)
            {
                pickupObj.SetActive(true);
            }

            // The pickup page is filled after it becomes active, because SetPickupInfo does
            // nothing while pickupObj is missing. ResetModel without arguments restores the normal
            // face and keeps the model.
            this.UpdateAfterBuyProduct();
            this.SetPickupInfo();
            this.ResetModel();
        }

        /// <summary>
        /// Works like Home but sends the VIP event. The owned model is destroyed before the panel
        /// is left.
        /// </summary>
        private void GoVip(GameObject go)
        {
            this.ResetModel(true);
            SceneGlobal.Instance.InputKey.Lock = true;
            Event.Dispatch(EVENT_ENTER_VIP, new PanelStoreEvent());
        }

        /// <summary>
        /// Chooses the newest gacha on the first visit and records the choice in PlayerShop.gachaID
        /// for the draw request. If no gacha exists, or its design data is missing, the page stays
        /// as it was.
        /// </summary>
        private void SetPickupInfo()
        {
            if (!pickupObj)
            {
                return;
            }

            if (_nowGacha == -1)
            {
                this.InitGacha();
                if (_nowGacha == -1)
                {
                    return;
                }
            }

            _player.PlayerShop.gachaID = _nowGacha;
            MallDesignData designData = _mallDesignTbl.GetDesignData(_nowGacha);
            if (designData == null)
            {
                return;
            }
            bool appendHost = false;
            // The banner is always requested from the asset host, with the host prefix added to
            // the static path.
            string path = FilePath.StaticPath;

            appendHost = true;
            path = AssetBundlePath.Host + FilePath.StaticPath;
            if (designData.banner != string.Empty)
            {
                banner.SetTexture(path, designData.banner, string.Empty, appendHost, null);
            }
            bannerName.text = designData.bannerName;
            // The first gacha ticket whose item v1 matches this gacha's mall id pays for a single
            // draw. When there is one, the single-draw button shows the ticket icon and a cost of
            // 1. Otherwise it shows the currency icon on the saved atlas and the single price. The
            // ten-draw button always shows currency.
            List<VrItem> vitemList = _player.PlayerBackpack.GetItemListByCase(ItemCase.GachaTicket);
            VrItem ticket = null;

            for (int i = 0; i < vitemList.Count; i++)
            {
                VrItem vItem = vitemList[i];
                if (vItem.itemDesignData.v1 == designData.id)
                {
                    ticket = vItem;
                    break;
                }
            }

            if (ticket == null)
            {
                if (pick1Sprite.atlas != _oriAtlas)
                {
                    pick1Sprite.atlas = _oriAtlas;
                }
                pick1Sprite.spriteName = GetCoinSpriteName(designData.currencyType);
                pick1Coin.text = "x " + designData.GetPrice().ToString();
            }
            else
            {
                AssignAtlasCtrl assignAtlas = pick1Sprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
                assignAtlas.SetIconAtlasById(ticket.itemDesignData.icon);
                pick1Coin.text = "x 1";
            }

            pick10Coin.text = "x " + designData.GetPrice10().ToString();
            pick10Sprite.spriteName = GetCoinSpriteName(designData.currencyType);
            // The hint is shown only when the gacha has a third drop group, which OpenGachaMenu
            // treats as a bonus gift on ten draws.
            if (designData.dropID3 > 0)
            {
                hint.SetActive(true);
            }
            else
            {
                hint.SetActive(false);
            }
        }

        /// <summary>
        /// Searches the mall ids from the end for the current one and moves to the id after it,
        /// wrapping to the first. With ids {10, 20, 30}, 10 goes to 20 and 30 wraps to 10. If the
        /// current id is not in the table, nothing changes. Tutorials block paging.
        /// </summary>
        private void ClickLeftArrow(GameObject go)
        {
            if (SceneGlobal.Instance.IsInTutorial())
            {
                return;
            }

            if (_totalGacha <= 1)
            {
                return;
            }

            int[] ids = _mallDesignTbl.GetAllID();
            for (int i = ids.Length-1; i >=  0; i--)
            {
                if (_nowGacha == ids[i])
                {
                    if (i < ids.Length - 1)
                    {
                        _nowGacha = ids[i + 1];
                    }
                    else
                    {
                        _nowGacha = ids[0];
                    }
                    break;
                }
            }
            this.SetPickupInfo();
        }

        /// <summary>
        /// Moves to the id before the current one, wrapping to the last. With ids {10, 20, 30}, 20
        /// goes to 10 and 10 wraps to 30. It mirrors ClickLeftArrow and has the same tutorial and
        /// single-gacha guards.
        /// </summary>
        private void ClickRightArrow(GameObject go)
        {
            if (SceneGlobal.Instance.IsInTutorial())
            {
                return;
            }

            if (_totalGacha <= 1)
            {
                return;
            }

            int[] ids = _mallDesignTbl.GetAllID();
            for (int i = ids.Length - 1; i >= 0; i--)
            {
                if (_nowGacha == ids[i])
                {
                    if (i > 0)
                    {
                        _nowGacha = ids[i - 1];
                    }
                    else
                    {
                        _nowGacha = ids[ids.Length - 1];
                    }
                    break;
                }
            }
            this.SetPickupInfo();
        }

        /// <summary>
        /// Picks the last id in table order that IsIDExist accepts, walking backward. _totalGacha
        /// counts every id, including ones that fail that check. If none passes, the error is
        /// logged and _nowGacha stays -1, so SetPickupInfo returns early.
        /// </summary>
        private void InitGacha()
        {
            if (_nowGacha != -1)
            {
                return;
            }

            int[] ids = _mallDesignTbl.GetAllID();
            _totalGacha = ids.Length;

            for (int i = ids.Length-1; i >= 0; i--)
            {
                if (_mallDesignTbl.IsIDExist(ids[i]))
                {
                    _nowGacha = ids[i];
                    return;
                }
            }
            
            Log.Error("can't find the newest gacha id");
        }

        /// <summary>
        /// Gems and fan points share the gold icon. Gold uses the silver icon. Any other type also
        /// falls back to the gold icon.
        /// </summary>
        private string GetCoinSpriteName(int currencyType)
        {
            // SetPickupInfo uses this for gacha prices and SetItem uses it for shop coin icons;
            // currency values are cast to int to match the design data.
            switch (currencyType)
            {
                case (int)CurrencyType.Gem:
                    return ICON_COIN_GOLD;

                case (int)CurrencyType.Gold:
                    return ICON_COIN_SILVER;

                case (int)CurrencyType.FPoint:
                    return ICON_COIN_GOLD;
            }

            return ICON_COIN_GOLD;
        }

        /// <summary>
        /// The backpack check comes before the open-dialog guard, so a full backpack prompts even
        /// while a dialog flag is set. A matching ticket with at least one left opens the
        /// confirmation with cost 1 and currency 0, which OpenGachaMenu shows as a ticket draw.
        /// Without a ticket, the currency price is checked.
        /// </summary>
        private void PickOne(GameObject pickup)
        {
            if (CheckBackpackIsFull())
            {
                return;
            }

            if (_showPickupMenu)
            {
                return;
            }

            _nowPickupType = PickupType.One;

            MallDesignData mallData = _mallDesignTbl.GetDesignData(_nowGacha);
            List<VrItem> vitemList = _player.PlayerBackpack.GetItemListByCase(ItemCase.GachaTicket);
            VrItem ticket = null;

            for (int i = 0; i < vitemList.Count; i++)
            {
                VrItem vItem = vitemList[i];
                if (vItem.itemDesignData.v1 == mallData.id)
                {
                    ticket = vItem;
                    break;
                }
            }

            if (ticket == null)
            {
                int cost = mallData.GetPrice();
                this.CheckPickupMoney(mallData, cost);
            }
            else if (ticket.amount < 1)
            {
                _sceneGlobal.ShowInfoMsg(SysMsgID.ItemNotEnough);
            }
            else
            {
                this.OpenGachaMenu(_nowGacha, 1, 0, mallData.dropID3);
            }

            // In the tutorial the confirm step starts after any click that reaches here, whichever
            // payment path was taken.
            if (_sceneGlobal.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
                _sceneGlobal.DoSpecificTutorial(TutorialStep.ConfirmGacha);
            }
        }

        /// <summary>
        /// A ten-draw never uses tickets; it always checks the mall entry's ten-draw price in its
        /// currency.
        /// </summary>
        private void PickTen(GameObject pickup)
        {
            if (CheckBackpackIsFull())
            {
                return;
            }

            if (_showPickupMenu)
            {
                return;
            }

            _nowPickupType = PickupType.Ten;

            MallDesignData mallData = _mallDesignTbl.GetDesignData(_nowGacha);
            int cost = mallData.GetPrice10();
            this.CheckPickupMoney(mallData, cost);
        }

        /// <summary>
        /// Returns true while either a purchase or a draw dialog is open, so callers outside the
        /// panel can tell when the store is waiting on one.
        /// </summary>
        public bool IsShowMenu()
        {
            if (_showPickupMenu)
            {
                return true;
            }

            if (_showBuyMenu)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gems are checked asynchronously: EnsureBalance calls back with enough = false and no
        /// dialog opens, or with true and the confirmation opens. Other currencies are compared
        /// with the stored balance at once. For example, a balance of 250 against a cost of 300
        /// shows the not-enough message, and CancelPickup clears the flag when it closes.
        /// </summary>
        private void CheckPickupMoney(MallDesignData data, int cost)
        {
            if (data.currencyType == (int)CurrencyType.Gem)
            {
                Action<bool, object[]> onFinished = (bool enough, object[] args) =>
                {
                    if (!enough)
                    {
                        return;
                    }

                    this.OpenGachaMenu(_nowGacha, cost, data.currencyType, data.dropID3);
                };

                this._sceneGlobal.Currency.EnsureBalance((CurrencyType)data.currencyType, cost, onFinished);
            }
            else
            {
                long balance = _player.PlayerCurrency.Balance((CurrencyType)data.currencyType);
                if (balance >= cost)
                {   
                    this.OpenGachaMenu(_nowGacha, cost, data.currencyType, data.dropID3);
                }
                else
                {
                    this._sceneGlobal.Currency.ShowNotEnoughMsg((CurrencyType)data.currencyType, this.CancelPickup);
                }
            }
        }

        /// <summary>
        /// Returns true whenever equipment storage is full, whatever the prompt leads to, so the
        /// caller always stops. An extendible backpack gets the EnsureSpace dialog, and its
        /// GoBackpack answer asks listeners to open the backpack. Otherwise only the overflow
        /// message is shown.
        /// </summary>
        private bool CheckBackpackIsFull()
        {
            if(_player.PlayerBackpack.EquipmentIsFull())
            {
                if (_sceneGlobal.Backpack.IsExtendible())
                {
                    Action<SceneGlobalBackpack.EnsureSpaceResult, object[]> ensureSpaceFinish = (SceneGlobalBackpack.EnsureSpaceResult result, object[] args) =>
                    {
                        if (result == SceneGlobalBackpack.EnsureSpaceResult.GoBackpack)
                        {
                            this.Event.Dispatch(EVENT_OPEN_BACKPACK, new PanelStoreEvent());
                        }
                    };

                    _sceneGlobal.Backpack.EnsureSpace(ensureSpaceFinish);
                }
                else if (_sceneGlobal != null)
                {
                    _sceneGlobal.ShowInfoMsg(SysMsgID.BackpackOverflow);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reuses the intro popup to list every item the current gacha can drop from its three drop
        /// groups. Each name line lines up with a rarity line, because both labels are built with
        /// one newline-separated entry per item.
        /// </summary>
        private void OpenGachaList(GameObject btn)
        {
            if (_introGo != null)
            {
                _introGo.SetActive(true);

                if (_scrollview2 == null)
                {
                    _scrollview2 = _introGo.GetComponentInChildren<UICustomScrollView>();
                }

                DropItemDesignTable dropItemDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<DropItemDesignTable>();
                MallDesignData mallData = _mallDesignTbl.GetDesignData(_nowGacha);
                ItemDesignTable itemDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                SysMsgDesignTable sysMsgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                List<DropItemDesignData> listDropItemData = dropItemDesignTable.GetDatasByGroup(mallData.dropID, new int[] { mallData.dropID2, mallData.dropID3 });
                string txtItemName = string.Empty;
                string txtItemRareStatus = string.Empty;
                for (int i = 0; i < listDropItemData.Count; i++)
                {
                    DropItemDesignData dropItemData = listDropItemData[i];
                    ItemDesignData itemData = itemDesignTable.GetDesignData((int)dropItemData.item);

                    // Rarities are paired by tier, and each pair maps to one message template. An
                    // item with any other rarity is left out of both columns, so the two labels
                    // stay the same length.
                    int sysMsgId = 0;

                    switch ((ItemRare)itemData.rare)
                    {
                        case ItemRare.SR:
                        case ItemRare.SRP:
                            sysMsgId = 786;
                            break;

                        case ItemRare.R:
                        case ItemRare.RP:
                            sysMsgId = 787;
                            break;

                        case ItemRare.N:
                        case ItemRare.NP:
                            sysMsgId = 788;
                            break;
                    }

                    if (sysMsgId == 0)
                    {
                        continue;
                    }

                    SysMsgDesignData sysMsgDesignData = sysMsgTable.GetDesignData(sysMsgId);
                    // The rarity text comes from the enum name with P turned into +, so SRP shows
                    // as SR+, RP as R+ and N stays N. It fills the tier template's placeholder.
                    string rareName = Enum.GetName(typeof(ItemRare), itemData.rare);
                    rareName = rareName.Replace('P', '+');
                    string msgText = string.Format(sysMsgDesignData.text, rareName);
                    txtItemName = string.IsNullOrEmpty(txtItemName) ? itemData.name : string.Format("{0}\n{1}", txtItemName, itemData.name);
                    txtItemRareStatus = string.IsNullOrEmpty(txtItemRareStatus) ? msgText : string.Format("{0}\n{1}", txtItemRareStatus, msgText);
                }
                _introLabel.text = txtItemName;
                _introRankLabel.text = txtItemRareStatus;

                // Scrolls the list back to the top on every open by zeroing the panel's y offset
                // and clip offset, then moves the drag frame's collider to match.
                Vector3 panelPos = _scrollview2.panel.transform.localPosition;
                _scrollview2.panel.transform.localPosition = new Vector3(panelPos.x, 0, panelPos.z);
                _scrollview2.panel.clipOffset = new Vector2(0, 0);
                _scrollview2.GetComponentInChildren<UICustomDragFrame>().MoveCollider(_scrollview2);
            }
        }

        /// <summary>
        /// Chooses the confirmation text from the draw size and currency. A single draw uses gem,
        /// gold or ticket (currency 0) wording. A ten-draw uses the with-gift wording when a third
        /// drop group exists. Anything unmatched falls back to the gem message. The cost is passed
        /// as a format argument.
        /// </summary>
        private void OpenGachaMenu(int pickup, int cost, int currencyType, int gift_drop_id)
        {
            if (!_sceneGlobal)
            {
                return;
            }

            SysMsgID sysMsg = SysMsgID.GachaMsgGem;

            if (_nowPickupType == PickupType.One)
            {
                if (currencyType == (int)CurrencyType.Gem)
                {
                    sysMsg = SysMsgID.GachaMsgGem;
                }
                else if (currencyType == (int)CurrencyType.Gold)
                {
                    sysMsg = SysMsgID.GachaMsgGold;
                }
                else if (currencyType == 0)// ticket
                {
                    sysMsg = SysMsgID.GachaMsgGachaTicket;
                }
            }
            else if (_nowPickupType == PickupType.Ten)
            {
                if (gift_drop_id > 0)
                {
                    if (currencyType == (int)CurrencyType.Gem)
                    {
                        sysMsg = SysMsgID.GachaMsgWithGiftGem;
                    }
                    else if (currencyType == (int)CurrencyType.Gold)
                    {
                        sysMsg = SysMsgID.GachaMsgWithGiftGold;
                    }
                }
                else
                {
                    if (currencyType == (int)CurrencyType.Gem)
                    {
                        sysMsg = SysMsgID.GachaMsgGem;
                    }
                    else if (currencyType == (int)CurrencyType.Gold)
                    {
                        sysMsg = SysMsgID.GachaMsgGold;
                    }
                }
            }

            _sceneGlobal.ShowNoticeMsg(sysMsg, this.ConfirmPickup, this.CancelPickup, cost);
            // Set after the dialog is shown; CancelPickup or ConfirmPickup clear it.
            _showPickupMenu = true;
        }

        private void CancelPickup()
        {
            this.ClosePickupMenu();
        }

        /// <summary>
        /// Turns off the global input-blocking collider along with the flag.
        /// </summary>
        private void ClosePickupMenu()
        {
            if (_sceneGlobal)
            {
                _sceneGlobal.SetColliderEnable(false);
            }
            _showPickupMenu = false;
        }

        /// <summary>
        /// Without a chosen gacha the draw ends as a WrongPickupType failure, which shows the
        /// failure dialog. Otherwise the dialog is closed before the delayed request so a new draw
        /// can be started after the reply.
        /// </summary>
        private void ConfirmPickup()
        {
            if (_nowGacha == -1)
            {
                this.PickupRply(ShopGachaErrno.WrongPickupType, null);
                return;
            }
            this.ClosePickupMenu();

            if (_sceneGlobal.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
            }
            StartCoroutine(this.DelayEnterGacha());
        }

        /// <summary>
        /// Shows the connecting indicator and the blocking collider, and sets PlayerShop._waitGacha
        /// before the request goes out. The 0.2 second wait comes before sending. PickupRply hides
        /// the indicator and collider again.
        /// </summary>
        private IEnumerator DelayEnterGacha()
        {
            SingletonBase<SceneGlobal>.Instance.ConnectingWordActive(true);
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
            _player.PlayerShop._waitGacha = true;
            yield return new WaitForSeconds(0.2f);

            ShopRpcReq req = _player.PlayerShop.SendGachaReq(this._nowGacha, _nowPickupType);
            StartCoroutine(this.WaitShopRpcReq(req));
        }

        /// <summary>
        /// Every listed failure shows one generic message except a failed currency deduction, which
        /// has its own. The connecting indicator and blocking collider are cleared after any reply,
        /// including ones not listed.
        /// </summary>
        public void PickupRply(ShopGachaErrno errno, int[] items)
        {
            switch (errno)
            {
                case ShopGachaErrno.Success:
                    this.PickupSuccess(items);
                    break;

                case ShopGachaErrno.NotEnable:
                case ShopGachaErrno.NotEnoughMoney:
                case ShopGachaErrno.WrongPickupType:
                case ShopGachaErrno.BackpackOverflow:
                case ShopGachaErrno.ItemError:
                    _sceneGlobal.ShowErrorMsg(SysMsgID.GachaFailMsg, this.CancelPickup);
                    break;
                case ShopGachaErrno.DecMoneyError:
                    _sceneGlobal.ShowErrorMsg(SysMsgID.GachaFailDecMoneyError, this.CancelPickup);
                    break;
            }
            SingletonBase<SceneGlobal>.Instance.ConnectingWordActive(false);
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(false);
        }

        private void PickupSuccess(int[] pickups)
        {
        }

        #endregion

        #region Product Special Function
        /// <summary>
        /// Hides every pooled grid item, inactive ones included, so the grid shows nothing until
        /// SetShopList fills it.
        /// </summary>
        private void InitItemObj()
        {
            UICustomScrollViewItem[] items = grid.GetComponentsInChildren<UICustomScrollViewItem>(true);
            for (int i = 0; i < items.Length; i++)
            {
                items[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Called after a shop-open request or straight from GoStore, so it clears the waiting flag
        /// first. Shop id 0 changes nothing further. The day record needs an entry for shopID,
        /// which GoStore adds before any request.
        /// </summary>
        public void SetShopList(int shopID)
        {
            if (this._wiatRpc)
            {
                this._wiatRpc = false;
            }

            if (shopID == 0)
            {
                return;
            }
            
            if (_player.PlayerShop.LastOpenStoreDay[shopID] != _player.PlayerSchedule.Day)
            {
                _player.PlayerShop.LastOpenStoreDay[shopID] = _player.PlayerSchedule.Day;
            }

            // The shop id is stored even when the store page is hidden, so drag refreshes look up
            // the right list later.
            panelShopID = shopID;

            if (!storeObj.activeSelf)
            {
                return;
            }

            // ids gives the display order and list maps each id to its product. Pooled item i
            // shows list[ids[i]], and items past the product count are hidden. For example, with 3
            // products and 5 pooled items, items 0 to 2 are filled and 3 and 4 are hidden.
            Dictionary<int, ProductInfo> list = _player.PlayerShop.ShopList.ContainsKey(panelShopID) ? _player.PlayerShop.ShopList[panelShopID] : new Dictionary<int, ProductInfo>();
            int[] ids = _player.PlayerShop.GetIds(panelShopID);
            UICustomScrollViewItem[] items = grid.GetComponentsInChildren<UICustomScrollViewItem>(true);
            if (list.Count == 0 || ids.Length == 0)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    GameObject go = items[i].gameObject;
                    go.SetActive(false);
                }
                this.IsSetShopComplete = true;
                return;
            }

            this._shopListLen = list.Count;
            ItemDesignTable iTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            for (int i = 0; i < items.Length; i++)
            {
                GameObject go = items[i].gameObject;

                if (i >= this._shopListLen)
                {
                    go.SetActive(false);
                }
                else
                {
                    go.SetActive(true);
                    ProductInfo pInfo = list[ids[i]];
                    this.SetItem(go, pInfo, iTbl);
                }
            }

            grid.Reposition();

            if (!this._scrollview)
            {
                this._scrollview = storeObj.GetComponentInChildren<UICustomScrollView>();
            }

            this._scrollview.ResetPosition();

            // In the tutorial, scrolling is disabled so the highlighted item stays where the
            // tutorial expects it.
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.ClickBuyRoundEnd);
                this._scrollview.enabled = false;
            }
            else
            {
                this._scrollview.enabled = true;
            }
            this.UpdateAfterBuyProduct();
            this.IsSetShopComplete = true;
        }

        /// <summary>
        /// Refreshes all three currency labels and the token display from the player's current
        /// balances. It is public so other code can call it after a purchase changes them.
        /// </summary>
        public void UpdateAfterBuyProduct()
        {
            if (_player != null)
            {
                this.UpdateKcLabel(_player.PlayerCurrency.Balance(CurrencyType.Gem));
                this.UpdateFrncLabel(_player.PlayerCurrency.Balance(CurrencyType.Gold));
                this.UpdateFriendLabel(_player.PlayerCurrency.Balance(CurrencyType.FPoint));
                this.UpdateTokenCount();
            }
        }

        /// <summary>
        /// Fills one grid item from a product. If the item component or either design row is
        /// missing, the item is hidden instead. The shop row's currency type sets the icon: above 0
        /// uses a coin sprite, 0 uses the price token item's icon, and below 0 hides the icon and
        /// replaces the price with a fixed text id.
        /// </summary>
        private void SetItem(GameObject go, ProductInfo p, ItemDesignTable iTbl)
        {
            StoreItem sItem = go.GetComponent<StoreItem>();
            ItemDesignData iData = iTbl.GetDesignData(p.itemID);
            ShopDesignData sData = _shopDesignTbl.GetDesignData(p.productID);

            if (sItem == null || iData == null || sData == null)
            {
                go.SetActive(false);
                return;
            }

            sItem.itemIcon.SetItemID(p.itemID);
            sItem.itemName.text = iData.name;
            sItem.itemInfo.text = iData.description;
            
            AssignAtlasCtrl atlasCtrl = sItem.coinIcon.gameObject.GetAddComponent<AssignAtlasCtrl>();

            if (sData.currentyType > 0)
            {
                string coinSprite = this.GetCoinSpriteName(sData.currentyType);
                atlasCtrl.SetAtlas(GuiPathDefine.ICONROOT, coinSprite, coinSprite);
                sItem.coinIcon.gameObject.SetActive(true);
            }
            else if (sData.currentyType < 0)
            {
                sItem.coinIcon.gameObject.SetActive(false);
            }
            else
            {
                sItem.coinIcon.gameObject.SetActive(true);
                ItemDesignData tokenData = iTbl.GetDesignData(sData.token);
                atlasCtrl.SetIconAtlasById(tokenData.icon);
            }

            if (sData.currentyType >= 0)
            {
                sItem.priceNormal.text = string.Format("x {0}", p.value.ToString());
            }
            else
            {
                UILabelString sealString = sItem.priceNormal.gameObject.GetAddComponent<UILabelString>();
                sealString.SetNewIdAndChangeText(775);
            }

            // On sale, the sale price is shown and the strike line over the regular price is sized
            // to its digit count: a regular value of 1500 has 4 digits, giving a width of 38 + 20
            // × 4 = 118.
            if (p.sale > 0)
            {
                //special
                sItem.priceSpecial.text = p.sale.ToString();
                sItem.priceDel.SetActive(true);
                int valueLen = get_value_len(p.value);
                sItem.priceDel.GetComponent<UISprite>().width = 38 + 20 * valueLen;
            }
            else
            {
                sItem.priceSpecial.text = string.Empty;
                sItem.priceDel.SetActive(false);
            }

            // The count appears only for bundles of more than one, as "x 3".
            sItem.itemCount.text = p.nowItemAmount > 1 ? string.Format("x {0}", p.nowItemAmount) : string.Empty;

            //alpha
            StoreItemInfo siInfo = go.GetComponent<StoreItemInfo>();
            if (siInfo == null)
            {
                go.AddComponent<StoreItemInfo>();
                siInfo = go.GetComponent<StoreItemInfo>();
            }

            // StoreItemInfo keeps the product on the GameObject so ItemOnClick and PreviewOnClick
            // can read it. The sold-out state is reset first because pooled items are reused for
            // other products.
            siInfo.pInfo = p;
            siInfo.itemName = iData.name;
            siInfo.soldOutObj = sItem.soldOut;
            siInfo.shaderObj = sItem.shader;
            siInfo.ResetSoldOut();

            if (p.nowItemAmount <= 0)
            {
                siInfo.SetSoldOutItem();
            }

            //click
            UIEventListener eListener = go.GetAddComponent<UIEventListener>();
            if (eListener == null)
            {
                go.AddComponent<UIEventListener>();
            }

            eListener.onClick = ItemOnClick;
            eListener.onPress = ItemOnPress;

            //preview
            if (sItem.previewBtn != null)
            {
                if (iData.type == (int)ItemType.Clothes)
                {
                    ClothDesignData clothData = _clothDesignTbl.GetDesignData(iData.foreignId);
                    if (clothData.charID == _player.PlayerCommonInfo.CharId)
                    {
                        sItem.previewBtn.gameObject.SetActive(true);
                        sItem.previewBtn.gameObject.GetAddComponent<UIEventListener>().onClick = this.PreviewOnClick;
                    }
                    else
                    {
                        sItem.previewBtn.gameObject.SetActive(false);
                    }
                }
                else
                {
                    sItem.previewBtn.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Counts decimal digits by repeated division: 305 gives 3, and 0 or any negative value
        /// gives 0, which makes the strike line the base width of 38.
        /// </summary>
        private int get_value_len(int value)
        {
            int len = 0;
            for (; value > 0; value = value / 10)
            {
                len++;
            }
            return (len);
        }

        /// <summary>
        /// Refills a recycled item with the product at idx. Returning false for an index outside
        /// both the list length and the id array tells the grid there is nothing to show there. For
        /// example, with 8 products, idx 8 returns false.
        /// </summary>
        private bool GridDragChange(int idx, UICustomScrollViewItem item)
        {
            if (idx < 0 || idx >= _shopListLen)
            {
                return false;
            }

            int[] ids = _player.PlayerShop.GetIds(panelShopID);
            if(idx < 0 || idx >= ids.Length)
            {
                return false;
            }

            ItemDesignTable iTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            ProductInfo p = _player.PlayerShop.ShopList[panelShopID][ids[idx]];

            this.SetItem(item.gameObject, p, iTbl);

            return true;
        }
        #endregion

        #region Buy Item Function
        /// <summary>
        /// The checks run in this order: product info present, currency type purchasable, backpack
        /// space for shop 1, not sold out, stock left, no dialog open. Only then is the purchase
        /// confirmed or the clothes notice shown.
        /// </summary>
        private void ItemOnClick(GameObject item)
        {
            StoreItemInfo iInfo = item.GetComponent<StoreItemInfo>();
            ProductInfo pInfo = iInfo.pInfo;
            
            if (pInfo == null)
            {
                Log.Error("Store buy item error:non item info!");
                return;
            }

            ShopDesignData block = _shopDesignTbl.GetDesignData(pInfo.productID);
            if (block.currentyType < 0)
            {
                return;
            }

            if (_player.PlayerBackpack.EquipmentIsFull() && pInfo.shopID == 1)
            {
                _sceneGlobal.ShowInfoMsg(SysMsgID.BackpackOverflow);
                return;
            }

            if (iInfo.soldOut)
            {
                return;
            }

            if (pInfo.itemAmount <= 0)
            {
                return;
            }

            if (_showBuyMenu)
            {
                return;
            }

            // Setting the flag before showing the error blocks further clicks until Cancel closes
            // the dialog and clears it.
            if(!checkBackpackIsExtendible(pInfo))
            {
                this._showBuyMenu = true;
                _sceneGlobal.ShowErrorMsg(SysMsgID.BackpackExtendFull, this.Cancel);
                return;
            }

            // For clothes already at max level, a notice about evolving comes first and the money
            // check runs only if the player confirms it. The notice has no cancel callback, so
            // closing it does nothing else.
            Action confirmSecond = new Action(() =>
            {
                this.CheckEnoughMoney((CurrencyType)pInfo.currencyType, pInfo.price, pInfo, item.name, iInfo.itemName);
            });

            ItemType iType = (ItemType)_itemDesignTbl.GetDesignData(pInfo.itemID).type;
            if (iType == ItemType.Clothes && _player.PlayerClothes.IsMaxLevel(pInfo.itemID))
            {
                int evolveItemId = _player.PlayerClothes.EvolveItemId(pInfo.itemID);
                if (evolveItemId != 0)
                {
                    ItemDesignData evolveItem = _itemDesignTbl.GetDesignData(evolveItemId);
                    if (evolveItem != null)
                    {
                        _sceneGlobal.ShowNoticeMsg(SysMsgID.ClothesEvolveNotice, confirmSecond, null, iInfo.itemName, evolveItem.name);
                    }
                    else
                    {
                        _sceneGlobal.ShowNoticeMsg(SysMsgID.ClothesNoEvolveNotice, confirmSecond, null, iInfo.itemName);
                    }
                }
                else
                {
                    _sceneGlobal.ShowNoticeMsg(SysMsgID.ClothesNoEvolveNotice, confirmSecond, null, iInfo.itemName);
                }
            }
            else
            {
                this.CheckEnoughMoney((CurrencyType)pInfo.currencyType, pInfo.price, pInfo, item.name, iInfo.itemName);
            }
        }

        private void ItemOnPress(GameObject item, bool state)
        { }

        /// <summary>
        /// Only one specific item id needs an extendible backpack to be bought; every other product
        /// passes.
        /// </summary>
        private bool checkBackpackIsExtendible(ProductInfo pInfo)
        {
            if (pInfo.itemID == 30029)
            {
                return _sceneGlobal.Backpack.IsExtendible();
            }
            return true;
        }

        /// <summary>
        /// The dialog text matches the currency: gem, gold, or token items (currency 0, which adds
        /// the token item's name as a further argument). Any other value uses the gem text.
        /// _showBuyMenu then stays set until Cancel or BuyProductRply clears it.
        /// </summary>
        private void OpenBuyMenu(int price, int currencyType, int token, string itemName)
        {
            if (!_sceneGlobal)
            {
                return;
            }

            SysMsgID sysMsg = SysMsgID.BuyMsgGem;
            if (currencyType == (int)CurrencyType.Gem)
            {
                sysMsg = SysMsgID.BuyMsgGem;
            }
            else if (currencyType == (int)CurrencyType.Gold)
            {
                sysMsg = SysMsgID.BuyMsgGold;
            }
            else if (currencyType == 0)
            {
                sysMsg = SysMsgID.BuyMsgToken;
            }

            if (token == 0)
            {
                _sceneGlobal.ShowNoticeMsg(sysMsg, this.ConfirmBuy, this.Cancel, price, itemName);
            }
            else
            {
                ItemDesignTable ITbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                ItemDesignData i_data = ITbl.GetDesignData(token);
                _sceneGlobal.ShowNoticeMsg(sysMsg, this.ConfirmBuy, this.Cancel, price, itemName, i_data.name);
            }

            _showBuyMenu = true;

            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.ConfirmTofinale);
            }
        }

        /// <summary>
        /// Ignored unless a purchase dialog is open, so a repeated confirm cannot send a second
        /// request. CloseBuyMenu only drops the collider and leaves _showBuyMenu set, which keeps
        /// purchases blocked until the reply arrives. The buy request is always for an amount of 1.
        /// </summary>
        private void ConfirmBuy()
        {
            if(!_showBuyMenu)
            {
                return;
            }
            if (_buyItem == null)
            {
                this.BuyProductRply(ShopBuyErrno.NonItemInfo, -1, -1, -1);
                return;
            }

            this.CloseBuyMenu();

            int shopID = _buyItem.shopID;
            int productID = _buyItem.productID;
            int currencyType = _buyItem.currencyType;
            int price = _buyItem.price;

            ShopRpcReq req = _player.PlayerShop.SendBuyReq(shopID, productID, currencyType, price, 1);
            StartCoroutine(this.WaitShopRpcReq(req));

            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
            }
        }

        /// <summary>
        /// Waits 0.1 seconds, then sends the error through BuyProductRply as if the server had
        /// returned it, with -1 for the ids and amount.
        /// </summary>
        private IEnumerator DelayShowErrMsg(ShopBuyErrno errno)
        {
            yield return new WaitForSeconds(0.1f);
            this.BuyProductRply(errno, -1, -1, -1);
        }

        /// <summary>
        /// Clears the flag that CloseBuyMenu leaves set, so the next item click can open a dialog.
        /// </summary>
        private void Cancel()
        {
            this.CloseBuyMenu();
            _showBuyMenu = false;
        }

        /// <summary>
        /// Turns off the global blocking collider without touching _showBuyMenu. Public, so callers
        /// can close the dialog state from outside.
        /// </summary>
        public void CloseBuyMenu()
        {
            if (_sceneGlobal)
            {
                _sceneGlobal.SetColliderEnable(false);
            }
        }

        /// <summary>
        /// _buyItem and _buyItemObjName are recorded only once the balance is known to be enough,
        /// so ConfirmBuy always acts on the product of the dialog it confirms. Gems are checked
        /// through the asynchronous EnsureBalance callback, gold against the stored balance, and
        /// currency 0 against the backpack count of the shop row's token. For example, needing 5
        /// tokens while holding 3 shows ItemNotEnough. Other currency values do nothing.
        /// </summary>
        private void CheckEnoughMoney(CurrencyType cType, long cost, ProductInfo pInfo, string objName, string itemName)
        {
            if (cType == CurrencyType.Gem)
            {
                Action<bool, object[]> onEnsured = (bool enough, object[] args) =>
                {
                    if (!enough)
                    {
                        return;
                    }
                    _buyItem = pInfo;
                    _buyItemObjName = objName;
                    OpenBuyMenu(pInfo.price, pInfo.currencyType, 0, itemName);
                };

                this._sceneGlobal.Currency.EnsureBalance(cType, cost, onEnsured);
            }
            else if (cType == CurrencyType.Gold)
            {
                long balance = _player.PlayerCurrency.Balance(cType);
                if (balance >= cost)
                {
                    _buyItem = pInfo;
                    _buyItemObjName = objName;
                    OpenBuyMenu(pInfo.price, pInfo.currencyType, 0, itemName);
                }
                else
                {
                    this._sceneGlobal.Currency.ShowNotEnoughMsg(cType, this.Cancel);
                }
            }
            else if ((int)cType == 0)
            {
                ShopDesignData shopData = _shopDesignTbl.GetDesignData(pInfo.productID);
                int balance = _player.PlayerBackpack.GetItemCount(shopData.token);
                if (balance >= cost)
                {
                    _buyItem = pInfo;
                    _buyItemObjName = objName;
                    OpenBuyMenu(pInfo.price, pInfo.currencyType, shopData.token, itemName);
                }
                else
                {
                    _sceneGlobal.ShowInfoMsg(SysMsgID.ItemNotEnough);
                }
            }
        }

        /// <summary>
        /// Each listed failure maps to a message id of 705 plus the enum's numeric value, so an
        /// errno of 4 would give 709. Unlisted values show nothing. The open-dialog flag is cleared
        /// for every reply.
        /// </summary>
        public void BuyProductRply(ShopBuyErrno errno, int shopID, int productID, int amount)
        {
            switch (errno)
            {
                case ShopBuyErrno.Success:
                    this.BuyProductSuccess(shopID, productID, amount);
                    break;

                case ShopBuyErrno.NotInShopList:
                case ShopBuyErrno.NotEnoughAmount:
                case ShopBuyErrno.WrongPrice:
                case ShopBuyErrno.WrongCurrencyType:
                case ShopBuyErrno.NotEnoughMoney:
                case ShopBuyErrno.NotOpen:
                case ShopBuyErrno.ListExpired:
                case ShopBuyErrno.WrongShopId:
                case ShopBuyErrno.BackpackOverflow:
                case ShopBuyErrno.AddItemError:
                case ShopBuyErrno.DecMoneyError:
                case ShopBuyErrno.NonItemInfo:
                    int messageId = 705 + (int)errno;
                    _sceneGlobal.ShowErrorMsg((SysMsgID)messageId, this.Cancel);
                    break;
            }

            _showBuyMenu = false;
        }

        /// <summary>
        /// The model smiles for 3 seconds. When the reply reports no stock left, the active grid
        /// item with the remembered name is marked sold out. Purchases from shop 1 then prompt for
        /// backpack space.
        /// </summary>
        private void BuyProductSuccess(int shopID, int productID, int amount)
        {
            StartCoroutine(this.ModelSmile(3f));

            if (amount <= 0)
            {
                UICustomScrollViewItem[] items = grid.GetComponentsInChildren<UICustomScrollViewItem>();
                for (int i = 0; i < items.Length; i++)
                {
                    GameObject go = items[i].gameObject;
                    if (go.name == _buyItemObjName)
                    {
                        StoreItemInfo siInfo = go.GetComponent<StoreItemInfo>();
                        siInfo.SetSoldOut();
                        break;
                    }
                }
            }

            if (shopID == 1)
            {
                Action<SceneGlobalBackpack.EnsureSpaceResult, object[]> ensureSpaceFinish = (SceneGlobalBackpack.EnsureSpaceResult result, object[] args) =>
                {
                    if (result == SceneGlobalBackpack.EnsureSpaceResult.GoBackpack)
                    {
                        this.Event.Dispatch(EVENT_OPEN_BACKPACK, new PanelStoreEvent());
                    }
                };

                _sceneGlobal.Backpack.EnsureSpace(ensureSpaceFinish);
            }
        }
        #endregion

        #region Clothes
        /// <summary>
        /// The preview button is a child of the grid item, so the product is read from its parent's
        /// StoreItemInfo. The clothes event with id 2 carries the cloth design id from the item's
        /// foreignId.
        /// </summary>
        private void PreviewOnClick(GameObject item)
        {
            StoreItemInfo siInfo = item.gameObject.transform.parent.GetComponent<StoreItemInfo>();
            ProductInfo pinfo = siInfo.pInfo;
            ItemDesignTable iTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            ItemDesignData iData = iTbl.GetDesignData(pinfo.itemID);
            _player.PlayerClothes.Event.Dispatch(2, new ClothesEvent(iData.foreignId));
        }
        #endregion

        #region Token System
        /// <summary>
        /// Runs only while the pickup page, which also hosts the token page, is in the hierarchy.
        /// If no token exchange is enabled, the whole panel is hidden.
        /// </summary>
        public void UpdateTokenInfo()
        {
            if (!pickupObj.activeInHierarchy)
            {
                return;
            }
            int tokenExchangeDesignId = _player.PlayerTokenSystem.GetEnableExchangeID();
            if (tokenExchangeDesignId == 0)
            {
                this.gameObject.SetActive(false);
                return;
            }
            this.UpdateAfterBuyProduct();

            TokenExchangeDesignTable tokenExchangeDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenExchangeDesignTable>();
            TokenExchangeDesignData tokenData = tokenExchangeDesignTbl.GetDesignData(tokenExchangeDesignId);

            ItemDesignTable iDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            ItemDesignData itemInfo = iDesignTbl.GetDesignData(tokenData.token);
            _haveTokenString.SetNewIdAndChangeText(_haveTokenString.StringID, itemInfo.name, _player.PlayerTokenSystem.GetTokenCount(tokenData.token));

            DialogueDesignTable dDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<DialogueDesignTable>();
            DialogueDesignData shopIntro = dDesignTbl.GetDesignData(tokenData.activityIntro);
            _introLabel.text = shopIntro.dialogue;

            // Each pooled item shows the achievement at its grid Index. The state is already
            // received if claimed, else cannot get if not yet earned, else can get. Items past the
            // end are hidden, and every item still gets the click callback.
            List<UICustomScrollViewItem> itemObj = _tokenGrid.GetChildList();
            List<TokenAchievementDesignData> achieveData = _player.PlayerTokenSystem.GetDatasByTokenID(tokenData.token);
            for (int i = 0; i < itemObj.Count; i++)
            {
                UICustomScrollViewItem obj = itemObj[i];
                TokenItem tItem = obj.gameObject.GetComponent<TokenItem>();
                int idx = obj.Index;
                if (idx >= 0 && idx < achieveData.Count)
                {
                    obj.gameObject.SetActive(true);
                    TokenItem.TokenBtnState btnState = TokenItem.TokenBtnState.CanGet;
                    if (_player.PlayerTokenSystem.IsReceivedTokenAchievementData(achieveData[idx].id))
                    {
                        btnState = TokenItem.TokenBtnState.AlreadyGet;
                    }
                    else if (!_player.PlayerTokenSystem.CanGetAchievementReward(achieveData[idx].id))
                    {
                        btnState = TokenItem.TokenBtnState.CantGet;
                    }
                    tItem.InitDeisgnTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenAchievementDesignTable>(), SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>());
                    tItem.SetAchievementIDAndState(achieveData[idx].id, btnState);
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
                tItem.clickTokenItemCb = this.OnClickTokenItem;
            }
        }

        /// <summary>
        /// Shows the token content on the pickup page object. With a null caller, the pickup toggle
        /// is switched on and the store toggle off by code.
        /// </summary>
        private void GoToken(GameObject pickup)
        {
            if (pickup == null)
            {
                if (pickupButton)
                {
                    pickupButton.gameObject.GetComponent<UIToggle>().value = true;
                }

                if (storeButton)
                {
                    storeButton.gameObject.GetComponent<UIToggle>().value = false;
                }
            }

            if (storeObj)
            {
                this.storeObj.SetActive(false);
            }

            if (this.pickupObj)
            {
                this.pickupObj.SetActive(true);
            }

            this.SetTokenInfo();
            this.ResetModel();
        }

        /// <summary>
        /// A disabled token system hides the whole panel. The grid and scroll view are looked up
        /// inside pickupObj on first use, and the drag callback is attached only then. They are
        /// repositioned before UpdateTokenInfo fills them.
        /// </summary>
        private void SetTokenInfo()
        {
            if (_player == null)
            {
                return;
            }
            if (!_player.PlayerTokenSystem.IsEnable)
            {
                this.gameObject.SetActive(false);
                return;
            }
            //init grid
            if (_tokenGrid == null)
            {
                _tokenGrid = pickupObj.GetComponentInChildren<UICustomGrid>();
                _tokenGrid.onDragChangeItem = this.TokenGridDragChange;
            }
            if (_scrollview2 == null)
            {
                _scrollview2 = this.pickupObj.GetComponentInChildren<UICustomScrollView>();
            }
            _tokenGrid.Reposition();
            _scrollview2.ResetPosition();

            //start
            this.UpdateTokenInfo();
        }

        /// <summary>
        /// Refills a recycled token item using the same state rules as UpdateTokenInfo. Returns
        /// false when no exchange is enabled or idx is past the last achievement.
        /// </summary>
        private bool TokenGridDragChange(int idx, UICustomScrollViewItem item)
        {
            int tokenExchangeDesignId = _player.PlayerTokenSystem.GetEnableExchangeID();
            if (tokenExchangeDesignId == 0)
            {
                return false;
            }

            TokenExchangeDesignTable tokenExchangeDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenExchangeDesignTable>();
            TokenExchangeDesignData tokenData = tokenExchangeDesignTbl.GetDesignData(tokenExchangeDesignId);

            List<TokenAchievementDesignData> achieveData = _player.PlayerTokenSystem.GetDatasByTokenID(tokenData.token);
            if (idx < achieveData.Count)
            {
                item.gameObject.SetActive(true);
                TokenItem tItem = item.GetComponent<TokenItem>();
                
                TokenItem.TokenBtnState btnState = TokenItem.TokenBtnState.CanGet;
                if (_player.PlayerTokenSystem.IsReceivedTokenAchievementData(achieveData[idx].id))
                {
                    btnState = TokenItem.TokenBtnState.AlreadyGet;
                }
                else if (!_player.PlayerTokenSystem.CanGetAchievementReward(achieveData[idx].id))
                {
                    btnState = TokenItem.TokenBtnState.CantGet;
                }

                tItem.InitDeisgnTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenAchievementDesignTable>(), SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>());
                tItem.SetAchievementIDAndState(achieveData[idx].id, btnState);
                return true;
            }

            return false;
        }

        //click one target item
        private void OnClickTokenItem(int id)
        {
            if (CheckBackpackIsFull())
            {
                _sceneGlobal.ShowInfoMsg(SysMsgID.BackpackNotEnough);
            }

            GetTokenRewardRpcRequest req = _player.PlayerTokenSystem.GetRewardRpcRequest(id);
            StartCoroutine(this.WaitTokenSystemRpcReq(req));
        }

        //click to show intro
        private void ClickTokeIntroBtn(GameObject go)
        {
            _introGo.SetActive(_tokenDescBtn != null && go == _tokenDescBtn.gameObject);
            
        }
        #endregion

        #region Money
        /// <summary>
        /// Both add-gem buttons open the billing screen of the global currency module.
        /// </summary>
        private void OpenBilling(GameObject go)
        {
            this._sceneGlobal.Currency.OpenBilling();
        }

        /// <summary>
        /// Writes the same gem balance to the store, pickup and token page labels, skipping any
        /// label that is not assigned.
        /// </summary>
        private void UpdateKcLabel(long balance)
        {
            if (this._kcBalance != balance)
            {
                this._kcBalance = balance;
            }

            if (moneyKc)
            {
                moneyKc.text = balance.ToString();
            }

            if (moneyPickupKc)
            {
                moneyPickupKc.text = balance.ToString();
            }

            if (moneyKcToken)
            {
                moneyKcToken.text = balance.ToString();
            }

            if (moneyPickupKc)
            {
                moneyPickupKc.text = balance.ToString();
            }
        }

        /// <summary>
        /// Writes the gold balance to the store, token and pickup labels.
        /// </summary>
        private void UpdateFrncLabel(long balance)
        {
            if (this._frncBalance != balance)
            {
                this._frncBalance = balance;
            }

            if (moneyFranc)
            {
                moneyFranc.text = balance.ToString();
            }

            if (moneyFrancToken)
            {
                moneyFrancToken.text = balance.ToString();
            }

            if (moneyPickupFranc)
            {
                moneyPickupFranc.text = balance.ToString();
            }
        }

        /// <summary>
        /// Unlike the other two labels, this one is rewritten only when the balance differs from
        /// the cached value.
        /// </summary>
        private void UpdateFriendLabel(long balance)
        {
            if (!moneyFriend)
            {
                return;
            }

            if (this._friendBalance != balance)
            {
                this._friendBalance = balance;

                moneyFriend.text = balance.ToString();
            }
        }

        /// <summary>
        /// On the token page it shows the token's name and backpack count, fills the intro text,
        /// and sets nowShopID to the exchange's shop. In shop 6, the first product priced in token
        /// items that names a token decides which icon and count the token bar shows. If none does,
        /// the bar stays unchanged.
        /// </summary>
        private void UpdateTokenCount()
        {
            if (_player.PlayerShop.panelType == PanelType.Token)
            {
                int tokenExchangeDesignId = _player.PlayerTokenSystem.GetEnableExchangeID();
                if (tokenExchangeDesignId == 0)
                {
                    this.gameObject.SetActive(false);
                    return;
                }
                TokenExchangeDesignTable tokenExchangeDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenExchangeDesignTable>();
                TokenExchangeDesignData tokenData = tokenExchangeDesignTbl.GetDesignData(tokenExchangeDesignId);

                ItemDesignTable iDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                ItemDesignData itemInfo = iDesignTbl.GetDesignData(tokenData.token);
                _haveTokenString.SetNewIdAndChangeText(_haveTokenString.StringID, itemInfo.name, _player.PlayerBackpack.GetItemCount(tokenData.token));

                DialogueDesignTable dDesignTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<DialogueDesignTable>();
                DialogueDesignData shopIntro = dDesignTbl.GetDesignData(tokenData.activityIntro);
                _introLabel.text = shopIntro.dialogue;

                _player.PlayerShop.nowShopID = tokenData.shopID;
            }
            else if (_player.PlayerShop.nowShopID == 6)
            {
                if (moneyTokenGO == null)
                {
                    return;
                }

                int[] ids = _player.PlayerShop.GetIds(_player.PlayerShop.nowShopID);
                int target = 0;
                for (int i = 0; i < ids.Length; i++)
                {
                    ProductInfo p = _player.PlayerShop.ShopList[_player.PlayerShop.nowShopID][ids[i]];
                    if (p.currencyType == 0)
                    {
                        ShopDesignData sData = _shopDesignTbl.GetDesignData(p.productID);
                        if (sData.token != 0)
                        {
                            target = sData.token;
                            break;
                        }
                    }
                }

                if(target != 0)
                {
                    ItemDesignTable iTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                    ItemDesignData iData = iTbl.GetDesignData(target);
                    AssignAtlasCtrl atlasCtrl = this.tokenMoneySprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
                    atlasCtrl.SetIconAtlasById(iData.icon);
                    tokenMoneyLabel.text = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(target).ToString();
                }
            }
        }
        #endregion

        #region Tween
        /// <summary>
        /// TweenPosition components are only turned on or off here. PlayTween skips disabled ones,
        /// so the animations cannot play until this is called with true once the model is ready.
        /// </summary>
        private void SetAllTweenActive(bool active)
        {
            if (tweenTitle != null)
            {
                this.SetTweenActive(tweenTitle, active);
            }

            if (modelPosition)
            {
                this.SetTweenActive(modelPosition, active);
            }

            if (tweenStore)
            {
                this.SetTweenActive(tweenStore, active);
            }

            if (tweenBottom)
            {
                this.SetTweenActive(tweenBottom, active);
            }

            if (tweenGacha)
            {
                this.SetTweenActive(tweenGacha, active);
            }
        }

        private void SetTweenActive(GameObject go, bool active)
        {
            TweenPosition tween = go.GetComponent<TweenPosition>();
            if (tween != null)
            {
                tween.enabled = active;
            }
        }

        /// <summary>
        /// The title and model slide in only when the pickup page is active or there is no pickup
        /// object; the store, bottom and gacha tweens need only their page object to exist.
        /// </summary>
        private void PlayStartTween()
        {
            bool isEnableTween = false;
            if (pickupObj == null)
            {
                isEnableTween = true;
            }
            else if(pickupObj.activeSelf)
            {
                isEnableTween = true;
            }

            if (tweenTitle && isEnableTween)
            {
                this.PlayTween(tweenTitle);
            }

            if (modelPosition && isEnableTween)
            {
                this.PlayTween(modelPosition);
            }

            if (tweenStore && storeObj)
            {
                this.PlayTween(tweenStore);
            }

            if (tweenBottom && pickupObj)
            {
                this.PlayTween(tweenBottom);
            }

            if (tweenGacha && pickupObj)
            {
                this.PlayTween(tweenGacha);
            }
        }

        /// <summary>
        /// Restarts from the first frame so a reopened panel animates again. Disabled tweens are
        /// left alone.
        /// </summary>
        private void PlayTween(GameObject go)
        {
            TweenPosition tween = go.GetComponent<TweenPosition>();
            if (tween == null)
            {
                return;
            }

            if (tween.enabled)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }

        /// <summary>
        /// Each tutorial step starts at most once, and only when PlayerShop shows the mall was
        /// clicked or the gacha was closed during the tutorial.
        /// </summary>
        private void TweenGachaOnFinished()
        {
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                if (!_playTutorialOpenGacha && _player.PlayerShop.TutorialClickMall)
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.ClickGachaOnce);
                    _playTutorialOpenGacha = true;
                }

                if (!_playTutorialClickShopping && _player.PlayerShop.CloseGachaFl)
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.ClickShopping);
                    _playTutorialClickShopping = true;
                }
            }
        }
        #endregion

        #region Model
        /// <summary>
        /// If the model already built is the same character, it is reused and the page is shown at
        /// once. Otherwise part names come from the model name: a name "ab" gives body
        /// "ab_00000_body" and controller "ab_controller_00". When a pickup page exists, the body
        /// is dressed in the player's current clothes. The build is asynchronous and ends in
        /// CbBuildChar.
        /// </summary>
        private void BuildModel(string name, string face, string hair)
        {
            if (_modelCtrl != null && _modelCtrl.CharName == name)
            {
                ShowModel(true);
                this.SetAllTweenActive(true);
                this.GoPanel();
                this.PlayStartTween();
                return;
            }
            string bodyID = name + "_00000_body";
            string controllerName = name + "_controller_00";

            CharBuilder builder = new CharBuilder(CharType.Avg, name);
            builder.SetBuilderOption(CharBuilderOption.Hiding);
            builder.AddPartToBuild(CharPartType.Base, bodyID);
            if (!string.IsNullOrEmpty(face))
            {
                builder.AddPartToBuild(CharPartType.Face, face);
            }

            if (!string.IsNullOrEmpty(hair))
            {
                builder.AddPartToBuild(CharPartType.Hair, hair);
            }
            if (pickupObj != null)
            {
                ClothDesignData clothData = _clothDesignTbl.GetDesignData(_player.PlayerCommonInfo.ClothesId);
                builder.AddPartToBuild(CharPartType.Hair, hair);
                builder.AddPartToBuild(CharPartType.Body, clothData.model);
            }

            builder.SetAnimCtrller(controllerName);
            builder.Build(CbBuildChar);
        }

        //face smile
        private void SetFace(string name)
        {
            // A model name "ab" gives "ab_ab01_face_normal01" and "ab_ab01_face_smile01". The
            // materials are switched only if the built model has them.
            _model_face_normal = name + "_" + name + "01_face_normal01";
            _model_face_smile = name + "_" + name + "01_face_smile01";
        }

        /// <summary>
        /// A failed build sends the back event and logs the exception, so the store is left rather
        /// than shown without a model. On success the model is placed under modelPosition, facing
        /// the camera after a 180 degree turn. Only its direct children are moved to that layer.
        /// The model is marked as owned before the page and tweens start.
        /// </summary>
        private void CbBuildChar(CharCtrl charCtrl, CharException charException, params object[] args)
        {
            if (charCtrl == null)
            {
                this.Event.Dispatch(EVENT_BACK, new PanelStoreEvent());
                Log.Error("{0}", charException);
                return;
            }

            charCtrl.transform.parent = modelPosition.transform;
            foreach (Transform child in charCtrl.transform)
            {
                child.gameObject.layer = modelPosition.layer;
            }

            if (!string.IsNullOrEmpty(_model_face_normal) && charCtrl.HasMaterialToAlter(CharPartType.Face, _model_face_normal))
            {
                charCtrl.AlterMainMaterial(CharPartType.Face, _model_face_normal);
            }

            charCtrl.transform.rotation = Quaternion.Euler(0, 180, 0);
            charCtrl.transform.position = modelPosition.transform.position;
            _modelCtrl = charCtrl;
            canDestroyModel = true;
            ShowModel(true);
            this.SetAllTweenActive(true);
            this.GoPanel();
            this.PlayStartTween();
        }

        /// <summary>
        /// Before the model is hidden, its face is set back to normal so it does not reappear
        /// smiling.
        /// </summary>
        public void ShowModel(bool active, bool reset = false)
        {
            if (!_modelCtrl)
            {
                return;
            }
            
            if (!active && !string.IsNullOrEmpty(this._model_face_normal) && _modelCtrl.HasMaterialToAlter(CharPartType.Face, this._model_face_normal))
            {
                _modelCtrl.AlterMainMaterial(CharPartType.Face, this._model_face_normal);
            }
            _modelCtrl.gameObject.SetActive(active);
        }

        /// <summary>
        /// Shows the smile face for the given seconds, then puts the normal face back. The model is
        /// shown again after each change.
        /// </summary>
        private IEnumerator ModelSmile(float delay)
        {
            if (!_modelCtrl)
            {
                yield break;
            }

            if (!string.IsNullOrEmpty(_model_face_smile) && _modelCtrl.HasMaterialToAlter(CharPartType.Face, _model_face_smile))
            {
                _modelCtrl.AlterMainMaterial(CharPartType.Face, _model_face_smile);
            }
            ShowModel(true);

            yield return new WaitForSeconds(delay);
            
            if (!string.IsNullOrEmpty(_model_face_normal) && _modelCtrl.HasMaterialToAlter(CharPartType.Face, _model_face_normal))
            {
                _modelCtrl.AlterMainMaterial(CharPartType.Face, _model_face_normal);
            }
            ShowModel(true);
        }

        /// <summary>
        /// Always restores the normal face and activates the model. With destroy set, the reference
        /// is dropped, but the model is destroyed only when this panel built it.
        /// </summary>
        public void ResetModel(bool destroy = false)
        {
            if (!_modelCtrl)
            {
                return;
            }

            if (!string.IsNullOrEmpty(_model_face_normal) && _modelCtrl.HasMaterialToAlter(CharPartType.Face, _model_face_normal))
            {
                _modelCtrl.AlterMainMaterial(CharPartType.Face, _model_face_normal);
            }
            _modelCtrl.gameObject.SetActive(true);

            if (destroy)
            {
                if(canDestroyModel)
                    _modelCtrl.Destroy();
                _modelCtrl = null;
            }
        }
        #endregion

        /// <summary>
        /// Polls each frame until the request finishes. A timeout shows the global timeout message
        /// and returns to the initial scene. Successful and failed replies are handled by the reply
        /// methods, not here.
        /// </summary>
        private IEnumerator WaitShopRpcReq(ShopRpcReq req)
        {
            if (req == null)
            {
                yield break;
            }

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }

        /// <summary>
        /// Works the same way for token reward requests: it waits for completion and only handles a
        /// timeout.
        /// </summary>
        private IEnumerator WaitTokenSystemRpcReq(GetTokenRewardRpcRequest req)
        {
            if (req == null)
            {
                yield break;
            }

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
    }
}
