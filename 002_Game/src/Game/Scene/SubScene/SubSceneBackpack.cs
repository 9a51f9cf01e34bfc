/*
 * Runs the backpack scene, which loads the backpack and refine panels under one anchor, routes
 * their events to coroutines and sends the results back through callbacks. On enable, cached
 * singletons are refreshed first; the first enable then starts a one-time load of design tables
 * and the backpack panel, and later enables only switch back to the backpack panel. The refine
 * panel is loaded lazily the first time the backpack panel asks for it. Panel handlers start
 * coroutines on the Player object; these change PlayerBackpack state or send backpack RPCs, wait
 * for them, and report timeouts or errors through SceneGlobal dialogs. UnInit, on destroy,
 * detaches every listener and clears the cached panels and singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Backpack;
using Game.Backpack.Refine;
using Game.Backpack.Stash;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Backpack;
using TitanUtil;
using UnityEngine;

namespace Game.Scene.SubScene
{
    public sealed class SubSceneBackpack : SceneBase
    {
        /// <summary>
        /// Parent for both panels; preload and LoadPanel read its transform, so it must be assigned
        /// before the scene preloads or loads.
        /// </summary>
        [SerializeField]
        private UIAnchor _panelAnchor;

        /// <summary>
        /// Panel names are the keys used with PanelManager to load, fetch and switch panels.
        /// </summary>
        private const string PANEL_BACKPACK = "panel_backpack";
        private const string PANEL_REFINE = "panel_refine";

        /// <summary>
        /// Null until the matching panel has loaded; SetPanelEvent and InitSingleton skip a panel
        /// while its reference is null.
        /// </summary>
        private PanelBackpack _panelBackpack;
        private PanelRefine _panelRefine;

        /// <summary>
        /// Set at the start of Init, before loading finishes, so a later enable during the load
        /// takes the InitUI path instead of starting a second load.
        /// </summary>
        private bool _initDone = false;

        /// <summary>
        /// Filled by InitSingleton on each enable and after the refine panel loads; cleared by
        /// UnInit.
        /// </summary>
        private Player _player;
        private PlayerBackpack _playerBackpack;
        private DesignTableManager _designTbls;

        #region Properties.

        public UIAnchor PanelAnchor { get { return _panelAnchor; } set { _panelAnchor = value; } }
        #endregion

        #region Core logic texture.
        protected override void OnSceneAwake() 
        {
            SceneName = "backpack";
        }

        protected override void OnSceneStart() { }

        protected override void OnSceneUpdate() { }

        /// <summary>
        /// InitSingleton must run first because LoadDesign, started from Init, reads _designTbls.
        /// </summary>
        protected override void OnSceneEnabled() 
        {
            InitSingleton();

            if (!_initDone)
                Init();
            else
                InitUI();
        }

        /// <summary>
        /// Sends the clear-new request on every disable; it goes through Player.Instance rather
        /// than the cached _player.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            Player.Instance.PlayerBackpack.SendClearNewReq();
        }

        /// <summary>
        /// During shutdown, listeners stay attached and fields are not cleared.
        /// </summary>
        protected override void OnSceneDestroy() 
        {
            if (GameRuntime.IsShuttingDown)
                return;

            UnInit();
        }

        protected override void OnSceneSwitched() { }
        #endregion

        #region Preload.
        protected override void OnScenePreload()
        {
            PanelManager.Instance.LoadPanel(PANEL_BACKPACK, _panelAnchor.transform, CbPreloadPanel);
        }

        /// <summary>
        /// Progress is set to 1 even when loading failed, so preload is always reported as finished
        /// once this callback runs.
        /// </summary>
        private void CbPreloadPanel(String panelName, GameObject panelGo, PanelException exception, params object[] args)
        {
            if (exception != null)
            {
                Log.Error("{0}", exception.ToString());
            }
            else
            {
                PanelBackpack panel = panelGo.GetComponent<PanelBackpack>();
                if (panel != null)
                    panel.SetActive(false);
            }

            Progress = 1.0f;
        }
        #endregion

        #region Load assets logic.
        /// <summary>
        /// Runs the design-table load and the backpack panel load through one aggregator, copying
        /// its progress each frame. If the panel can't be fetched afterwards, it stops without
        /// attaching listeners, switching panels or enabling the scene.
        /// </summary>
        private IEnumerator LoadAssets()
        {
            CoroutineAggregator aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(LoadDesign(), 0);
            aggregator.AddCoroutine(LoadPanel(PANEL_BACKPACK, PanelAnchor), 2);

            // The aggregator's enumerator is stepped by hand, so Progress is copied between steps
            // and once more after the last one.
            IEnumerator itr = aggregator.ExecuteAll();
            while (itr.MoveNext())
            {
                Progress = aggregator.Progress;
                yield return null;
            }
            Progress = aggregator.Progress;

            _panelBackpack = PanelManager.Instance.GetPanel<PanelBackpack>(PANEL_BACKPACK);
            if (_panelBackpack == null)
                yield break;

            SetPanelEvent(_panelBackpack, true);

            InitUI();
            // The scene is enabled only after listeners are attached and the backpack panel has
            // been switched in.
            SceneManager.Instance.EnableScene();
        }

        /// <summary>
        /// Queues only the tables that DesignTableManager doesn't already hold, then waits until
        /// the manager reports Ready. If all seven are present, nothing is queued and the loop only
        /// checks Ready.
        /// </summary>
        private IEnumerator LoadDesign()
        {
            if (_designTbls.GetDesignTable<IconDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("icon", false);

            if (_designTbls.GetDesignTable<ItemDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("item", false);

            if (_designTbls.GetDesignTable<RefineOtherDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("refineother", false);

            if (_designTbls.GetDesignTable<SysMsgDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("sysmsg", false);

            if (_designTbls.GetDesignTable<RefineAbilityDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("refine_ability", false);

            if (_designTbls.GetDesignTable<SkillDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("skill", false);

            if (_designTbls.GetDesignTable<ValueDesignTable>() == null)
                _designTbls.AddPreloadDesignTable("value", false);

            while (!_designTbls.Ready)
            {
                yield return null;
            }
        }

        private IEnumerator LoadPanel(string panelName, UIAnchor anchor)
        {
            return LoadPanel(panelName, anchor, null);
        }

        /// <summary>
        /// Polls the load request once per frame. On an exception it logs and ends without calling
        /// cb, so callers that rely on cb, such as the refine switch, do nothing. On success the
        /// panel is parented to this scene before cb runs.
        /// </summary>
        private IEnumerator LoadPanel(string panelName, UIAnchor anchor, Action cb)
        {
            LoadPanelRequest req = PanelManager.Instance.LoadPanel(panelName, anchor.transform);
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.PanelException != null)
            {
                Log.Error("{0}", req.PanelException.ToString());
                yield break;
            }

            req.Panel.SetParent(this);
            if (cb != null)
                cb();
        }
        #endregion

        #region Init logic.
        private void Init()
        {
            if (_initDone)
                return;
            _initDone = true;
            StartCoroutine(LoadAssets());
        }

        /// <summary>
        /// Listeners are removed before the panel fields are nulled; SetPanelEvent matches panels
        /// against those fields, so nulling them first would leave handlers attached. Singleton
        /// references are cleared even if init never ran.
        /// </summary>
        private void UnInit()
        {
            if (_initDone)
            {
                SetPanelEvent(_panelBackpack, false);
                SetPanelEvent(_panelRefine, false);

                _panelBackpack = null;
                _panelRefine = null;

                _initDone = false;
            }

            _player = null;
            _playerBackpack = null;
            _designTbls = null;
        }

        /// <summary>
        /// Injects Player and SceneGlobal into whichever panels already exist, and also design
        /// tables into the refine panel. It runs on every enable and again right after the refine
        /// panel loads.
        /// </summary>
        private void InitSingleton()
        {
            if (GameRuntime.IsShuttingDown)
                return;

            _player = Player.Instance;
            _playerBackpack = _player.PlayerBackpack;
            _designTbls = DesignTableManager.Instance;

            if (_panelBackpack != null)
            {
                _panelBackpack.Player = _player;
                _panelBackpack.SceneGlobal = SceneGlobal.Instance;
            }

            if (_panelRefine != null)
            {
                _panelRefine.Player = _player;
                _panelRefine.SceneGlobal = SceneGlobal.Instance;
                _panelRefine.DesignTbls = _designTbls;
            }
        }

        private void InitUI()
        {
            InitSingleton();
            PanelManager.Instance.SwitchPanel(PANEL_BACKPACK);
        }

        /// <summary>
        /// Picks AddListener or RemoveListener once and applies the same event-handler pairs, so
        /// subscribing and unsubscribing always cover the same set. The panel is matched by
        /// reference against the two fields; any other panel, or null, is ignored.
        /// </summary>
        private void SetPanelEvent(PanelBase panel, bool listen)
        {
            if (panel == null)
                return;

            if (_panelBackpack != null && panel == _panelBackpack)
            {
                Action<int, Action<PanelBackpackEvent>> OnEvent = _panelBackpack.Event.AddListener;
                if (!listen)
                    OnEvent = _panelBackpack.Event.RemoveListener;

                OnEvent(PanelBackpackEvent.BACK_HOME, OnPanelBackpackBackHome);
                OnEvent(PanelBackpackEvent.SWITCH_REFINE, OnPanelBackpackSwtichRefine);
                OnEvent(PanelBackpackEvent.EQUIPMENT_CARRY_CHANGE, OnEquipmentCarryChange);
                OnEvent(PanelBackpackEvent.EQUIPMENT_LOCK_CHANGE, OnEquipmentLockChange);
                OnEvent(PanelBackpackEvent.EQUIPMENT_THROW_TRASH, OnEquipmentThrowTrash);
                OnEvent(PanelBackpackEvent.EQUIPMENT_PUSH_BUFFER, OnEquipmentPushBuffer);
                OnEvent(PanelBackpackEvent.BATTLEAID_CARRY_CHANGE, OnBattleAidCarryChange);
                OnEvent(PanelBackpackEvent.BATTLEAID_PUSH_BUFFER, OnBattleAidPushBuffer);
            }

            if (_panelRefine != null && panel == _panelRefine)
            {
                Action<int, Action<PanelRefineEvent>> OnEvent = _panelRefine.Event.AddListener;
                if (!listen)
                    OnEvent = _panelRefine.Event.RemoveListener;

                OnEvent(PanelRefineEvent.SWITCH_BACKPACK, OnPanelRefineSwitchBackpack);
                OnEvent(PanelRefineEvent.REFINE_CONFIRM, OnRefineConfirm);
                OnEvent(PanelRefineEvent.REFINE_ROLLBACK, OnRefineRollback);
            }
        }

        /// <summary>
        /// A null cancelCb selects the info dialog, which has only a confirm action; otherwise the
        /// notice dialog receives both callbacks.
        /// </summary>
        private void ShowSysMsg(SysMsgID contentID, Action confirmCb, Action cancelCb, params object[] contentArgs)
        {
            if (cancelCb == null)
            {
                SceneGlobal.Instance.ShowInfoMsg(contentID, confirmCb, contentArgs);
                return;
            }

            SceneGlobal.Instance.ShowNoticeMsg(contentID, confirmCb, cancelCb, contentArgs);
        }

        private void ShowErrorMsg(SysMsgID contentID, Action confirmCb, params object[] contentArgs)
        {
            SceneGlobal.Instance.ShowErrorMsg(contentID, confirmCb, contentArgs);
        }

        private void ShowConnectingTimeOutMsg()
        {
            SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
        }

        /// <summary>
        /// The item type, cast to int, is used as the carry slot index. Only the local backpack
        /// changes here, with no RPC; the buffered change is sent later by CoEquipmentPushBuffer.
        /// The body runs to its end on the first step, and cb is called right away.
        /// </summary>
        private IEnumerator CoEquipmentCarryReq(VrItem item, ItemType itemType, bool isCarry, object[] args,
            Action<VrItem, ItemType, bool, object[]> cb)
        {
            int carryIdx = (int)itemType;

            _playerBackpack.ChagneEquipmentCarry(item, carryIdx, isCarry);

            if (cb != null)
                cb(item, itemType, isCarry, args);

            yield break;
        }

        /// <summary>
        /// Local lock change only; it is sent by the push-buffer coroutine.
        /// </summary>
        private IEnumerator CoEquipmentLockReq(VrItem item, bool isLock, Action<VrItem, bool> cb)
        {
            _playerBackpack.ChagneEquipmentLock(item, isLock);

            if (cb != null)
                cb(item, isLock);

            yield break;
        }

        /// <summary>
        /// Local trash change only; it is sent by the push-buffer coroutine.
        /// </summary>
        private IEnumerator CoEquipmentTrashReq(VrItem item, Action<VrItem> cb)
        {
            _playerBackpack.ThrowTrashEquipment(item);

            if (cb != null)
                cb(item);

            yield break;
        }

        /// <summary>
        /// Sends the buffered changes in order: lock requests, one carry request, then trash
        /// requests. It waits for each request in list order, then checks them in the same order.
        /// The first timeout shows the timeout dialog and stops before cb. Other errors are only
        /// logged and cb still runs. Example: three requests where the second timed out gives the
        /// dialog and no cb, even if the third failed too.
        /// </summary>
        private IEnumerator CoEquipmentPushBuffer(Action cb)
        {
            List<BackpackReqRpc> reqs = new List<BackpackReqRpc>();

            reqs.AddRange(_playerBackpack.SendEquipmentLockReq());
            reqs.Add(_playerBackpack.SendEquipmentCarryReq());
            reqs.AddRange(_playerBackpack.SendEquipmentTrashReq());

            for (int i = 0; i < reqs.Count; ++i)
            {
                while (!reqs[i].IsDone)
                    yield return null;
            }

            for (int i = 0; i < reqs.Count; ++i)
            {
                if (reqs[i].TimeOut)
                {
                    Log.Error("Connecting time out: {0}", reqs[i].Error.ToString());
                    ShowConnectingTimeOutMsg();
                    yield break;
                }

                if (reqs[i].Error != null)
                {
                    Log.Error("{0}", reqs[i].Error.ToString());
                }
            }

            if (cb != null)
                cb();
        }

        /// <summary>
        /// Sends one extend request and waits for it. A timeout shows the timeout dialog, and other
        /// errors are only logged; no callback exists.
        /// </summary>
        private IEnumerator CoBackpackExtendReq()
        {
            BackpackReqRpc req = _playerBackpack.SendBackpackExtendReq();
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                Log.Error("Connecting time out: {0}", req.Error.ToString());
                ShowConnectingTimeOutMsg();
                yield break;
            }

            if (req.Error != null)
            {
                Log.Error("{0}", req.Error.ToString());
                yield break;
            }
        }

        /// <summary>
        /// Unlike the equipment carry path, the slot index comes from the caller instead of being
        /// derived from an item type.
        /// </summary>
        private IEnumerator CoBattleAidCarryReq(VrItem item, int carryIdx, bool isCarry, object[] args, 
            Action<VrItem, int, bool, object[]> cb)
        {
            _playerBackpack.ChagneBattleAidCarry(item, carryIdx, isCarry);

            if (cb != null)
                cb(item, carryIdx, isCarry, args);

            yield break;
        }

        /// <summary>
        /// Sends the buffered battle-aid carry state. As with equipment, only a timeout blocks cb;
        /// other errors are logged and cb still runs.
        /// </summary>
        private IEnumerator CoBattleAidPushBuffer(Action cb)
        {
            BackpackReqRpc req = _playerBackpack.SendBattleAidCarryReq();
            while (!req.IsDone)
                yield return null;

            if (req.TimeOut)
            {
                Log.Error("Connecting time out: {0}", req.Error.ToString());
                ShowConnectingTimeOutMsg();
                yield break;
            }

            if (req.Error != null)
            {
                Log.Error("{0}", req.Error.ToString());
            }

            if (cb != null)
                cb();
        }

        /// <summary>
        /// On a timeout, cb is never called. On another error, a failure dialog with only a confirm
        /// action is shown, and confirming calls cb with RefineResult.None and null items. On
        /// success cb gets the result with the old and new items.
        /// </summary>
        private IEnumerator CoRefineReq(VrItem item, VrItem[] consumeItems, Action<RefineResult, VrItem, VrItem> cb)
        {
            BackpackRefineRpc req = _playerBackpack.SendRefineReq(item, consumeItems);
            while (!req.IsDone)
                yield return null;

            if (req.TimeOut)
            {
                Log.Error("Connecting time out: {0}", req.Error.ToString());
                ShowConnectingTimeOutMsg();
                yield break;
            }

            if (req.Error != null)
            {
                ShowSysMsg(SysMsgID.RefineFailure, () => { 
                    if(cb != null) cb(RefineResult.None, null, null);
                    return; 
                }, null);
                Log.Error("{0}", req.Error.ToString());
                yield break;
            }

            if (cb != null)
                cb(req.result, req.oldItem, req.newItem);
        }

        /// <summary>
        /// On an error, the error number is shown in a dialog and cb is not called; only success
        /// passes the old item back.
        /// </summary>
        private IEnumerator CoRefineRollbackReq(VrItem item, Action<VrItem> cb)
        {
            BackpackRefineRpc req = _playerBackpack.SendRefineRollbackReq(item);
            while (!req.IsDone)
                yield return null;

            if (req.TimeOut)
            {
                Log.Error("Connecting time out: {0}", req.Error.ToString());
                ShowConnectingTimeOutMsg();
                yield break;
            }

            if (req.Error != null)
            {
                ShowErrorMsg(SysMsgID.NormalErrorDetail, null, req.Error.No);
                Log.Error("{0}", req.Error.ToString());
                yield break;
            }

            if (cb != null)
                cb(req.oldItem);
        }
        #endregion

        #region Panel event listener.
        /// <summary>
        /// Each handler casts evt.data to the payload type it expects and starts the work on the
        /// Player's coroutine runner, not this scene's.
        /// </summary>
        private void OnEquipmentCarryChange(PanelBackpackEvent evt)
        {
            PanelBackpackEvent.EquipmentCarryChange data = evt.data as PanelBackpackEvent.EquipmentCarryChange;
            IEnumerator itr = CoEquipmentCarryReq(data.item, data.itemType, data.isCarry, data.args, data.cb);
            _player.StartCoroutine(itr);
        }

        private void OnEquipmentLockChange(PanelBackpackEvent evt)
        {
            PanelBackpackEvent.EquipmentLockChange data = evt.data as PanelBackpackEvent.EquipmentLockChange;
            IEnumerator itr = CoEquipmentLockReq(data.item, data.isLock, data.cb);
            _player.StartCoroutine(itr);
        }

        /// <summary>
        /// Asks for confirmation, with the item's design name in the message. Confirm starts the
        /// local trash change, and cancel calls the panel callback with null.
        /// </summary>
        private void OnEquipmentThrowTrash(PanelBackpackEvent evt)
        {
            PanelBackpackEvent.EquipmentThrowTrash eventData = evt.data as PanelBackpackEvent.EquipmentThrowTrash;
            Action confiemCb = () => {
                IEnumerator itr = CoEquipmentTrashReq(eventData.item, eventData.cb);
                _player.StartCoroutine(itr);
            };
            Action cancelCb = () => { if (eventData.cb != null)eventData.cb(null); };
            ShowSysMsg(SysMsgID.BackpackEquipmentThrowTrash, confiemCb, cancelCb, eventData.item.itemDesignData.name);
        }

        private void OnEquipmentPushBuffer(PanelBackpackEvent evt)
        {
            PanelBackpackEvent.PushBuffer data = evt.data as PanelBackpackEvent.PushBuffer;
            IEnumerator itr = CoEquipmentPushBuffer(data.cb);
            _player.StartCoroutine(itr);
        }

        private void OnBattleAidCarryChange(PanelBackpackEvent evt)
        {
            PanelBackpackEvent.BattleAidCarryChange data = evt.data as PanelBackpackEvent.BattleAidCarryChange;
            IEnumerator itr = CoBattleAidCarryReq(data.item, data.carryIdx, data.isCarry, data.args, data.cb);
            _player.StartCoroutine(itr);
        }

        private void OnBattleAidPushBuffer(PanelBackpackEvent evt)
        {
            PanelBackpackEvent.PushBuffer data = evt.data as PanelBackpackEvent.PushBuffer;
            IEnumerator itr = CoBattleAidPushBuffer(data.cb);
            _player.StartCoroutine(itr);
        }

        /// <summary>
        /// Only sets the base scene's IsDone flag; no cleanup happens here.
        /// </summary>
        private void OnPanelBackpackBackHome(PanelBackpackEvent evt)
        {
            IsDone = true;
        }

        /// <summary>
        /// Once the refine panel exists, this just switches to it. Otherwise it loads the panel,
        /// then fetches it, subscribes, injects singletons and switches. If the load fails,
        /// _panelRefine stays null, so the next request tries to load again.
        /// </summary>
        private void OnPanelBackpackSwtichRefine(PanelBackpackEvent evt)
        {
            if (_panelRefine != null)
            {
                PanelManager.Instance.SwitchPanel(PANEL_REFINE);
                return;
            }

            Action cb = () => { 
                _panelRefine = PanelManager.Instance.GetPanel<PanelRefine>(PANEL_REFINE);
                SetPanelEvent(_panelRefine, true);
                InitSingleton();
                PanelManager.Instance.SwitchPanel(PANEL_REFINE);
            };
            StartCoroutine(LoadPanel(PANEL_REFINE, PanelAnchor, cb));
        }

        private void OnRefineConfirm(PanelRefineEvent evt)
        {
            PanelRefineEvent.RefineConfirm data = evt.data as PanelRefineEvent.RefineConfirm;
            IEnumerator itr = CoRefineReq(data.item, data.consumeItems, data.cb);
            _player.StartCoroutine(itr);
        }

        private void OnRefineRollback(PanelRefineEvent evt)
        {
            PanelRefineEvent.RefineRollback data = evt.data as PanelRefineEvent.RefineRollback;
            IEnumerator itr = CoRefineRollbackReq(data.item, data.cb);
            _player.StartCoroutine(itr);
        }

        private void OnPanelRefineSwitchBackpack(PanelRefineEvent evt)
        {
            PanelManager.Instance.SwitchPanel(PANEL_BACKPACK);
        }
        #endregion
    }
}
