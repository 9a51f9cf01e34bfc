/*
 * Runs the billing sub-scene. It loads the billing panel and the sysmsg design table, fetches the
 * web product list, then asks the platform billing layer for product details and binds both to the
 * panel. A purchase is a chain of coroutines: a web purchase request returns a product ID and
 * trade number, then come the platform purchase, web verification and platform consumption, and
 * finally the product list is refreshed. The Loading flag holds the global collider and connecting
 * indicator for the whole chain. _backgroundWork lets the same steps run on Player's coroutine
 * runner without binding the panel or showing messages. The report and prepay paths open a
 * UJPlugin login page in portrait and restore the saved orientation when it closes.
 */
using Game.Core.Billing;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Gui.Panel;
using Game.Gui.Panel;
using Game.Conf;
using Game.Core.Scene;
using Game.Core.Form;
using Game.Form.Table;
using Game.Play;
using Game.Play.Billing;
using Game.Play.Currency;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// Init runs once when the scene is first enabled, and UnInit runs on destroy. Between the two,
    /// the loaded panel, product data and platform object stay in place and are reused each time
    /// the scene is enabled again.
    /// </summary>
    public sealed class SubSceneBilling : SceneBase
    {
        /// <summary>
        /// One panel name is used for three things: loading the panel, switching to it and
        /// activating or hiding it. All three must refer to the same panel.
        /// </summary>
        private const string DEFAULT_PANEL = "panel_billing";

        /// <summary>
        /// These event IDs are registered on PanelBilling's event by SetPanelEvent. They must match
        /// the IDs the panel raises, or the handlers never fire.
        /// </summary>
        private const int EVENT_PLAY_TWEEN_GROUP_FINISHED = 1;
        private const int EVENT_PURCHASE_PRODUCT = 2;
        private const int EVENT_PURCHASE_CONSUME = 3;
        private const int EVENT_TO_MP_PREPAY = 4;

        /// <summary>
        /// The panel is loaded under this anchor and positioned against it. PreloadAssets and
        /// InitUI both read it, so it must be assigned before the scene is enabled.
        /// </summary>
        [SerializeField]
        UIAnchor _anchor;
        public UIAnchor PanelAnchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        /// <summary>
        /// 從遊戲主要場景切換過來的,
        /// 有別於沒跑過遊戲主要場景,直接進入的場景.
        /// </summary>
        public bool IsInGlobal { get; set; }

        private PanelBilling _panelBilling;
        /// <summary>
        /// This holds the server-side products from the last successful list request. It is reset
        /// to null at the start of each request.
        /// </summary>
        private BillingGetListRequest.ProductItem[] _sProductList;  //web sproduct list.
        /// <summary>
        /// Maps a product ID to its server item. The panel's purchase event supplies only a product
        /// ID, and this map turns it into the server key.
        /// </summary>
        private Dictionary<string, BillingGetListRequest.ProductItem> _sProductItemLayerID;

        /// <summary>
        /// Created lazily by InitBillingPlatform and set to null by UnInit. AwaitingPurchase or the
        /// next Init creates it again.
        /// </summary>
        private BillingPlatform _billingPlatform;
        /// <summary>
        /// Screen orientation captured in Init. ChangeScreenOrientation(false) restores it after a
        /// web login closes or the scene is torn down.
        /// </summary>
        private ScreenOrientation _screenOrientation;

        /// <summary>
        /// _initDone makes Init run once until UnInit. _initLodeDone is set only after the panel
        /// loads and its events are hooked. _entered is set when the panel's enter tween finishes.
        /// _backgroundWork mutes panel binding and most message boxes.
        /// </summary>
        private bool _initDone;
        private bool _initLodeDone;
        private bool _loading;
        private bool _entered;
        private bool _backgroundWork;

        /// <summary>
        /// Creates the platform object if needed, so this property can be read before the scene is
        /// enabled. It reports true while the platform holds a non-empty trade number.
        /// </summary>
        public bool AwaitingPurchase
        {
            get
            {
                InitBillingPlatform();
                return !string.IsNullOrEmpty(_billingPlatform.TradeNo);
            }
        }

        public bool IsInReport { get; set; }

        /// <summary>
        /// Setting this also toggles the global collider and the connecting text. Any path that
        /// sets it true needs a later path that sets it false, or the global collider and
        /// connecting text stay as they were set.
        /// </summary>
        private bool Loading
        {
            set
            {
                _loading = value;
                SingletonBase<SceneGlobal>.Instance.SetColliderEnable(value);
                SingletonBase<SceneGlobal>.Instance.ConnectingWordActive(value);
            }

            get
            {
                return _loading;
            }
        }

        /// <summary>
        /// Pausing the application destroys any open UJPlugin web view. Resuming does nothing here.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                UJPlugin.Instance.DestroyWebView();
            }
        }

        protected override void OnSceneAwake()
        {
            SceneName = "billing";
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
        }

        /// <summary>
        /// In report mode, the billing setup and panel are skipped entirely and only the report
        /// flow runs. Otherwise Init is safe to repeat. A load already in progress is left alone.
        /// If the panel is already loaded, preloading is skipped and the flow goes straight to UI
        /// setup and the product request.
        /// </summary>
        protected override void OnSceneEnabled()
        {
            if (IsInReport)
            {
                StartCoroutine(RequestToMPReport());
                return;
            }

            _entered = false;

            Init();

            if (!Loading)
            {
                if (!_initLodeDone)
                {
                    StartCoroutine(PreloadAssets());
                }
                else
                {
                    PreloadAssetsDone();
                }
            }
        }

        /// <summary>
        /// Disabling the scene while loading stops every coroutine on this component, including a
        /// purchase chain in progress. Coroutines started on Player keep running. Clearing Loading
        /// releases the global collider and connecting text.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            if (Loading)
            {
                StopAllCoroutines();
                Loading = false;
            }
        }

        protected override void OnSceneDestroy()
        {
            UnInit();
        }

        protected override void OnSceneSwitched()
        {
        }

        /// <summary>
        /// Runs the panel load and the design-table load together, advancing the aggregator once
        /// per frame. Panel events are hooked only here, and _initLodeDone then stops this from
        /// running again, so handlers are not added twice.
        /// </summary>
        IEnumerator PreloadAssets()
        {
            Loading = true;
            var aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(LoadPanel(DEFAULT_PANEL, PanelAnchor.transform));
            aggregator.AddCoroutine(LoadDesign());

            var e = aggregator.ExecuteAll();

            while (e.MoveNext())
            {
                yield return null;
            }

            // A null panel means LoadPanel hit an exception and already showed the error and
            // cleared Loading.
            if (_panelBilling == null)
            {
                Loading = false;
                yield break;
            }


            SetPanelEvent(true);

            _initLodeDone = true;

            PreloadAssetsDone();
        }

        /// <summary>
        /// In the editor, no product request is made. Loading is cleared here because no later step
        /// would clear it.
        /// </summary>
        void PreloadAssetsDone()
        {
            if (!_initLodeDone)
            {
                TitanUtil.Log.Error("PreloadAssets is not done.");
                return;
            }

            InitUI();

            if (Application.isEditor)
            {
                Loading = false;
            }
            else
            {
                StartCoroutine(RequestProductList());
            }
        }

        /// <summary>
        /// Waits for PanelManager's load request. On an exception it reports the error and leaves
        /// _panelBilling unset, which PreloadAssets checks.
        /// </summary>
        IEnumerator LoadPanel(string panelName, Transform parent)
        {
            LoadPanelRequest req = SingletonBase<PanelManager>.Instance.LoadPanel(panelName, parent);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.PanelException != null)
            {
                ShowBillingError(req.PanelException);
                Loading = false;
                yield break;
            }

            _panelBilling = req.Panel as PanelBilling;
            _panelBilling.SetParent(this);
        }

        /// <summary>
        /// Queues the sysmsg table only if it is not loaded yet, then waits until the table manager
        /// reports Ready. The billing messages shown later rely on this table.
        /// </summary>
        IEnumerator LoadDesign()
        {
            DesignTableManager designTbls = SingletonBase<DesignTableManager>.Instance;
            if (designTbls.GetDesignTable<SysMsgDesignTable>() == null)
            {
                designTbls.AddPreloadDesignTable("sysmsg", false);
            }

            while (!designTbls.Ready)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Clears the old product data and requests the web list for the platform's ID and the
        /// free-app flag. Duplicate product IDs keep their first item in the map but stay in the ID
        /// array. For example, a list A, B, A gives ProductIDs [A, B, A] and a map {A: first item,
        /// B}. The platform step is chained on Player in background mode, so StopAllCoroutines on
        /// this scene does not cut it off.
        /// </summary>
        IEnumerator RequestProductList(bool backgroundWork = false)
        {
            _backgroundWork = backgroundWork;

            _sProductList = null;
            if (_sProductItemLayerID == null)
            {
                _sProductItemLayerID = new Dictionary<string, BillingGetListRequest.ProductItem>();
            }

            _sProductItemLayerID.Clear();

            ConfigSetup config = ConfigManager.Instance.GetConfig<ConfigSetup>();
            PlayerBilling playerBilling = Player.Instance.PlayerBilling;
            BillingGetListRequest req = playerBilling.SendWebProductList(
                (int)_billingPlatform.Platform,
                config.Runtime.IsFreeApp);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                ShowBillingTimeOut();
                yield break;
            }

            if (req.Error != null)
            {
                TitanUtil.Log.Error(req.Error.ToString());
                ShowBillingDisable();
                Loading = false;
                yield break;
            }

            // An empty reply is not treated as an error: the coroutine clears Loading and stops
            // without showing a message.
            if (req.ProductList == null)
            {
                Loading = false;
                yield break;
            }

            _sProductList = req.ProductList;
            var sProductIDs = new List<string>();
            for (int i = 0; i < _sProductList.Length; ++i)
            {
                sProductIDs.Add(_sProductList[i].productID);

                if (!_sProductItemLayerID.ContainsKey(_sProductList[i].productID))
                {
                    _sProductItemLayerID.Add(_sProductList[i].productID, _sProductList[i]);
                }
            }

            _billingPlatform.ProductIDs = sProductIDs.ToArray();

            var nextCo = RequestPlatformProductList();
            if (_backgroundWork)
            {
                Player.Instance.StartCoroutine(nextCo);
            }
            else
            {
                StartCoroutine(nextCo);
            }
        }

        /// <summary>
        /// Passes the configured key and the product IDs to the platform request, then checks
        /// IsSupport. If unconsumed purchases exist, they are handed to ProcessAwaitingPurchase,
        /// and that coroutine clears Loading when it ends. Otherwise Loading is cleared here.
        /// </summary>
        IEnumerator RequestPlatformProductList()
        {
            ConfigBilling config = ConfigManager.Instance.GetConfig<ConfigBilling>();
            IEnumerator co = _billingPlatform.RequestProductList(
            config.GoogleIABRsa,
            _billingPlatform.ProductIDs);
            var aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(co);

            var e = aggregator.ExecuteAll();

            while (e.MoveNext())
            {
                yield return null;
            }

            if (!_billingPlatform.IsSupport)
            {
                TitanUtil.Log.Error("billing platform {0} not support", _billingPlatform.Platform);
                ShowBillingDisable();
                Loading = false;
                yield break;
            }

            // Only a foreground run binds the platform SKUs and the server item map to the panel.
            if (!_backgroundWork)
            {
                _panelBilling.DataBind(_billingPlatform.Skus, _sProductItemLayerID);
            }

            if (_billingPlatform.UnConsumedPurchase != null)
            {
                var nextCo = ProcessAwaitingPurchase(_billingPlatform.UnConsumedPurchase);

                if (_backgroundWork)
                {
                    Player.Instance.StartCoroutine(nextCo);
                }
                else
                {
                    StartCoroutine(nextCo);
                }

                yield break;
            }

            Loading = false;
        }

        /// <summary>
        /// Handles each unconsumed platform purchase in turn: it verifies the purchase with the web
        /// server, then consumes it on the platform. If verification fails, the error is shown and
        /// the loop moves on without consuming that purchase. A consume failure is reported back
        /// with the verified trade number. A timeout at any point abandons the remaining purchases.
        /// </summary>
        IEnumerator ProcessAwaitingPurchase(List<GooglePurchase> awaitingPurchase)
        {
            if (awaitingPurchase == null)
            {
                yield break;
            }

            ConfigSetup config = ConfigManager.Instance.GetConfig<ConfigSetup>();
            GameServer server = config.Runtime.GetGameServer(config.Runtime.ServerDefault);
            bool isFreeApp = config.Runtime.IsFreeApp;

            Player player = Player.Instance;
            PlayerBilling playerBilling = player.PlayerBilling;

            for (int i = 0; i < _billingPlatform.UnConsumedPurchase.Count; ++i)
            {
                GooglePurchase purchase = _billingPlatform.UnConsumedPurchase[i];

                // The arguments go in the order signature, then original JSON, the same as in
                // RequestPurchaseVerify.
                var apiArgs = new List<object>();
                apiArgs.Add(purchase.signature);
                apiArgs.Add(purchase.originalJson);

                BillingPurchaseVerifyRequest verifyReq = playerBilling.SendWebPurchaseVerify(
                    server.Id,
                    player.PlayerAcc.Acc,
                    (int)_billingPlatform.Platform,
                    isFreeApp,
                    apiArgs.ToArray());

                while (!verifyReq.IsDone)
                {
                    yield return null;
                }

                if (verifyReq.TimeOut)
                {
                    ShowBillingTimeOut();
                    yield break;
                }

                if (verifyReq.Error != null)
                {
                    ShowBillingError(verifyReq.Error);
                }
                else
                {
                    BillingPlatformRequest consumeReq = _billingPlatform.ConsumePurchase(new string[] { purchase.productId });

                    while (!consumeReq.IsDone)
                    {
                        yield return null;
                    }

                    if (consumeReq.TimeOut)
                    {
                        ShowBillingTimeOut();
                        yield break;
                    }

                    if (consumeReq.Error != null)
                    {
                        ShowBillingError(consumeReq.Error);
                        PurchaseUpdate(verifyReq.tradeNo, consumeReq.Error.ToString());
                    }
                }
            }

            Loading = false;
        }

        /// <summary>
        /// Needs a non-empty account. The web purchase reply supplies the product ID and trade
        /// number that the platform purchase uses next.
        /// </summary>
        IEnumerator RequestPurchase(int sProductKey)
        {
            Loading = true;

            ConfigSetup config = ConfigManager.Instance.GetConfig<ConfigSetup>();
            Player player = Player.Instance;
            PlayerBilling playerBilling = player.PlayerBilling;
            string acc = player.PlayerAcc.Acc;

            if (string.IsNullOrEmpty(acc))
            {
                ShowBillingDisable();
                Loading = false;
                yield break;
            }

            BillingPurchaseRequest req = playerBilling.SendWebPurchase(
            acc,
            (int)_billingPlatform.Platform,
            sProductKey,
            config.Runtime.IsFreeApp);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                ShowBillingTimeOut();
                yield break;
            }

            if (req.Error != null)
            {
                ShowBillingError(req.Error);
                Loading = false;
                yield break;
            }

            StartCoroutine(RequestPlatformPurchase(req.productID, req.tradeNo));
        }

        /// <summary>
        /// A null request or an error is reported to the server through PurchaseUpdate with a
        /// status text, so the trade number is marked there.
        /// </summary>
        IEnumerator RequestPlatformPurchase(string productID, string tradeNo)
        {
            BillingPlatformRequest req = null;

            req = _billingPlatform.Purchase(productID, tradeNo);
            if (req == null)
            {
                Loading = false;
                PurchaseUpdate(tradeNo, "purchase request is null");
                yield break;
            }

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                ShowBillingTimeOut();
                yield break;
            }

            if (req.Error != null)
            {
                ShowBillingError(req.Error);
                Loading = false;
                PurchaseUpdate(tradeNo, req.Error.ToString());
                yield break;
            }

            // PurchaseData must be stored before RequestPurchaseVerify starts, because that
            // coroutine reads the signature and original JSON from it.
            _billingPlatform.PurchaseData = (req as BillingPlatformPurchaseRequest).purchase;
            ShowBillingProcess(true);
            StartCoroutine(RequestPurchaseVerify());
        }

        /// <summary>
        /// Sends the stored purchase data for server verification. On success in the foreground,
        /// consumption follows with the verified product and trade number. In background mode the
        /// chain stops after verification.
        /// </summary>
        IEnumerator RequestPurchaseVerify()
        {
            ConfigSetup config = ConfigManager.Instance.GetConfig<ConfigSetup>();
            GameServer server = config.Runtime.GetGameServer(config.Runtime.ServerDefault);
            bool isFreeApp = config.Runtime.IsFreeApp;

            Player player = Player.Instance;
            PlayerBilling playerBilling = player.PlayerBilling;

            var apiArgs = new List<object>();
            apiArgs.Add(_billingPlatform.PurchaseData.signature);
            apiArgs.Add(_billingPlatform.PurchaseData.originalJson);

            BillingPurchaseVerifyRequest req = playerBilling.SendWebPurchaseVerify(
                server.Id,
                player.PlayerAcc.Acc,
                (int)_billingPlatform.Platform,
                isFreeApp,
                apiArgs.ToArray());

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                ShowBillingTimeOut();
                yield break;
            }

            if (req.Error != null)
            {
                ShowBillingError(req.Error);
                ShowBillingProcess(false);
                Loading = false;
                yield break;
            }

            if (!_backgroundWork)
            {
                StartCoroutine(RequestPlatformPurchaseVerifyDone(req.productID, req.tradeNo));
            }
        }

        /// <summary>
        /// Consumes the product on the platform. If ConsumePurchase returns no request, consumption
        /// is skipped and the flow goes straight to finishing. Finishing clears the trade, closes
        /// the processing message, shows success and reloads the platform product list, which
        /// rebinds the panel and picks up any remaining unconsumed purchases.
        /// </summary>
        IEnumerator RequestPlatformPurchaseVerifyDone(string productID, string tradeNo)
        {
            BillingPlatformRequest req = null;

            req = _billingPlatform.ConsumePurchase(new string[] { productID });
            if (req != null)
            {
                while (!req.IsDone)
                {
                    yield return null;
                }

                if (req.TimeOut)
                {
                    ShowBillingTimeOut();
                    yield break;
                }

                if (req.Error != null)
                {
                    ShowBillingError(req.Error);
                    ShowBillingProcess(false);
                    Loading = false;
                    PurchaseUpdate(tradeNo, req.Error.ToString());
                    yield break;
                }
            }

            _billingPlatform.FinishedTrade();
            Loading = false;
            ShowBillingProcess(false);
            ShowBillingSuccess();
            StartCoroutine(RequestPlatformProductList());
        }

        /// <summary>
        /// Records the gem balance before asking the server for the prepay URL, then opens the
        /// login page in portrait. When the page closes, the orientation is restored and the
        /// balance is compared. For example, 100 before and 160 after sends the event, while 100
        /// and 100 sends nothing.
        /// </summary>
        IEnumerator RequestToMPPrepay()
        {
            ConfigSetup config = ConfigManager.Instance.GetConfig<ConfigSetup>();
            GameServer server = config.Runtime.GetGameServer(config.Runtime.ServerDefault);
            ConfigBilling configBilling = ConfigManager.Instance.GetConfig<ConfigBilling>();
            bool testMode = configBilling.UJPluginTestMode;
            if (testMode)
            {
                TitanUtil.Log.Info("==== UJPlugin TestMode: {0}", testMode);
            }
            Player player = Player.Instance;
            PlayerBilling playerBilling = player.PlayerBilling;
            long oriGem = player.PlayerCurrency.Balance(CurrencyType.Gem);

            BillingGetMPApiRequest req = playerBilling.SendWebGetMPPrepay(
            server.Id,
            player.PlayerAcc.Acc,
            (int)_billingPlatform.Platform);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                ShowBillingTimeOut();
                yield break;
            }

            if (req.Error != null)
            {
                ShowBillingError(req.Error);
                Loading = false;
                yield break;
            }

            ChangeScreenOrientation(true);
            // TestMode is set before toLogin so the plugin uses the configured mode for this
            // login.
            UJPlugin.TestMode = testMode;
            UJPlugin.Instance.Login_UJMPStore.toLogin(req.url,
                    () =>
                    {
                        ChangeScreenOrientation(false);
                        long currentGem = player.PlayerCurrency.Balance(CurrencyType.Gem);
                        if(currentGem>oriGem)
                            Game.Common.PartytrackLaunch.SendEvent(Game.Common.PartyEventType.MyCard);
                    });
        }

        /// <summary>
        /// The report flow used when IsInReport is set. Each outcome ends the scene by setting
        /// IsDone. On timeout this happens in the error message's callback, on error it happens
        /// directly, and after a successful login it happens when the page closes.
        /// </summary>
        IEnumerator RequestToMPReport()
        {
            ConfigSetup config = ConfigManager.Instance.GetConfig<ConfigSetup>();
            GameServer server = config.Runtime.GetGameServer(config.Runtime.ServerDefault);
            Player player = Player.Instance;
            PlayerBilling playerBilling = player.PlayerBilling;

            BillingGetMPApiRequest req = playerBilling.SendWebGetMPReport(
            server.Id,
            player.PlayerAcc.Acc,
            (int)_billingPlatform.Platform);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowErrorMsg(Game.Common.SysMsgID.ConnectingTimeOut, () =>
                {
                    IsDone = true;
                });
                yield break;
            }

            if (req.Error != null)
            {
                ShowBillingError(req.Error);
                Loading = false;
                IsDone = true;
                yield break;
            }

            ChangeScreenOrientation(true);
            UJPlugin.Instance.Login_UJMPStore.toLogin(req.url,
                    () =>
                    {
                        ChangeScreenOrientation(false);
                        IsDone = true;
                    });
        }

        /// <summary>
        /// Runs the product list request in background mode, so no panel binding or info messages
        /// are shown. When it finishes, the pending trade is marked finished.
        /// </summary>
        public IEnumerator FinishedAwaitingPurchase()
        {
            IEnumerator co = RequestProductList(true);
            var aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(co);

            var e = aggregator.ExecuteAll();

            while (e.MoveNext())
            {
                yield return null;
            }

            _billingPlatform.FinishedTrade();
        }


        /// <summary>
        /// Repeated calls do nothing until UnInit. Resetting _initLodeDone forces a fresh preload
        /// after re-initialisation. The ESC listener is added here once and removed in UnInit.
        /// </summary>
        void Init()
        {
            if (_initDone)
            {
                return;
            }

            _initDone = true;
            _initLodeDone = false;

            _sProductList = null;
            _sProductItemLayerID = new Dictionary<string, BillingGetListRequest.ProductItem>();
            _screenOrientation = Screen.orientation;

            InitBillingPlatform();

            SingletonBase<SceneGlobal>.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        /// <summary>
        /// Creates the platform object only once. Both Init and AwaitingPurchase call this.
        /// </summary>
        void InitBillingPlatform()
        {
            if (_billingPlatform != null)
            {
                return;
            }

            _billingPlatform = new BillingPlatform();
        }

        /// <summary>
        /// Teardown runs only if Init ran. Clearing Loading and removing the ESC listener happen
        /// either way, which also releases the global collider.
        /// </summary>
        void UnInit()
        {
            if (_initDone)
            {
                SetPanelEvent(false);

                _panelBilling = null;

                _sProductList = null;
                _sProductItemLayerID = null;
                _billingPlatform = null;

                ChangeScreenOrientation(false);

                _initLodeDone = false;
                _initDone = false;
            }

            Loading = false;

            SingletonBase<SceneGlobal>.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        /// <summary>
        /// Positions the panel under the anchor and gives it the singletons it reads. It binds
        /// empty data until the product requests fill it. In global mode the panel is activated
        /// alongside others; otherwise PanelManager switches to it.
        /// </summary>
        void InitUI()
        {
            SingletonBase<PanelManager>.Instance.SetInitPositionAfterSetParent(_panelBilling.gameObject, PanelAnchor.gameObject);

            _panelBilling.Player = Player.Instance;
            _panelBilling.ConfigManager = ConfigManager.Instance;
            _panelBilling.DesignTableManager = DesignTableManager.Instance;

            _panelBilling.DataBind(null, null);

            if (IsInGlobal)
            {
                SingletonBase<PanelManager>.Instance.SetPanelActive(DEFAULT_PANEL, true);
            }
            else
            {
                SingletonBase<PanelManager>.Instance.SwitchPanel(DEFAULT_PANEL);
            }
        }

        /// <summary>
        /// Chooses AddListener or RemoveListener as a single delegate, so adding and removing
        /// always cover the same four event and handler pairs. Nothing happens without a loaded
        /// panel.
        /// </summary>
        void SetPanelEvent(bool listen)
        {
            if (_panelBilling != null)
            {
                Action<int, Action<PanelBillingEvent>> Method = _panelBilling.Event.AddListener;
                if (!listen)
                {
                    Method = _panelBilling.Event.RemoveListener;
                }

                Method(EVENT_PLAY_TWEEN_GROUP_FINISHED, OnPanelBillingPlayTweenGroupFinished);
                Method(EVENT_PURCHASE_PRODUCT, OnPanelBillingPurchaseProduct);
                Method(EVENT_PURCHASE_CONSUME, OnPanelBillingPurchaseConsume);
                Method(EVENT_TO_MP_PREPAY, OnPanelBillingToMPPrepay);
            }
        }

        /// <summary>
        /// This helper, the processing helper and the success helper all stay silent in background
        /// mode.
        /// </summary>
        void ShowBillingDisable()
        {
            if (_backgroundWork)
            {
                return;
            }

            SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(Game.Common.SysMsgID.BillingDisable);
        }

        void ShowBillingProcess(bool active)
        {
            if (_backgroundWork)
            {
                return;
            }

            if (active)
            {
                SingletonBase<SceneGlobal>.Instance.ShowInfoMsgWithoutBtn(Game.Common.SysMsgID.BillingProcess, 0);
            }
            else
            {
                SingletonBase<SceneGlobal>.Instance.CloseSysMsg();
            }
        }

        void ShowBillingSuccess()
        {
            if (_backgroundWork)
            {
                return;
            }

            SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(Game.Common.SysMsgID.BillingSuccess);
        }

        /// <summary>
        /// A null exception is ignored. The error is always logged, but the message box is shown
        /// only in the foreground.
        /// </summary>
        void ShowBillingError(ExceptionBase ex)
        {
            if (ex == null)
            {
                return;
            }

            TitanUtil.Log.Error(ex.ToString());

            if (_backgroundWork)
            {
                return;
            }

            SingletonBase<SceneGlobal>.Instance.ShowErrorMsg(Game.Common.SysMsgID.BillingFailure, null, ex.Message);
        }

        /// <summary>
        /// Unlike the other message helpers, this one does not check _backgroundWork, so the
        /// timeout message appears in background mode too.
        /// </summary>
        void ShowBillingTimeOut()
        {
            SingletonBase<SceneGlobal>.Instance.ShowErrorMsg(Game.Common.SysMsgID.ConnectingTimeOut);
        }

        /// <summary>
        /// True forces portrait and allows only portrait autorotation. False restores the
        /// orientation saved in Init and allows only landscape autorotation.
        /// </summary>
        void ChangeScreenOrientation(bool active)
        {
            if (active)
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else
            {
                Screen.orientation = _screenOrientation;
            }

            Screen.autorotateToPortrait = active;
            Screen.autorotateToPortraitUpsideDown = active;
            Screen.autorotateToLandscapeLeft = !active;
            Screen.autorotateToLandscapeRight = !active;
        }

        /// <summary>
        /// Sends a trade status update to the server. It does nothing without a trade number, as in
        /// the consume path started from the panel, which passes null.
        /// </summary>
        void PurchaseUpdate(string tradeNo, string status)
        {
            if (string.IsNullOrEmpty(tradeNo))
            {
                return;
            }

            Player player = SingletonBase<Player>.Instance;
            PlayerBilling playerBilling = SingletonBase<Player>.Instance.PlayerBilling;
            playerBilling.SendWebPurchaseUpdate(player.PlayerAcc.Acc, (int)_billingPlatform.Platform, tradeNo, status);
        }

        //panel event
        void OnPanelBillingPlayTweenGroupFinished(PanelBillingEvent evt)
        {
            var data = evt.data as PanelBillingEvent.PlayTweenGroupFinished;

            if (data.tweenGroup == PanelBilling.TweenGroup.Enter)
            {
                _entered = true;
            }

            if (data.tweenGroup == PanelBilling.TweenGroup.Exit)
            {
                OnPanelBillingBackHome();
            }
        }

        /// <summary>
        /// Hides the panel in global mode, releases the input lock that the ESC handler sets, and
        /// ends the scene by setting IsDone.
        /// </summary>
        void OnPanelBillingBackHome()
        {
            if (IsInGlobal)
            {
                SingletonBase<PanelManager>.Instance.SetPanelActive(DEFAULT_PANEL, false);
            }

            if (SingletonBase<SceneGlobal>.Instance.InputKey.Lock)
            {
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }

            IsDone = true;
        }

        /// <summary>
        /// Ignored while loading, so a second tap cannot start another purchase chain. An unknown
        /// product ID leaves the key at 0, so nothing is bought. A product whose server key is 0 is
        /// skipped the same way.
        /// </summary>
        void OnPanelBillingPurchaseProduct(PanelBillingEvent evt)
        {
            if (Loading)
            {
                return;
            }

            var data = evt.data as PanelBillingEvent.PurchaseProduct;

            int sProductKey = 0;
            if (_sProductItemLayerID.ContainsKey(data.productID))
            {
                sProductKey = _sProductItemLayerID[data.productID].key;
            }

            if (sProductKey == 0)
            {
                return;
            }

            StartCoroutine(RequestPurchase(sProductKey));
        }

        /// <summary>
        /// Consumes the given product without a trade number, so a consume failure is shown but not
        /// reported through PurchaseUpdate.
        /// </summary>
        void OnPanelBillingPurchaseConsume(PanelBillingEvent evt)
        {
            var data = evt.data as PanelBillingEvent.PurchaseConsume;
            StartCoroutine(RequestPlatformPurchaseVerifyDone(data.productID, null));
        }

        void OnPanelBillingToMPPrepay(PanelBillingEvent evt)
        {
            StartCoroutine(RequestToMPPrepay());
        }

        /// <summary>
        /// ESC is ignored while the object is inactive, before the panel has loaded, during
        /// loading, or before the enter tween has finished. It locks key input before leaving, and
        /// OnPanelBillingBackHome then releases the lock.
        /// </summary>
        void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (!_initDone || !_initLodeDone || Loading || !_entered)
            {
                return;
            }

            SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;

            OnPanelBillingBackHome();
        }
    }
}
