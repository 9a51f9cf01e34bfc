/*
 * Runs the store sub-scene. On awake it caches the player and two design tables, then starts
 * building a looping BGM controller. On enable it writes the player's shop state, asks
 * PanelManager for the store panel and plays the BGM if the controller has already arrived. When
 * the panel arrives, OnPanelLoaded configures it, asks the server to open the shop at most once
 * per in-game day, subscribes to the panel and shop events and sets Progress to 1. Clicking home
 * marks the scene done, and disabling removes the same three listeners that AddEvent added.
 */
using System.Collections;

using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play.Shop;
using Game.Play;

using TitanUtil;

using UnityEngine;

namespace Game.Scene.SubScene
{
    public class SubSceneStore : SceneBase
    {
        [SerializeField]
        private Transform centerAnchor;

        private PanelStore _panelStore;

        private Player _player;

        /// <summary>
        /// Set after the first panel callback, so later enables reuse the cached _panelStore
        /// instead of looking it up again.
        /// </summary>
        private bool _initDone = false;

        private BgmDesignTable _bgmTbl;

        private SceneBgmDesignTable _sceneBgmTbl;

        /// <summary>
        /// Filled asynchronously by CbLoadBgm; it stays null if the clip fails to load or has not
        /// arrived yet, and OnSceneEnabled then plays nothing.
        /// </summary>
        private AudioCtrl _audioCrtl;
        private AudioCtrl _audioHomeCrtl;

        protected override void OnSceneAwake()
        {
            SceneName = "store";

            // InitSingleton has to run before LoadAudioBgm, which reads _sceneBgmTbl and _bgmTbl.
            InitSingleton();

            LoadAudioBgm();
        }

        protected override void OnSceneStart()
        {
            
        }

        protected override void OnSceneUpdate()
        {

        }

        protected override void OnSceneEnabled()
        {
            // Set before the panel is requested, because OnPanelLoaded reads nowShopID to decide
            // whether an open request is due.
            _player.PlayerShop.panelType = PanelType.Store;
            _player.PlayerShop.nowShopID = 2;

            SingletonBase<PanelManager>.Instance.LoadPanel("panel_store", centerAnchor,
                OnPanelLoaded);

            if (_audioCrtl)
            {
                _audioCrtl.Play();
            }
        }

        protected override void OnSceneDisabled()
        {
            // Pairs with AddEvent, which OnPanelLoaded calls again on every enable.
            RemoveEvent();
        }

        protected override void OnSceneDestroy()
        {
            if (GameRuntime.IsShuttingDown) return;

            _panelStore = null;
            _player = null;

            _bgmTbl = null;
            _sceneBgmTbl = null;

            _audioCrtl = null;
        }

        protected override void OnSceneSwitched()
        {
            
        }

        private void OnPanelLoaded(string panelName, GameObject panelGo,
            PanelException exception, params object[] args)
        {
            switch (panelName)
            {
                case "panel_store":
                    if (!_initDone)
                        _panelStore = SingletonBase<PanelManager>.Instance.GetPanel("panel_store") as PanelStore;

                    _panelStore.SetCharID(24);
                    _panelStore.SetBg(359);

                    if (_panelStore)
                        _panelStore.SetActive(true);

                    var sid = _player.PlayerShop.nowShopID;

                    // A shop never opened before is seeded with day 0, so the check below sends a
                    // request unless the current day is also 0.
                    if (!_player.PlayerShop.LastOpenStoreDay.ContainsKey(sid))
                        _player.PlayerShop.LastOpenStoreDay[sid] = 0;

                    // Example: last opened on day 3 and now day 4, so one open request is sent and
                    // day 4 is recorded at once, before any reply; opening the store again on day
                    // 4 sends nothing.
                    if (_player.PlayerShop.LastOpenStoreDay[sid] != _player.PlayerSchedule.Day)
                    {
                        var req = _player.PlayerShop.SendOpenShopReq(sid);
                        // The coroutine only watches for a timeout; the shop list itself comes
                        // back through the SET_LIST_COMPLETE event.
                        StartCoroutine(WaitShopRpcReq(req));
                        _player.PlayerShop.LastOpenStoreDay[sid] = _player.PlayerSchedule.Day;
                    }

                    AddEvent();
    
                    Progress = 1.0f;

                     _initDone = true;
                    break;
            }

            // Runs for every panel name, including names the switch does not handle.
            SingletonBase<PanelManager>.Instance.SwitchPanel(panelName);
        }

        private void InitSingleton()
        {
            if (GameRuntime.IsShuttingDown) return;

            _player = SingletonBase<Player>.Instance;
            _bgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BgmDesignTable>();
            _sceneBgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SceneBgmDesignTable>();
        }

        /// <summary>
        /// Subscribes to the panel's home click and to the shop's list and purchase replies;
        /// RemoveEvent removes the same three handlers, so the two methods must change together.
        /// </summary>
        private void AddEvent()
        {
            if (_panelStore)
            {
                _panelStore.Event.AddListener(PanelStoreEventType.HOME_ON_CLICK, HomeOnClick);
            }

            if (_player)
            {
                _player.PlayerShop.Event.AddListener(ShopEventType.SET_LIST_COMPLETE, SetListComplete);
                _player.PlayerShop.Event.AddListener(ShopEventType.BUY_REPLY, BuyReply);
            }
        }

        private void RemoveEvent()
        {
            if (_panelStore)
            {
                _panelStore.Event.RemoveListener(PanelStoreEventType.HOME_ON_CLICK, HomeOnClick);
            }

            if (_player)
            {
                _player.PlayerShop.Event.RemoveListener(ShopEventType.SET_LIST_COMPLETE, SetListComplete);
                _player.PlayerShop.Event.RemoveListener(ShopEventType.BUY_REPLY, BuyReply);
            }
        }

        private void HomeOnClick(PanelStoreEvent e)
        {
            _panelStore.SetActive(false);
            IsDone = true;
        }

        private void SetListComplete(ShopEvent e)
        {
            // Refreshes the panel with the list of the shop named in the event.
            _panelStore.SetShopList(e.shopID);
        }

        private void BuyReply(ShopEvent e)
        {
            // The purchase result, error code included, is passed on as received and the panel
            // then refreshes itself; nothing happens once the panel is gone.
            var errno = e.buyErrno;
            if (!_panelStore) return;

            var rpShopId = e.rpShopID;
            var rpProductId = e.rpProductID;
            var rpAmount = e.rpAmount;
            _panelStore.BuyProductRply(errno, rpShopId, rpProductId, rpAmount);
            _panelStore.UpdateAfterBuyProduct();
        }

        /// <summary>
        /// Looks up this scene's BGM id by SceneName and then the clip for that id; if either row
        /// is missing no music is built and _audioCrtl stays null.
        /// </summary>
        private void LoadAudioBgm()
        {
            // audio
            var sceneBgmDesignData =
                _sceneBgmTbl[SceneName];
            if (sceneBgmDesignData == null) return;

            var bgmDesignData = _bgmTbl.GetDesignData(sceneBgmDesignData.bgmId);
            if (bgmDesignData == null) return;

            var bgmAudioBuilder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
            bgmAudioBuilder.AddClipToBuild(bgmDesignData.bgm);
            bgmAudioBuilder.Build(CbLoadBgm);
        }

        /// <summary>
        /// Build callback: on error it only logs a warning; on success the controller is set to
        /// loop and stored for OnSceneEnabled to play.
        /// </summary>
        private void CbLoadBgm(AudioCtrl audioCtrl, AudioException audioException, params object[] args)
        {
            if (audioException != null)
            {
                Log.Warn(audioException.Message);
                return;
            }

            if (audioCtrl != null)
            {
                audioCtrl.Loop = true;
                _audioCrtl = audioCtrl;
            }
        }

        /// <summary>
        /// Polls once per frame until the request finishes; on a timeout SceneGlobal takes over to
        /// show the connection message, and in every other case nothing more is done.
        /// </summary>
        private IEnumerator WaitShopRpcReq(ShopRpcReq req)
        {
            if (req == null) yield break;

            while (!req.IsDone)
                yield return null;

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }

    }
}
