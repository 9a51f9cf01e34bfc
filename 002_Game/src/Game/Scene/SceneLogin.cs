/*
 * Runs the login scene from startup to entering the game. When the scene is enabled, one coroutine
 * checks version and server info, downloads or preloads assets (the login panel and background
 * music), and may ask the player to pick a game server. Pressing start asks the login frontend for
 * an account id and token and establishes a game session. Session events then drive name retrieval
 * or naming, and a first handshake loads player data, plays first-time story, prologue or tutorial
 * flows, and switches to the player's scene. Two static flags carry session-recovery state across
 * a reload through "prelogin". Most failures show a message whose callback either calls Reset or
 * switches to "prelogin".
 */
using Game.Common;
using Game.Conf;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Acc;
using Game.Play.CommonInfo;
using Game.Play.Currency;
using Game.Play.Naming;
using Game.Play.Session;
using Game.Play.Statistic;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Avg;
using Game.Conf.Setup;
using Game.Core;
using Game.Core.Asset;
using Game.Core.Async;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using Game.Core.Scene;
using Game.Scene.SubScene;
using SolbeNix;
using TitanUtil;
using Object = UnityEngine.Object;
using System;

namespace Game.Scene {

  /// <summary>
  /// Coroutines here are chained in two ways: some are started with StartCoroutine, and others are
  /// stepped by hand with MoveNext inside a parent coroutine. Hand-stepped ones run in sequence,
  /// one step per frame, and their yielded values can be read.
  /// </summary>
  public sealed class SceneLogin : SceneBase {
    /// <summary>
    /// Parent transform under which LoadPanelLogin instantiates "panel_login".
    /// </summary>
    [SerializeField]
    private UIAnchor _panelLoginAnchor;
    /// <summary>
    /// Parent transform under which LoadPanelNaming instantiates "panel_naming".
    /// </summary>
    [SerializeField]
    private UIAnchor _panelNamingAnchor;
    /// <summary>
    /// Parent transform under which LoadPanelRedeem instantiates "panel_redeem".
    /// </summary>
    [SerializeField]
    private UIAnchor _panelRedeemAnchor;
    /// <summary>
    /// The popup's parent object is the whole server-selection block. It is hidden on enable, and
    /// SelectGameServer shows it and waits while it stays active.
    /// </summary>
    [SerializeField]
    private UIPopupList _serverPopup;
    /// <summary>
    /// SelectGameServer gives this button a one-shot click handler that closes the selection block
    /// once the popup holds a value.
    /// </summary>
    [SerializeField]
    private UIButton _serverSelected;

    /// <summary>
    /// Set once by LoadAudioBgm; it stays null until that load succeeds, and it stays null if the
    /// load fails. Every play or stop call checks for null first, so a missing track silently means
    /// no music.
    /// </summary>
    private AudioCtrl _bgBgm;

    /// <summary>
    /// Static so it survives leaving and re-entering the scene through "prelogin". It is set on
    /// idle-timeout logout or heavy heartbeat loss, and OnSceneSwitched consumes it to log in again
    /// without a button press.
    /// </summary>
    private static bool IsSessionRecoveryRequired { get; set; }
    /// <summary>
    /// True from the start of an automatic re-login until the next logged-in event. While it is
    /// true, that event closes the buttonless "recovering" message.
    /// </summary>
    private static bool IsSessionRecovering { get; set; }

    protected override void OnSceneAwake() {}

    protected override void OnSceneStart() {}

    protected override void OnSceneUpdate() {}

    /// <summary>
    /// The server block is hidden first, so it appears only if SelectGameServer decides a choice is
    /// needed. The loading chain restarts each time the scene is enabled.
    /// </summary>
    protected override void OnSceneEnabled() {
      _serverPopup.transform.parent.gameObject.SetActive(false);
      StartCoroutine(LoadNecessaryInfo());
    }

    protected override void OnSceneDisabled() {}

    protected override void OnSceneDestroy() {}

    protected override void OnScenePreload(){
    }

    /// <summary>
    /// On a recovery run, the flag is cleared so the automatic login happens only once. The buttons
    /// are hidden and a buttonless message is shown with a 0f duration. The start handler is then
    /// called directly; it ignores its event argument, so null is passed.
    /// </summary>
    protected override void OnSceneSwitched() {
      PartytrackLaunch.Start();
      if (IsSessionRecoveryRequired) {
        Log.Info("Game session recovering");
        IsSessionRecoveryRequired = false;
        IsSessionRecovering = true;
        var panel = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
        panel.StartButton.gameObject.SetActive(false);
        panel.RedeemButton.gameObject.SetActive(false);
        SceneGlobal.Instance.ShowInfoMsgWithoutBtn(SysMsgID.SessionRecovering, 0f, null);
        
        OnClickLoginStartButtonEvent(null);
      }
    }

    /// <summary>
    /// Entering any subscene (download, avg, prologue) hides the login panel and stops the scene
    /// music. The music restarts only through the preload or download paths.
    /// </summary>
    protected override void OnSubSceneEnabled(string subSceneName) {
      var panelLogin = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
      if (panelLogin != null && panelLogin.IsActive) {
        panelLogin.SetActive(false);
      }
      // Stop scene bgm
      if (_bgBgm != null) {
        _bgBgm.Stop();
      }
    }

    #region Coroutine

    /// <summary>
    /// Loads the login panel (active) and the music in parallel through an aggregator, copying its
    /// progress into Progress every frame. DownLoadAssetBundle waits on that value, so Progress is
    /// written once more after the loop to record the final figure.
    /// </summary>
    private IEnumerator PreloadAssets() {
      var aggregator = new CoroutineAggregator();
      aggregator.AddCoroutine(LoadPanelLogin(true));
      aggregator.AddCoroutine(LoadAudioBgm());
      var co = aggregator.ExecuteAll();
      while (co.MoveNext()) {
        Progress = aggregator.Progress;
        yield return null;
      }
      Progress = aggregator.Progress;
      // Finish
      #region Final touch...
      // If panel is not preloaded,
      if (!PanelManager.Instance.PanelIsExist("panel_login")) {
        // The login panel failed to load, so the scene is not enabled and music is not started.
        yield break;
      }
      // Preload push notification design data, don't load it again
      var pushNotificationTable = DesignTableManager.Instance.GetDesignTable<PushNotificationDesignTable>();
      if (pushNotificationTable == null) {
        DesignTableManager.Instance.AddPreloadDesignTable("push_notification");
      }
      // When assets come from asset bundles, DownLoadAssetBundle starts the music after the
      // transition panel flies out. Here it starts only on the direct-load path.
      if (!GameRuntime.LoadFromAbd && _bgBgm != null) {
        _bgBgm.Loop = true;
        _bgBgm.Play();
      }
      SceneManager.Instance.EnableScene();
      #endregion
    }

    /// <summary>
    /// Listeners for the start and redeem buttons are attached in onLoad, which LoadPanel runs only
    /// when it creates the panel. Calling this again for an existing panel only toggles it, so
    /// handlers are never added twice.
    /// </summary>
    private IEnumerator LoadPanelLogin(bool active = false) {
      const string name = "panel_login";
      Transform parent = _panelLoginAnchor.transform;
      Action<PanelBase> onLoad = delegate(PanelBase panel) {
        var panelLogin = panel as PanelLogin;
        panelLogin.Event.AddListener(PanelLoginEventType.CLICK_START_BUTTON, OnClickLoginStartButtonEvent);
        panelLogin.Event.AddListener(PanelLoginEventType.CLICK_REDEEM_BUTTON, OnClickLoginRedeemButtonEvent);
      };
      yield return StartCoroutine(LoadPanel(name, parent, active, onLoad));
    }

    /// <summary>
    /// Same pattern as LoadPanelLogin. The confirm listener is attached only when "panel_naming" is
    /// first created, and later calls just show or hide it.
    /// </summary>
    private IEnumerator LoadPanelNaming(bool active = false) {
      const string name = "panel_naming";
      Transform parent = _panelNamingAnchor.transform;
      Action<PanelBase> onLoad = delegate(PanelBase panel) {
        var panelNaming = panel as PanelNaming;
        panelNaming.Event.AddListener(PanelNamingEventType.CLICK_CONFIRM_BUTTON, OnClickNamingConfirmButtonEvent);
      };
      yield return StartCoroutine(LoadPanel(name, parent, active, onLoad));
    }

    /// <summary>
    /// Attaches the confirm and cancel listeners on first creation only. A later call with active
    /// true simply shows the existing redeem panel again.
    /// </summary>
    private IEnumerator LoadPanelRedeem(bool active = false) {
      const string name = "panel_redeem";
      Transform parent = _panelRedeemAnchor.transform;
      Action<PanelBase> onLoad = delegate(PanelBase panel) {
        var panelRedeem = (PanelRedeem)panel;
        panelRedeem.Event.AddListener(PanelRedeemEventType.CLICK_CONFIRM_BUTTON, OnClickRedeemConfirmButtonEvent);
        panelRedeem.Event.AddListener(PanelRedeemEventType.CLICK_CANCEL_BUTTON, OnClickRedeemCancelButtonEvent);
      };
      yield return StartCoroutine(LoadPanel(name, parent, active, onLoad));
    }

    /// <summary>
    /// Reuses a registered panel, or loads one under parent, polling once per frame. On a load
    /// exception it logs and ends without running onLoad or SetActive, so the panel stays missing.
    /// Otherwise SetActive(active) applies to both new and existing panels; passing false hides a
    /// panel that is already shown.
    /// </summary>
    private IEnumerator LoadPanel(string name, Transform parent, bool active, Action<PanelBase> onLoad) {
      var panel = PanelManager.Instance.GetPanel(name);
      // Load panel
      if (panel == null) {
        var req = PanelManager.Instance.LoadPanel(name, parent);
        while (!req.IsDone) {
          yield return null;
        }
        if (req.PanelException != null) {
          Log.Error("{0}", req.PanelException.ToString());
          yield break;
        }
        panel = req.Panel;
        onLoad(panel);
      }
      panel.SetActive(active);
    }

    /// <summary>
    /// Runs at most one build: it returns at once if a track is already held. It queues the
    /// "scene_bgm" and "bgm" tables and waits for the manager to report Ready. It then reads the
    /// scene's row by SceneName, follows its bgmId into the bgm table, and builds a Bgm-type clip
    /// from that row.
    /// </summary>
    private IEnumerator LoadAudioBgm() {
      if (_bgBgm != null) {
        yield break;
      }
      DesignTableManager.Instance.AddPreloadDesignTable("scene_bgm");
      DesignTableManager.Instance.AddPreloadDesignTable("bgm");
      while (!DesignTableManager.Instance.Ready) {
        yield return null;
      }
      // Get bgm resource name
      var sceneBgmTbl = DesignTableManager.Instance.GetDesignTable<SceneBgmDesignTable>();
      var sceneBgmData = sceneBgmTbl[SceneName];
      var bgmTbl = DesignTableManager.Instance.GetDesignTable<BgmDesignTable>();
      var bgmData = bgmTbl.GetDesignData(sceneBgmData.bgmId);
      var builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
      builder.AddClipToBuild(bgmData.bgm);
      var req = builder.Build();
      while (!req.IsDone) {
        yield return null;
      }
      // On a build error _bgBgm stays null, so later play calls are skipped.
      if (req.AudioException != null) {
        Log.Error("{0}", req.AudioException.ToString());
        yield break;
      }
      _bgBgm = req.AudioCtrl;
    }

    /// <summary>
    /// LoadVersion is stepped by hand so its last yielded value can be read. It yields true only as
    /// its final step after every check passes. Early exits leave the last value null (from its
    /// waiting loops) or never yield at all, which also leaves null. Anything other than a final
    /// true stops the chain here.
    /// </summary>
    private IEnumerator LoadNecessaryInfo() {
      Action cbBreak = () => { SceneGlobal.Instance.SetColliderEnable(false); };
      // With nextCo null, LoadVersion starts no follow-up coroutine. The download and server steps
      // below run only after it reports success.
      var co = LoadVersion(null, null);
      object rsLoadVersion = null;
      while (co.MoveNext()) {
        rsLoadVersion = co.Current;
        yield return null;
      }
      if (rsLoadVersion == null || (rsLoadVersion.GetType() == typeof(bool) && !(bool)rsLoadVersion)) {
        // The failure callback only disables the global collider. The message itself was already
        // shown inside LoadVersion.
        cbBreak();
        yield break;
      }
      // Asset download or preload must finish before server selection, because SelectGameServer
      // reads "panel_login" and changes its buttons.
      co = DownLoadAssetBundle();
      while (co.MoveNext()) {
        yield return null;
      }
      co = SelectGameServer();
      while (co.MoveNext()) {
        yield return null;
      }
    }
    #endregion

    #region Event
    /// <summary>
    /// No network shows a message and leaves the buttons untouched. A click while a session is
    /// still being established is ignored. An already-established session skips straight to name
    /// retrieval. Otherwise the version check runs first, and EstablishSession is passed in as the
    /// follow-up to start. C# iterators are lazy, so EstablishSession's body does not run until
    /// LoadVersion starts it.
    /// </summary>
    private void OnClickLoginStartButtonEvent(PanelLoginEvent e) {
      if (!AndroidBinding.IsNetworkAvailable()) {
        SceneGlobal.Instance.ShowInfoMsg(SysMsgID.MobileNetworkUnavailable);
        return;
      }
      var playerSession = Player.Instance.PlayerSession;
      if (playerSession.IsSessionEstablishing) {
        // need wait
        return;
      }
      var panelLogin = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
      panelLogin.StartButton.gameObject.SetActive(false);
      panelLogin.RedeemButton.gameObject.SetActive(false);
      if (playerSession.IsSessionEstablished){
        StartCoroutine(RetrieveName());
      } else {
        // Both callbacks restore the start and redeem buttons. The outer one runs when the version
        // check stops early; the inner one runs after a session error message is closed.
        StartCoroutine(LoadVersion(EstablishSession(() => {
          panelLogin.StartButton.gameObject.SetActive(true);
          panelLogin.RedeemButton.gameObject.SetActive(true);
        }), () => {
          panelLogin.StartButton.gameObject.SetActive(true);
          panelLogin.RedeemButton.gameObject.SetActive(true);
        }));
      }
    }

    /// <summary>
    /// The login buttons stay hidden while redeeming. They come back only through redeem cancel or
    /// through Reset.
    /// </summary>
    private void OnClickLoginRedeemButtonEvent(PanelLoginEvent e) {
      var panelLogin = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
      panelLogin.StartButton.gameObject.SetActive(false);
      panelLogin.RedeemButton.gameObject.SetActive(false);
      StartCoroutine(LoadPanelRedeem(true));
    }

    /// <summary>
    /// The naming panel passes its own legality check as a boxed bool in e.Value. An illegal name
    /// shows a message whose callback clears the naming panel, so no request is sent.
    /// </summary>
    private void OnClickNamingConfirmButtonEvent(PanelNamingEvent e) {
      var legal = (bool)e.Value;
      if (legal) {
        StartCoroutine(SubmitName());
      } else {
        Action cb = delegate() {
          var panelNaming = PanelManager.Instance.GetPanel<PanelNaming>("panel_naming");
          panelNaming.Reset();
        };
        SceneGlobal.Instance.ShowInfoMsg(SysMsgID.NamingUnvalid, cb);
      }
    }

    /// <summary>
    /// Both inputs are checked locally first, so an empty or bad field never reaches the server. A
    /// valid submit still passes through the version and maintenance check before the code is sent.
    /// </summary>
    private void OnClickRedeemConfirmButtonEvent(PanelRedeemEvent e) {
      var panelRedeem = PanelManager.Instance.GetPanel<PanelRedeem>("panel_redeem");
      Action cb = delegate() { panelRedeem.Reset(); };
      if (!panelRedeem.CheckAccInput() || !panelRedeem.CheckCodeInput()) {
        SceneGlobal.Instance.ShowErrorMsg(SysMsgID.RedeemAccOrCodeNotFound, cb);
        return;
      }
      StartCoroutine(LoadVersion(SubmitRedeemCode(), null));
    }

    /// <summary>
    /// Undoes OnClickLoginRedeemButtonEvent: the login buttons come back and the redeem panel is
    /// hidden, not destroyed.
    /// </summary>
    private void OnClickRedeemCancelButtonEvent(PanelRedeemEvent e) {
      var panelLogin = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
      panelLogin.StartButton.gameObject.SetActive(true);
      panelLogin.RedeemButton.gameObject.SetActive(true);
      PanelManager.Instance.SetPanelActive("panel_redeem", false);
    }

    /// <summary>
    /// Listeners are removed first, so no further session events reach this scene. The message
    /// closes itself after 2f and then returns to "prelogin" without a recovery attempt.
    /// </summary>
    private void OnSessionDisconnectedEvent(SessionEvent e) {
      Log.Info("Game session disconnected");
      RemoveSessionEventListeners();

      Action fnOnHit = delegate() { SceneManager.Instance.SwitchScene("prelogin", false); };
      SceneGlobal.Instance.ShowInfoMsgWithoutBtn(SysMsgID.SessionDisconnected, 2f, fnOnHit);
    }

    /// <summary>
    /// A fresh login continues here: EstablishSession only starts the session, and this event moves
    /// the flow on to RetrieveName. After an automatic recovery, the buttonless recovering message
    /// is closed first.
    /// </summary>
    private void OnSessionLoggedInEvent(SessionEvent e) {
      var config = ConfigManager.Instance.GetConfig<ConfigSetup>();
      Log.Info("Game session logged in (servername: '{0}')", config.Runtime.ServerDefault);
      if (IsSessionRecovering) {
        SceneGlobal.Instance.CloseSysMsg();
      }
      IsSessionRecovering = false;
      StartCoroutine(RetrieveName());
    }

    private void OnSessionLoggedOutEvent(SessionEvent e) {
      // e.EventArgs is expected to be a SessionLoggedOutEventArgs; its Reason picks the message
      // shown below.
      var ea = e.EventArgs as SessionLoggedOutEventArgs;
      Log.Info("Game session logged out (reason: {0})", ea.Reason);
      RemoveSessionEventListeners();

      Action fnOnHit = delegate() { SceneManager.Instance.SwitchScene("prelogin", false); };
      // Only an idle timeout arms recovery. After the 5f message and the switch to "prelogin", the
      // next OnSceneSwitched logs in again automatically.
      if (ea.Reason == LogoutReason.SessionIdleTimeout) {
        IsSessionRecoveryRequired = true;
        SceneGlobal.Instance.ShowInfoMsgWithoutBtn(SysMsgID.LogoutSessionIdleTimeout, 5f, fnOnHit);
        return;
      }
      switch (ea.Reason) {
        // A normal logout shows nothing and does not switch scene; only the listeners have been
        // removed.
        case LogoutReason.NormalLogout:
          break;

        case LogoutReason.ServerNotBootedYet:
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.LogoutSinceServerNotBootedYet, fnOnHit);
          break;

        case LogoutReason.ServerInShutdown:
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.LogoutSinceServerInShutdown, fnOnHit);
          break;

        case LogoutReason.AccNotYetEnabled:
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.LogoutSinceAccNotYetEnabled, fnOnHit);
          break;

        case LogoutReason.EntityKicked:
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.LogoutSinceGmKicked, fnOnHit);
          break;

        case LogoutReason.EntityBanned:
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.LogoutSinceGmBanned, fnOnHit);
          break;

        default:
          // Any unlisted reason shows a generic error with the numeric reason value, then returns
          // to "prelogin".
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.LoginUnknownError, fnOnHit, (int)ea.Reason);
          break;
      }
    }

    /// <summary>
    /// A concurrent session does not arm recovery. The user must confirm the error before returning
    /// to "prelogin".
    /// </summary>
    private void OnSessionConcurrentEvent(SessionEvent e) {
      Log.Info("Concurrent game session detected");
      RemoveSessionEventListeners();
      Action fnOnHit = delegate() { SceneManager.Instance.SwitchScene("prelogin", false); };
      SceneGlobal.Instance.ShowErrorMsg(SysMsgID.SessionConcurrent, fnOnHit);
    }

    /// <summary>
    /// Like an idle timeout, this arms recovery and returns to "prelogin" after a 5f buttonless
    /// message, so the scene logs in again on its own when it comes back.
    /// </summary>
    private void OnSessionTooManyHeartbeatsLostEvent(SessionEvent e) {
      Log.Info("Too many game session heartbeats lost");
      Action fnOnHit = delegate() {
        SceneManager.Instance.SwitchScene("prelogin", false);
      };
      IsSessionRecoveryRequired = true;
      SceneGlobal.Instance.ShowInfoMsgWithoutBtn(SysMsgID.SessionTooManyHeartbeatsLost, 
        5f, fnOnHit);
    }
    #endregion

    #region Private
    /// <summary>
    /// Runs only when the config agent uses default settings and provides a server list. The popup
    /// is filled with server names, in list order. A saved default name is kept only if it still
    /// appears in that list. The chooser opens if the agent always asks or no valid default
    /// remains, preselecting the default or else the first entry.
    /// </summary>
    private IEnumerator SelectGameServer() {
      var agent = ConfigSetupAgent.Instance;
      if (!agent.IsUseDefaultSetting()) {
        yield break;
      }
      var servers = agent.GetRuntimeServers();
      if (servers == null) {
        yield break;
      }
      var panelLogin = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
      // Start and redeem stay hidden until a server name is settled, so a session cannot be
      // attempted against an unchosen server.
      panelLogin.StartButton.gameObject.SetActive(false);
      panelLogin.RedeemButton.gameObject.SetActive(false);
      string serverName = null;
      var block = _serverPopup.transform.parent.gameObject;
      // The handler hides the block only when the popup has a non-empty value. It then clears
      // itself, so the wait loop below ends on the click that hides the block.
      _serverSelected.gameObject.GetAddComponent<UIEventListener>().onClick = delegate(GameObject go) {
        if (!string.IsNullOrEmpty(_serverPopup.value)) {
          block.SetActive(false);
        }
        go.GetComponent<UIEventListener>().onClick = null;
      };
      // Refresh pupup list
      _serverPopup.items.Clear();
      for (int i = 0; i < servers.Length; ++i) {
        _serverPopup.items.Add(servers[i].Name);
      }
      // Always select server?
      serverName = agent.GetDefaultServerName();
      // IndexOf returns -1 for a name missing from the list. That name becomes null and forces the
      // chooser to open.
      serverName = _serverPopup.items.IndexOf(serverName) < 0 ? null : serverName;
      if (agent.IsAlwaysSelectServer() || string.IsNullOrEmpty(serverName)) {
        _serverPopup.value = serverName == null ? _serverPopup.items[0] : serverName;
        block.SetActive(true);
        while (block.activeInHierarchy) {
          yield return null;
        }
        serverName = _serverPopup.value;
      }
      // The chosen or kept name is stored as the new default, then the buttons are shown again.
      agent.SetDefaultServerName(serverName);
      panelLogin.StartButton.gameObject.SetActive(true);
      panelLogin.RedeemButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Requests setup info from the config agent and stops at the first blocking condition:
    /// timeout, error, maintenance or required update. Each stopping case except timeout shows a
    /// message whose close callback runs fnOnCoBreak. On success it hides the connecting text,
    /// starts nextCo as an independent coroutine, and yields true as its final value for
    /// LoadNecessaryInfo to read.
    /// </summary>
    private IEnumerator LoadVersion(IEnumerator nextCo, Action cbBreak) {
      SceneGlobal.Instance.ConnectingWordActive(true);
      // Check network
      if (!AndroidBinding.IsNetworkAvailable()) {
        SceneGlobal.Instance.ShowErrorMsg(SysMsgID.MobileNetworkUnavailable, () => SceneManager.Instance.SwitchScene("prelogin"));
        SceneGlobal.Instance.ConnectingWordActive(false);
        yield return null;
      }
      // Runs only after the user closes a blocking message. It lets the caller restore its UI,
      // then hides the connecting text.
      Action fnOnCoBreak = delegate {
        if (cbBreak != null) {
          cbBreak();
        }
        SceneGlobal.Instance.ConnectingWordActive(false);
      };
      var req = ConfigSetupAgent.Instance.RequestInfo();
      while (!req.IsDone) {
        yield return null;
      }
      // Time out
      if (req.TimeOut) {
        // A timeout does not run fnOnCoBreak, so cbBreak is skipped. The shared timeout message
        // handles the return.
        SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
        yield break;
      }
      // Unexpected
      if (req.Error != null) {
        // Version invalid
        if (req.Error.No == 33) {
          SceneGlobal.Instance.ShowInfoMsg(SysMsgID.VersionNotFound, () => fnOnCoBreak());
        } else {
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.ConnectingError, () => fnOnCoBreak());
        }
        yield break;
      }
      // Maintenance mode
      var config = ConfigManager.Instance.GetConfig<ConfigSetup>();
      if (config.Runtime.InMaintenanceMode) {
        SceneGlobal.Instance.ShowInfoMsg(SysMsgID.InMaintenanceMode, () => fnOnCoBreak());
        yield break;
      }
      // Update app?
      if (config.Runtime.NeedUpdateApp) {
        string updateUri = config.Runtime.AppDownloadUrl;
        // Closing the update message opens the download URL when one is configured, then runs
        // fnOnCoBreak, so the chain stops as it does for any other blocking message.
        SceneGlobal.Instance.ShowInfoMsg(SysMsgID.VersionUpdate, delegate {
          if (!string.IsNullOrEmpty(updateUri)) {
            Application.OpenURL(updateUri);
          }
          // no break on update
          fnOnCoBreak();
        });
        yield break;
      }
      SceneGlobal.Instance.ConnectingWordActive(false);
      // Execute next coroutine
      if (nextCo != null) {
        StartCoroutine(nextCo);
      }
      yield return true;
    }

    /// <summary>
    /// With asset bundles, this drives the transition panel through fly-in, bundle download (from
    /// the patch server or locally), and asset preload. It then waits for the panel animation and
    /// for Progress to reach 1, flies out, shows the login panel and starts the music. Without
    /// bundles it only runs PreloadAssets.
    /// </summary>
    private IEnumerator DownLoadAssetBundle() {
      // Load assetbundle
      if (GameRuntime.LoadFromAbd) {
        var panelTransitions = SceneGlobal.Instance.ShowTransitionsPanel() as PanelTransitions;
        // Preload sys msg design table
        DesignTableManager.Instance.AddPreloadDesignTable("sysmsg");
        // The system-message table is needed before the hint text can be read from it. The hint is
        // set only if row 40 exists.
        while (!DesignTableManager.Instance.Ready) {
          yield return null;
        }
        var sysMsgTable = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();
        var sysMsgData = sysMsgTable.GetDesignData(40);
        if (sysMsgData != null) {
          panelTransitions.SetDownloadHintText(sysMsgData.text);
        }
        // Wait for transitions panel fly-in
        while (panelTransitions.WaitFlyedIn()) {
          yield return null;
        }
        // Load assetbundle holder
        bool loadSuccess = false;
        bool waitingHolder = true;
        // The holder download reports through a callback. The flag pair carries its result back
        // into this coroutine, which polls once per frame until the callback clears waitingHolder.
        AssetsAgent.Instance.DownLoadAssetBundleHolder(delegate(bool success, AssetException assetException) {
          waitingHolder = false;
          loadSuccess = success;
          if (!success) {
            Log.Error(assetException.Message);
          }
        });
        while (waitingHolder) {
          yield return null;
        }
        if (!loadSuccess) {
          SceneGlobal.Instance.ShowErrorMsgAndReturnInit();
          yield break;
        }
        // Download all asssetbundles from patch server
        if (GameRuntime.LoadAssetBundleFromPatchServer) {
          // Switch subscene
          var subsceneDownload = GetSubScene("download") as SubSceneDownload;
          subsceneDownload.DownLoadAllAssetBundle();
          SwitchSubScene("download", false);
          // Wait for subscene ready
          while (!subsceneDownload.IsDone) {
            yield return null;
          }
        }
        // Download all asssetbundles from local assets
        else {
          #region Fake
          // Without a patch server there is nothing to download, so the bar is set straight to
          // full.
          panelTransitions.UpdateProgressBar(1f);
          #endregion
        }
        var aggregator = new CoroutineAggregator();
        aggregator.AddCoroutine(PreloadAssets());
        var co = aggregator.ExecuteAll();
        while (co.MoveNext()) {
          yield return null;
        }
        // Wait for transitions panel anim done.
        while (!panelTransitions.RunDone()) {
          yield return null;
        }
        // Waiting for preloading last picture
        while (Progress < 1f) {
          yield return null;
        }
        panelTransitions.DoFlyOut();
        // Active panel
        var panel = PanelManager.Instance.GetPanel("panel_login");
        panel.SetActive(true);
        // Unlike WaitFlyedIn, this loop runs while WaitFlyedOut is false.
        while (!panelTransitions.WaitFlyedOut()) {
          yield return null;
        }
        // PreloadAssets skips playback on the bundle path, so the music starts here, after
        // fly-out.
        if (_bgBgm != null) {
          _bgBgm.Loop = true;
          _bgBgm.Play();
        }
        SceneGlobal.Instance.SetColliderEnable(false);
      }
      // Direct preload all assets
      else {
        var co = PreloadAssets();
        while (co.MoveNext()) {
          yield return null;
        }
      }
    }

    /// <summary>
    /// Chooses a server address, gets credentials, starts the session and registers the five
    /// session listeners. A successful login continues in OnSessionLoggedInEvent, not here. Errors
    /// go through fnOnErrorBreak: it shows the message, and on close it resets the scene, returns
    /// to "prelogin" if this scene is no longer current, then runs cbBreak to restore the login
    /// buttons.
    /// </summary>
    private IEnumerator EstablishSession(Action cbBreak) {
      SceneGlobal.Instance.ConnectingWordActive(true);
      Action<SysMsgID, int?> fnOnErrorBreak = delegate(SysMsgID errMsgID, int? errNo) {
        Action cb = delegate {
          Reset();
          if (SceneManager.Instance.CurScene != this) {
            SceneManager.Instance.SwitchScene("prelogin");
          }
          if (cbBreak != null) {
            cbBreak();
          }
        };
        SceneGlobal.Instance.ShowErrorMsg(errMsgID, cb, errNo);
        SceneGlobal.Instance.ConnectingWordActive(false);
      };
      var config = ConfigManager.Instance.GetConfig<ConfigSetup>();
      string serverName = config.Runtime.ServerDefault;
      // The server name comes from the runtime default, which SelectGameServer may have just set.
      if (!config.Runtime.HasGameServer(serverName)) {
        Log.Error("Unknown server name '{0}'", serverName);
        fnOnErrorBreak(SysMsgID.LoginGameServerNotFound, null);
        yield break;
      }
      var server = config.Runtime.GetGameServer(serverName);
      if (server.Addresses.Length == 0) {
        Log.Error("Invalid server address '{0}'", serverName);
        fnOnErrorBreak(SysMsgID.LoginGameServerNotFound, null);
        yield break;
      }
      // Range with int bounds excludes the maximum, so three addresses give an index of 0, 1 or 2,
      // picked uniformly.
      int randomIndex = UnityEngine.Random.Range(0, server.Addresses.Length);
      var randomServerAddress = server.Addresses[randomIndex];
      // loginType is fixed here, so the switch below takes the frontend case.
      var loginType = LoginType.ThroughFrontend;
      var playerAcc = Player.Instance.PlayerAcc;
      string username = string.Empty;
      string password = string.Empty;
      switch (loginType) {
        // 使用預設Username/Password 
        case LoginType.ThroughEditorUsername:
          playerAcc.Acc = config.Default.EditorLoginUsername;
          username = config.Default.EditorLoginUsername;
          password = config.Default.EditorLoginPassword;
          break;
        // 通過登入前端取得Auid/Duid
        case LoginType.ThroughFrontend:
          // The loop runs at most twice. reaskCounter starts at 1: the first test (1 > 0) passes,
          // and the second (0 > 0) fails after decrementing.
          int reaskCounter = 1;
          do {
            int sid = server.Id;
            string auid = playerAcc.Auid;
            string duid = playerAcc.Duid;
            // Ask login account
            if (string.IsNullOrEmpty(auid)) {
              var accReq = playerAcc.AskLoginAcc(sid, duid);
              while (!accReq.IsDone) {
                yield return null;
              }
              // Time out
              if (accReq.TimeOut) {
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
              }
              // Unexpected error
              if (accReq.Error != null) {
                Log.Error("Failed to ask login account: {0}", accReq.Error);
                fnOnErrorBreak(SysMsgID.AskLoginAccError, accReq.Error.No);
                yield break;
              }
              playerAcc.Auid = accReq.Auid;
            }
            // Ask login token
            var tokenReq = playerAcc.AskLoginToken(sid, ClientPrefs.LoginAuid, duid);
            while (!tokenReq.IsDone) {
              yield return null;
            }
            // Time out
            if (tokenReq.TimeOut) {
              SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
              yield break;
            }
            // Unexpected error
            if (tokenReq.Error != null) {
              // An account-not-found reply clears Auid, so the second pass requests a fresh
              // account id. Any other error ends the attempt.
              if (tokenReq.Error.No != AccExceptionNo.WEB_API_ACC_NOT_FOUND) {
                Log.Error("Failed to ask login token: {0}", tokenReq.Error);
                fnOnErrorBreak(SysMsgID.AskLoginAccError, tokenReq.Error.No);
                yield break;
              }
              // Auid invalid, ask new one
              playerAcc.Auid = null;
            } else {
              // The token becomes the session username and the password stays empty. break leaves
              // the do-while, and the break after it leaves the switch.
              playerAcc.Acc = tokenReq.Acc;
              username = tokenReq.Token;
              break;
            }
          } while (reaskCounter-- > 0);
          break;

        // Unknown login type
        default:
          Log.Error("Unknown login type '{0}", loginType); 
          fnOnErrorBreak(SysMsgID.LoginUnknownType, null);
          yield break;
      }
      var playerSession = Player.Instance.PlayerSession;
      // 30f is passed to Establish as its timeout argument.
      var req = playerSession.Establish(randomServerAddress.Host, randomServerAddress.Port, username, password, 30f);
      // Listeners are attached right after Establish is called, before waiting, so a logged-in
      // event raised during this wait still reaches OnSessionLoggedInEvent.
      playerSession.Event.AddListener(SessionEventType.SESSION_DISCONNECTED, OnSessionDisconnectedEvent);
      playerSession.Event.AddListener(SessionEventType.SESSION_LOGGED_IN, OnSessionLoggedInEvent);
      playerSession.Event.AddListener(SessionEventType.SESSION_LOGGED_OUT, OnSessionLoggedOutEvent);
      playerSession.Event.AddListener(SessionEventType.SESSION_CONCURRENT, OnSessionConcurrentEvent);
      playerSession.Event.AddListener(SessionEventType.SESSION_TOO_MANY_HEARTBEATS_LOST, OnSessionTooManyHeartbeatsLostEvent);
      while (!req.IsDone) {
        yield return null;
      }
      if (req.SessionException != null) {
        Log.Error("{0}", req.SessionException.ToString());
        // Connect and login timeouts share one message. The unknown case shows the exception
        // number.
        switch(req.SessionException.No){
          case SessionExceptionNo.CONNECT_TIMEOUT:
          case SessionExceptionNo.LOGIN_TIMEOUT:
            fnOnErrorBreak(SysMsgID.LoginTimeout, null);
            break;
          case SessionExceptionNo.LOGIN_LIMIT_REACHED:
            fnOnErrorBreak(SysMsgID.LoginLimitReached, null);
            break;
          case SessionExceptionNo.LOGIN_AUTH_FAILED:
            fnOnErrorBreak(SysMsgID.LoginAuthError, null);
            break;
          default:
            fnOnErrorBreak(SysMsgID.LoginUnknownError, req.SessionException.No);
            break;
        }
        yield break;
      }
    }

    /// <summary>
    /// Fetches the player's naming state. An unnamed player gets the naming panel, and that path
    /// continues through OnClickNamingConfirmButtonEvent and SubmitName. A named player goes
    /// straight to FirstHandshake. On an error, closing the message runs Reset.
    /// </summary>
    private IEnumerator RetrieveName() {
      SceneGlobal.Instance.ConnectingWordActive(true);
      var req = Player.Instance.PlayerNaming.SendRetrieveRpcRequest();
      while (!req.IsDone) {
        yield return null;
      }
      // Time out
      if (req.TimeOut) {
        SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
        yield break;
      }
      // Cannot retrieve user name
      if (req.NamingException != null) {
        Log.Error("{0}", req.NamingException.ToString());
        SceneGlobal.Instance.ShowErrorMsg(SysMsgID.AskLoginAccError, Reset, req.NamingException.No);
        SceneGlobal.Instance.ConnectingWordActive(false);
        yield break;
      }
      // Not named, pop up naming panel
      if (!Player.Instance.PlayerNaming.IsNamed) {
        // The coroutine ends once the panel is shown; nothing here waits for the user's input.
        yield return StartCoroutine(LoadPanelNaming(true));
        SceneGlobal.Instance.ConnectingWordActive(false);
        yield break;
      }
      yield return StartCoroutine(FirstHandshake());
    }

    /// <summary>
    /// Disables confirm until the reply arrives so the name is not submitted twice. On failure the
    /// message callback re-enables it. Error 32 shows the cooldown message; other errors show their
    /// number. On success it hides the panel, sends a create-role tracking event and runs
    /// FirstHandshake.
    /// </summary>
    private IEnumerator SubmitName() {
      SceneGlobal.Instance.ConnectingWordActive(true);
      var panelNaming = PanelManager.Instance.GetPanel<PanelNaming>("panel_naming");
      panelNaming.ConfirmButton.isEnabled = false;
      string name = panelNaming.NameInput.value;
      var req = Player.Instance.PlayerNaming.SendSubmitRpcRequest(name);
      while (!req.IsDone) {
        yield return null;
      }
      // Time out
      if (req.TimeOut) {
        SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
        yield break;
      }
      // Submit failure
      if (req.NamingException != null) {
        Log.Error("{0}", req.NamingException.ToString());
        Action cb = delegate {
          panelNaming.ConfirmButton.isEnabled = true;
        };
        switch (req.NamingException.No) {
          case 32:// cool down
            SceneGlobal.Instance.ShowErrorMsg(SysMsgID.CooldownNotOver, cb);
            break;

          default:
            SceneGlobal.Instance.ShowErrorMsg(SysMsgID.NormalErrorDetail, cb, req.NamingException.No);
            break;
        }
        SceneGlobal.Instance.ConnectingWordActive(false);
        yield break;
      }
      panelNaming.ConfirmButton.isEnabled = true;
      panelNaming.SetActive(false);
      // cretae role
      PartytrackLaunch.SendEvent(PartyEventType.CreateRole);
      yield return StartCoroutine(FirstHandshake());
    }

    /// <summary>
    /// Sends the typed account and code with the device's Duid, with both panel buttons disabled
    /// during the request. Errors 34, 35 and 36 have their own messages, and any other shows its
    /// number; each message's callback resets the panel. On success the returned Auid is stored and
    /// the normal start flow runs.
    /// </summary>
    private IEnumerator SubmitRedeemCode() {
      SceneGlobal.Instance.ConnectingWordActive(true);
      var panelRedeem = PanelManager.Instance.GetPanel<PanelRedeem>("panel_redeem");
      panelRedeem.ConfirmButton.isEnabled = false;
      panelRedeem.CancelButton.isEnabled = false;
      var playerAcc = Player.Instance.PlayerAcc;
      string acc = panelRedeem.AccInput.value;
      string code = panelRedeem.CodeInput.value;
      string duid = Player.Instance.PlayerAcc.Duid;
      var req = playerAcc.SubmitRedeemCode(acc, code, duid);
      while (!req.IsDone) {
        yield return null;
      }
      // Time out
      if (req.TimeOut) {
        SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
        yield break;
      }
      // Submit failure
      if (req.Error != null) {
        Log.Error("{0}", req.Error.ToString());
        Action cb = delegate { panelRedeem.Reset(); };
        switch (req.Error.No) {
          case 34:// code not found
            SceneGlobal.Instance.ShowErrorMsg(SysMsgID.RedeemAccOrCodeNotFound, cb);
            break;

          case 35:// acc lock
            SceneGlobal.Instance.ShowErrorMsg(SysMsgID.RedeemAccBlocked, cb);
            break;

          case 36: // duid lock
            SceneGlobal.Instance.ShowErrorMsg(SysMsgID.RedeemDuidBlocked, cb);
            break;

          default:
            SceneGlobal.Instance.ShowErrorMsg(SysMsgID.RedeemSubmitError, cb, req.Error.No);
            break;
        }
        SceneGlobal.Instance.ConnectingWordActive(false);
        yield break;
      }
      panelRedeem.Reset();
      panelRedeem.SetActive(false);
      playerAcc.Auid = req.Auid;
      // Because Auid is now set, EstablishSession skips requesting an account and asks for a token
      // for the redeemed account directly.
      OnClickLoginStartButtonEvent(null);
    }

    /// <summary>
    /// Preloads all design tables while sending the base data requests. Then, depending on the
    /// player's state, it runs the first-time story, the prologue character selection, and the
    /// tutorial. Finally it sends the remaining data requests, prepares the loading model and
    /// switches to the player's scene. Any timeout returns to init through the shared message.
    /// </summary>
    private IEnumerator FirstHandshake() {
      var panelTransitions = SceneGlobal.Instance.ShowTransitionsPanel() as PanelTransitions;
      SceneGlobal.Instance.ConnectingWordActive(true);
      // Preload all design tables
      DesignTableManager.Instance.PreloadAllDesignTable();
      // Send base RPC requests
      var firstRpcReqs = new List<AsyncOpBase>();
      firstRpcReqs.Add(Player.Instance.PlayerCommonInfo.SendCommonInfoReq());
      firstRpcReqs.Add(Player.Instance.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gem, CurrencyType.Gold, CurrencyType.FPoint));
      firstRpcReqs.Add(Player.Instance.PlayerCurrency.SendPrepaidRpcRequest(CurrencyType.Gem, CurrencyType.Gold, CurrencyType.FPoint));
      // Wait for base RPC requests complete
      for (int i = 0; i < firstRpcReqs.Count; ++i) {
        while (!firstRpcReqs[i].IsDone) {
          yield return null;
        }
      }
      // Check error
      for (int i = 0; i < firstRpcReqs.Count; ++i) {
        if (firstRpcReqs[i].TimeOut) {
          SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }
        if (firstRpcReqs[i].Error != null) {
          Log.Error("Failed to send RPC request: {0}", firstRpcReqs[i].Error);
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.FatalError, Reset);
          SceneGlobal.Instance.ConnectingWordActive(false);
          yield break;
        }
      }
      // Waiting for design table manager ready
      while (!DesignTableManager.Instance.Ready) {
        yield return null;
      }
      #region Fake
      panelTransitions.UpdateProgressBar(0.1f);
      #endregion
      //
      // First time check
      //
      if (Player.Instance.PlayerCommonInfo.FirsTime) {
        ClientPrefs.TutorialStep = 1;
        SceneGlobal.Instance.ConnectingWordActive(false);
        var sceneAvg = GetSubScene("avg") as SubSceneAvg; 
        // AD log for story tracker, start story.
        if (Player.Instance.PlayerCommonInfo.FirsTime){
          var firstReq = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.StartStory);
          while (!firstReq.IsDone){
            yield return null;
          }
          // Time out
          if (firstReq.TimeOut) {
            SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
            yield break;
          }
          // Trigger avg
          sceneAvg.TriggerAvg(999);
          // The existing transition panel is reused as the loading screen while switching into the
          // avg subscene.
          SwitchSubSceneAndShowLoading("avg", panelTransitions, true);
          // Waitinf for avg done
          while (IsSubSwitching || !sceneAvg.IsDone) {
            yield return null;
          }
          // Unload avg subscene
          sceneAvg.Unload();
        }
        SceneGlobal.Instance.ShowTransitionsPanel();
        // AD log for story tracker, PV.
        var adLogReq = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.PV);
        while (!adLogReq.IsDone){
          yield return null;
        }
        // Time out
        if (adLogReq.TimeOut) {
          SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }
        // Do avg tutorial
        SceneGlobal.Instance.ConnectingWordActive(true);
        var req = Player.Instance.PlayerCommonInfo.SendSetNewCharacterReq(2);
        while (!req.IsDone) {
          yield return null;
        }
        // Time out
        if (req.TimeOut) {
          SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }
        if (req.Error != null) {
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.FatalError, Reset);
          SceneGlobal.Instance.ConnectingWordActive(false);
        }
      }
      //
      // Character check
      //
      else if (!Player.Instance.PlayerCommonInfo.HasCharacter()) {
        SceneGlobal.Instance.ConnectingWordActive(false);

        // AD log for story tracker, character select.
        var req = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.SelectChar);
        while (!req.IsDone){
          yield return null;
        }
        // Time out
        if (req.TimeOut) {
          SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }

        // Switch prologue subscene
        SwitchSubScene("prologue", true);
        var subScene = GetSubScene("prologue") as SubScenePrologue;
        // Waiting for sub scene ready
        while (IsSubSwitching || !subScene.IsDone) {
          yield return null;
        }
        subScene.Unload();
        var sceneAvg = GetSubScene("avg") as SubSceneAvg;
        // SelectedCharID is read after Unload, so the subscene keeps its result after unloading.
        int selectCharID = subScene.SelectedCharID;
        CharSelectDesignTable table = DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
        CharSelectDesignData data = table.GetDesignData(selectCharID);

        // AD log for story tracker, selection leads to CharStory.
        req = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.CharStory);
        while (!req.IsDone){
          yield return null;
        }
        // Time out
        if (req.TimeOut) {
          SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }

        // Trigger avg
        sceneAvg.TriggerAvg(data.avg);
        SwitchSubSceneAndShowLoading("avg", SceneGlobal.Instance.ShowTransitionsPanel2(), true);
        // Waitinf for avg done
        while (IsSubSwitching || !sceneAvg.IsDone) {
          yield return null;
        }
        // Unload avg subscene!!
        sceneAvg.Unload();
      }
      //
      // Tutorial check
      //
      if (!Player.Instance.PlayerCommonInfo.TutorialFinish) {
        SceneGlobal.Instance.ShowTransitionsPanel();
        SceneGlobal.Instance.ConnectingWordActive(true);
        // Wait for transitions panel fly-in
        while (panelTransitions.WaitFlyedIn()) {
          yield return null;
        }
        // Do tutorial action
        SceneGlobal.Instance.TutorialTouch();
        // Waiting for sub scene ready
        while (!SceneGlobal.Instance.Tutorial.IsTutorialReady) {
          yield return null;
        }
        SceneGlobal.Instance.CloseTutorial();
        #region Fake
        panelTransitions.UpdateProgressBar(0.1f);
        #endregion
      }
      
      //play PV
      if (Player.Instance.PlayerCommonInfo.FirsTime){
        Handheld.PlayFullScreenMovie("vr_pv.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
      }

      //
      // Send remaining requests
      // Needs to in the end
      var rpcReqs = new List<AsyncOpBase>();
      rpcReqs.Add(Player.Instance.PlayerAttrs.SendAttrsReq());
      rpcReqs.Add(Player.Instance.PlayerBackpack.SendBackpackReq());
      rpcReqs.Add(Player.Instance.PlayerProgress.SendProgressReq());
      rpcReqs.Add(Player.Instance.PlayerSchedule.SendDayReq());
      rpcReqs.Add(Player.Instance.PlayerSchedule.SendScheduleReq());
      rpcReqs.Add(Player.Instance.PlayerFriend.SendLoginGetAssistReq());
      // Wait for all RPC requests complete
      for (int i = 0; i < rpcReqs.Count; ++i) {
        while (!rpcReqs[i].IsDone) {
          yield return null;
        }
      }
      // Check error
      for (int i = 0; i < rpcReqs.Count; ++i) {
        if (rpcReqs[i].TimeOut) {
          Log.Error("Connecting time out: {0}", rpcReqs[i].Error);
          SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
          yield break;
        }
        if (rpcReqs[i].Error != null) {
          Log.Error("Failed to send RPC request: {0}", rpcReqs[i].Error);
          SceneGlobal.Instance.ShowErrorMsg(SysMsgID.FatalError, Reset);
          SceneGlobal.Instance.ConnectingWordActive(false);
          yield break;
        }
      }
      // Display sd model
      Player.Instance.PlayerAttrs.UpdateAdditionalAttr();
      // Need to get SD model infos from player
      string sceneName = Player.Instance.PlayerProgress.GetPhaseSceneName();
      // A player without a phase scene goes to "home".
      if (string.IsNullOrEmpty(sceneName)) {
        sceneName = "home";
      }
      // The small model is built only for a player with a character and only if the transition
      // panel lacks one. Its hair, face and body come from the player's clothes row over a fixed
      // base body.
      if (Player.Instance.PlayerCommonInfo.CharId != 0 && !panelTransitions.HasModel) {
        int clothesID = Player.Instance.PlayerCommonInfo.ClothesId;
        ClothDesignTable clothesTable = DesignTableManager.Instance.GetDesignTable<ClothDesignTable>();
        ClothDesignData clothesData = clothesTable.GetDesignData(clothesID);
        string bodyName = clothesData.sdModel;
        string faceName = clothesData.sdFace;
        string hairName = clothesData.sdHair;

        CharBuilder builder = new CharBuilder(CharType.Sdx, "sdx");
        builder.AddPartToBuild(CharPartType.Base, "sdx_00000_body");

        builder.AddPartToBuild(CharPartType.Hair, hairName);
        builder.AddPartToBuild(CharPartType.Face, faceName);
        builder.AddPartToBuild(CharPartType.Body, bodyName);
        builder.SetAnimCtrller("sdx_controller_loading");
        builder.SetBuilderOption(CharBuilderOption.NoShadow);
        BuildCharRequest request = builder.Build();
        while (!request.IsDone) {
          yield return null;
        }
        if (request.CharCtrl != null) {
          Renderer ren = request.CharCtrl.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
          if (ren != null) {
            var matLen = ren.materials.Length;
            // Each material on the first skinned renderer gets its _Power vector set, and the
            // model is kept inactive until the transition panel shows it.
            for (int i = 0; i < matLen; i++) {
              ren.materials[i].SetVector("_Power", new Vector4(0.1f, 0.0f, 0.0f, 0.0f));
            }
          }
          request.CharCtrl.gameObject.SetActive(false);
          panelTransitions.SetSdModel(request.CharCtrl);
        }
      }
      #region Fake
      panelTransitions.UpdateProgressBar(0.2f);
      #endregion
      // Register event hook
      SceneGlobal.Instance.RegisterPlayerEvent();
      SceneGlobal.Instance.ConnectingWordActive(false);
      SceneManager.Instance.SwitchScene(sceneName, true, SceneName);
    }

    /// <summary>
    /// Must mirror the five AddListener calls in EstablishSession, so handlers from a dropped
    /// session never fire on a later one.
    /// </summary>
    private void RemoveSessionEventListeners() {
      var playeSession = Player.Instance.PlayerSession;
      playeSession.Event.RemoveListener(SessionEventType.SESSION_DISCONNECTED, OnSessionDisconnectedEvent);
      playeSession.Event.RemoveListener(SessionEventType.SESSION_LOGGED_IN, OnSessionLoggedInEvent);
      playeSession.Event.RemoveListener(SessionEventType.SESSION_LOGGED_OUT, OnSessionLoggedOutEvent);
      playeSession.Event.RemoveListener(SessionEventType.SESSION_CONCURRENT, OnSessionConcurrentEvent);
      playeSession.Event.RemoveListener(SessionEventType.SESSION_TOO_MANY_HEARTBEATS_LOST, OnSessionTooManyHeartbeatsLostEvent);
    }

    /// <summary>
    /// Returns the scene to its idle login state. It closes any message, clears both recovery
    /// flags, stops every coroutine on this object (including a running login chain), and removes
    /// session listeners. It then shows a reset login panel, hides naming and redeem if they are
    /// loaded, and closes an active prologue. "panel_login" must already be loaded because it is
    /// used without a null check.
    /// </summary>
    private void Reset() {
      SceneGlobal.Instance.CloseSysMsg();
      SceneGlobal.Instance.ConnectingWordActive(false);
      IsSessionRecoveryRequired = false;
      IsSessionRecovering = false;
      StopAllCoroutines();
      RemoveSessionEventListeners();
      //reset variables
      var panelLogin = PanelManager.Instance.GetPanel<PanelLogin>("panel_login");
      panelLogin.Reset();
      panelLogin.SetActive(true);
      var panelNaming = PanelManager.Instance.GetPanel<PanelNaming>("panel_naming");
      if (panelNaming != null) {
        panelNaming.Reset();
        panelNaming.SetActive(false);
      }
      var panelRedeem = PanelManager.Instance.GetPanel<PanelRedeem>("panel_redeem");
      if (panelRedeem != null) {
        panelRedeem.Reset();
        panelRedeem.SetActive(false);
      }
      var subScene = GetSubScene<SubScenePrologue>();
      if (subScene != null && subScene.IsActive) {
        CloseSubScene("prologue");
      }
    }
    #endregion
    #region Statistic
    /// <summary>
    /// A null request is treated as nothing to wait for. Otherwise it polls until done, and on
    /// timeout shows the shared message that returns to init.
    /// </summary>
    private IEnumerator WaitStatisticRpcReq(StatisticRpcReq req){
      if (req == null){
        yield break;
      }
      while (!req.IsDone) {
        yield return null;
      }
      // Time out
      if (req.TimeOut) {
        SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
        yield break;
      }
    }
    #endregion
  }
}
