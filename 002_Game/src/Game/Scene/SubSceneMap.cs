/*
 * Runs the map scene: on enable it verifies the player's map state with the server, then either
 * marks the scene done or loads the school map, city map and map UI panels plus looping music. The
 * first RPC chain decides the path. SendRpcRequest finishes with IsDone when the player has
 * already entered, or starts LoadMapData, which ends in OnMapDataLoaded enabling the scene. Map
 * item clicks pass through _mapItemClickable, which OnSceneSwitched opens and each selection
 * request closes. OnSceneDisabled undoes the listeners and hides the panels that the enable path
 * and the panel init methods set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Form.Table;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Chatroom;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Chat;
using Game.Play.Map;

namespace Game.Scene
{
	public class SubSceneMap : SceneBase
	{
		/// <summary>
		/// Also the switch key in PanelPreloaded and the panel shown first and on returning from
		/// the city map; being const lets it serve as a case label.
		/// </summary>
		private const string _DEFAULT_PANEL = "panel_schoolmap";

		[SerializeField]
		private GameObject _panelAnchorMap;

		[SerializeField]
		private GameObject _panelAnchorDate;

		[SerializeField]
		private UIDraggableCamera _viewCamera;
		/// <summary>
		/// Captured in OnSceneStart and restored on each load, so every visit starts from the same
		/// view; stays Vector3.zero if no camera is assigned.
		/// </summary>
		private Vector3 _defaultCameraPos = Vector3.zero;

		private PanelSchoolMap _panelSchoolMap;
		private PanelCityMap _panelCityMap;
		private PanelMapui _panelMapui;

		private AudioCtrl _bgm;

		/// <summary>
		/// Gate for map item selection: false from enable until OnSceneSwitched sets it, and set
		/// false again as each selection request starts, so only one request runs at a time.
		/// </summary>
		private bool _mapItemClickable;
		private ChatroomCtrl _chatroomCtrl;

		protected override void OnSceneAwake()
		{
			SceneName = "map";
		}

		protected override void OnSceneStart()
		{
			if (null != _viewCamera) {
				_defaultCameraPos = _viewCamera.transform.position;
			}
		}

		protected override void OnSceneUpdate()
		{
			return;
		}

		protected override void OnSceneEnabled()
		{
			// The HasListener checks matter because the chatroom done callback can also add
			// NewChatMessage; adding it twice would play each message twice.
			if (!SingletonBase<Player>.Instance.PlayerMap.Event.HasListener (MapEventType.LOCK_STATUS_CHANGED, OnLockStatusChanged)) {
				SingletonBase<Player>.Instance.PlayerMap.Event.AddListener (MapEventType.LOCK_STATUS_CHANGED, OnLockStatusChanged);
			}
			if (!SingletonBase<Player>.Instance.PlayerChat.Event.HasListener (ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage)) {
				SingletonBase<Player>.Instance.PlayerChat.Event.AddListener (ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);
			}

			// The RPC chain runs on its own; clicks stay blocked until the scene switch completes.
			StartCoroutine (SendRpcRequest ());
			_mapItemClickable = false;
		}

		protected override void OnSceneDisabled()
		{
			SingletonBase<Player>.Instance.PlayerMap.Event.RemoveListener (MapEventType.LOCK_STATUS_CHANGED, OnLockStatusChanged);
			SingletonBase<Player>.Instance.PlayerChat.Event.RemoveListener (ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);

			if (null != _panelSchoolMap) {
				_panelSchoolMap.Event.RemoveListener (PanelSchoolMapEventType.SWITCH_MAP_ON_CLICK, OnSwitchToCity);
				_panelSchoolMap.Event.RemoveListener (PanelSchoolMapEventType.MAP_ITEM_ON_CLICK, OnSchoolMapIdSelected);
				_panelSchoolMap.Event.RemoveListener (PanelSchoolMapEventType.MAP_ITEM_ON_TIP, OnSchoolMapIdShowTip);
				_panelSchoolMap.Event.RemoveListener (PanelSchoolMapEventType.CLOSE_ITEM_TIP, OnSchoolCloseTip);
				// Panels are only hidden here; their references survive until OnSceneDestroy.
				_panelSchoolMap.SetActive (false);
			}

			if (null != _panelCityMap) {
				_panelCityMap.Event.RemoveListener (PanelCityMapEventType.SWITCH_MAP_ON_CLICK, OnSwitchToSchool);
				_panelCityMap.Event.RemoveListener (PanelCityMapEventType.MAP_ITEM_ON_CLICK, OnCityMapIdSelected);
				_panelCityMap.Event.RemoveListener (PanelCityMapEventType.MAP_ITEM_ON_TIP, OnCityMapIdShowTip);
				_panelCityMap.Event.RemoveListener (PanelCityMapEventType.CLOSE_ITEM_TIP, OnCityCloseTip);
				_panelCityMap.SetActive (false);
			}

			if (null != _panelMapui) {
				_panelMapui.SetActive (false);
				_panelMapui.Event.RemoveListener (PanelMapEventType.CHATROOM_ON_CLICK,
					ChatroomOnClick);
			}

			// Destroyed and nulled so the next load builds a fresh controller and OnMapDataLoaded
			// never plays a destroyed one.
			if (null != _bgm) {
				_bgm.Destroy ();
				_bgm = null;
			}
		}

		protected override void OnSceneDestroy()
		{
			// During shutdown the panel references are left as they are.
			if (GameRuntime.IsShuttingDown) {
				return;
			}
			_panelSchoolMap = null;
			_panelCityMap = null;
			_panelMapui = null;

			return;
		}

		protected override void OnScenePreload()
		{
			return;
		}

		protected override void OnSceneSwitched()
		{
			_mapItemClickable = true;
		}

		/// <summary>
		/// Runs panel and music loading through one aggregator and copies its progress into
		/// Progress each frame; the assignment after the loop records the final value before the
		/// scene is finished off.
		/// </summary>
		private IEnumerator LoadMapData()
		{
			CoroutineAggregator aggregator = new CoroutineAggregator();

			aggregator.AddCoroutine (LoadPanelData ());
			aggregator.AddCoroutine (LoadBgm ());

			IEnumerator iter = aggregator.ExecuteAll ();
			while (iter.MoveNext()) {
				Progress = aggregator.Progress;
				yield return null;
			}

			Progress = aggregator.Progress;
			// Skips any of _panelMapui, _bgm, _panelSchoolMap and _panelCityMap that is null, so a
			// panel that failed to load, or music that was skipped, does not stop the scene.
			OnMapDataLoaded ();
		}

		private IEnumerator LoadPanelData()
		{
			// Only the school map is loaded and switched to; the city map and map UI are loaded
			// without switching. Both maps hang under the map anchor and the UI under the date
			// anchor.
			var panelSchoolReq = SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch(
				_DEFAULT_PANEL, _panelAnchorMap.transform);
			var panelCityReq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_citymap",
				_panelAnchorMap.transform);
			var panelMapuiReq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_mapui",
				_panelAnchorDate.transform);

			// Waits for all three requests, then hands each to PanelPreloaded, which fills the
			// matching field.
			while (!panelSchoolReq.IsDone || !panelCityReq.IsDone || !panelMapuiReq.IsDone) {
				yield return null;
			}

			PanelPreloaded (_DEFAULT_PANEL, panelSchoolReq);
			PanelPreloaded ("panel_citymap", panelCityReq);
			PanelPreloaded ("panel_mapui", panelMapuiReq);

		}

		private void OnMapDataLoaded()
		{
			// The school map is shown even if the city map was last open; the map UI is activated
			// separately because SwitchPanel only targets the map.
			SingletonBase<PanelManager>.Instance.SwitchPanel (_DEFAULT_PANEL);
			if (null != _panelMapui) {
				_panelMapui.SetActive (true);
			}

			if (null != _bgm) {
				_bgm.Play ();
			}

			_viewCamera.transform.position = _defaultCameraPos;

			// In a tutorial both maps lose camera dragging and the map icon step is triggered.
			var isTutorial = SingletonBase<SceneGlobal>.Instance.IsInTutorial ();
			if (null != _panelSchoolMap) {
				_panelSchoolMap.ActiveDraggableCamera ( !isTutorial);
			}
			if (null != _panelCityMap) {
				_panelCityMap.ActiveDraggableCamera ( !isTutorial);
			}
			
			if (isTutorial) {
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial (SubScene.TutorialStep.ClickMapIcon);
			}

			// Called last, after panels, music and camera are set up.
			SingletonBase<SceneManager>.Instance.EnableScene ();

		}

		/// <summary>
		/// Two chained requests: entry info first, then a verify request. A timeout or exception on
		/// either shows a message, returns to init and stops the chain.
		/// </summary>
		private IEnumerator SendRpcRequest()
		{
			MapRpcReq req = SingletonBase<Player>.Instance.PlayerMap.SendGetEntryInfoReq ();

			while (!req.IsDone) {
				yield return null;
			}

			if (req.TimeOut) {
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}

			if (null != req.MapException) {
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit ();
				yield break;
			}

			// IsLogin picks login verify or schedule verify; reusing req lets the same timeout and
			// exception checks serve both.
			if (SingletonBase<Player>.Instance.PlayerMap.IsLogin) {
				req = SingletonBase<Player>.Instance.PlayerMap.SendLoginVerifyReq ();
			} else {
				req = SingletonBase<Player>.Instance.PlayerMap.SendScheduleVerifyReq ();
			}

			while (!req.IsDone) {
				yield return null;
			}

			if (req.TimeOut) {
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}

			if (null != req.MapException) {
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit ();
				yield break;
			}

			// An entered player skips loading entirely and the scene is marked done.
			if (!SingletonBase<Player>.Instance.PlayerMap.IsEntered) {
				StartCoroutine (LoadMapData ());
			} else {
				OnSetIsDone ();
			}
		}

		private IEnumerator SendMapIdSelectedReq(int mapId)
		{
			if (!_mapItemClickable) {
				yield break;
			}

			_mapItemClickable = false;

			MapRpcReq req = SingletonBase<Player>.Instance.PlayerMap.SendMapIdSelectedReq (mapId);

			// The connecting text is hidden before any outcome is checked, so it never stays up
			// after the reply.
			SingletonBase<SceneGlobal>.Instance.ConnectingWordActive (true);
			while (!req.IsDone) {
				yield return null;
			}
			
			SingletonBase<SceneGlobal>.Instance.ConnectingWordActive (false);

			// The tutorial closes once the reply arrives, whatever the result.
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
			{
				SingletonBase<SceneGlobal>.Instance.CloseTutorial();
			}
			
			// After a timeout the gate stays closed and the scene returns to init.
			if (req.TimeOut) {
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}

			if (null != req.MapException) {
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit ();
			} else {
				OnSetIsDone ();
			}
		}

		private void OnSetIsDone()
		{
			IsDone = true;
		}

		/// <summary>
		/// Refreshes the entry buttons on whichever map panels loaded, from the player's current
		/// entry info.
		/// </summary>
		private void OnLockStatusChanged(MapEvent evt)
		{
			var mapInfo = SingletonBase<Player>.Instance.PlayerMap.EntryInfo;

			if (null != _panelSchoolMap) {
				_panelSchoolMap.SetEntryButton (mapInfo);
			}

			if (null != _panelCityMap) {
				_panelCityMap.SetEntryButton (mapInfo);
			}
		}

		/// <summary>
		/// The map UI is reactivated after each switch, matching OnMapDataLoaded.
		/// </summary>
		private void OnSwitchToCity(PanelSchoolMapEvent evt)
		{
			SingletonBase<PanelManager>.Instance.SwitchPanel ("panel_citymap");
			if (null != _panelMapui) {
				_panelMapui.SetActive (true);
			}
		}

		private void OnSwitchToSchool(PanelCityMapEvent evt)
		{
			SingletonBase<PanelManager>.Instance.SwitchPanel (_DEFAULT_PANEL);
			if (null != _panelMapui) {
				_panelMapui.SetActive (true);
			}
		}

		private void OnSchoolMapIdSelected(PanelSchoolMapEvent evt)
		{
			var mapId = (int)evt.Value;
			MapIdVerify (mapId);
		}

		private void OnSchoolMapIdShowTip(PanelSchoolMapEvent evt)
		{
			var mapId = (int)evt.Value;

			// With no map table an empty tooltip is shown instead of none.
			var mapDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<MapDesignTable> ();
			if (null == mapDesignTable) {
				SingletonBase<SceneGlobal>.Instance.ShowToolTip (string.Empty);
				return;
			}

			// The tip text depends on whether the entry for this map id is unlocked.
			string tips = mapDesignTable.GetTips (mapId,
				              SingletonBase<Player>.Instance.PlayerMap.IsMapEntryUnlock (mapId));

			SingletonBase<SceneGlobal>.Instance.ShowToolTip (tips);
		}

		private void OnSchoolCloseTip(PanelSchoolMapEvent evt)
		{
			SingletonBase<SceneGlobal>.Instance.CloseToolTip ();
		}

		private void OnCityMapIdSelected(PanelCityMapEvent evt)
		{
			var mapId = (int)evt.Value;
			MapIdVerify (mapId);
		}

		private void OnCityMapIdShowTip(PanelCityMapEvent evt)
		{
			var mapId = (int)evt.Value;
            
			var mapDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<MapDesignTable> ();
			if (null == mapDesignTable) {
				SingletonBase<SceneGlobal>.Instance.ShowToolTip (string.Empty);
				return;
			}

			string tips = mapDesignTable.GetTips (mapId,
				              SingletonBase<Player>.Instance.PlayerMap.IsMapEntryUnlock (mapId));

			SingletonBase<SceneGlobal>.Instance.ShowToolTip (tips);
		}

		private void OnCityCloseTip(PanelCityMapEvent evt)
		{
			SingletonBase<SceneGlobal>.Instance.CloseToolTip ();
		}

		/// <summary>
		/// The tooltip closes before the request starts, even if the gate then drops the click.
		/// </summary>
		private void MapIdVerify(int mapId)
		{
			SingletonBase<SceneGlobal>.Instance.CloseToolTip ();
			
			StartCoroutine (SendMapIdSelectedReq (mapId));
		}

		private IEnumerator LoadBgm()
		{
			// Looks up the bgm id by SceneName, then the clip name by that id; a missing row in
			// either table ends the load quietly, leaving _bgm null so OnMapDataLoaded skips
			// playback.
			var sceneBgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SceneBgmDesignTable> ();
			if (null == sceneBgmTbl[SceneName]) {
				yield break;
			}
			int bgmID = sceneBgmTbl [SceneName].bgmId;
			var bgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BgmDesignTable> ();
			if (bgmTbl.GetDesignData (bgmID) == null) {
				yield break;
			}
			var bgmName = bgmTbl.GetDesignData (bgmID).bgm;

			AudioBuilder builder = new AudioBuilder (Game.Core.Audio.AudioType.Bgm);
			builder.AddClipToBuild (bgmName);
			var req = builder.Build ();

			while (!req.IsDone) {
				yield return null;
			}

			// A build failure is logged and _bgm stays null.
			if (null != req.AudioException) {
				TitanUtil.Log.Error ("{0}", req.AudioException.ToString ());
				yield break;
			}

			_bgm = req.AudioCtrl;

			// Parented under the scene object so it moves with it; looping is set before
			// OnMapDataLoaded calls Play.
			_bgm.transform.parent = this.transform;
			_bgm.Loop = true;
		}

		private void PanelPreloaded(string panelName, LoadPanelRequest req)
		{
			// A failed load is logged and its field stays null; every later use of the panel
			// fields checks for null.
			if (null != req.PanelException) {
				TitanUtil.Log.Error ("{0}", req.PanelException.ToString ());
				return;
			}

			switch (panelName) {
			case _DEFAULT_PANEL:
				// The as cast yields null for an unexpected panel type, and the init method then
				// does nothing.
				_panelSchoolMap = req.Panel as PanelSchoolMap;
				InitPanelSchoolMap ();
				break;

			case "panel_citymap":
				_panelCityMap = req.Panel as PanelCityMap;	
				InitPanelCityMap ();
				break;

			case "panel_mapui":
				_panelMapui = req.Panel as PanelMapui;
				InitPanelMapUI ();
				break;

			default:
				TitanUtil.Log.Error("Unexpected panel name: {0}", panelName);
				break;
			}
		}

		private void InitPanelSchoolMap()
		{
			if (null != _panelSchoolMap) {
				// HasListener guards keep repeated enables, which reload the panels, from
				// subscribing handlers twice.
				if (!_panelSchoolMap.Event.HasListener (PanelSchoolMapEventType.SWITCH_MAP_ON_CLICK, OnSwitchToCity)) {
					_panelSchoolMap.Event.AddListener (PanelSchoolMapEventType.SWITCH_MAP_ON_CLICK, OnSwitchToCity);
				}

				if (!_panelSchoolMap.Event.HasListener (PanelSchoolMapEventType.MAP_ITEM_ON_CLICK, OnSchoolMapIdSelected)) {
					_panelSchoolMap.Event.AddListener (PanelSchoolMapEventType.MAP_ITEM_ON_CLICK, OnSchoolMapIdSelected);
				}

				if (!_panelSchoolMap.Event.HasListener (PanelSchoolMapEventType.MAP_ITEM_ON_TIP, OnSchoolMapIdShowTip)) {
					_panelSchoolMap.Event.AddListener (PanelSchoolMapEventType.MAP_ITEM_ON_TIP, OnSchoolMapIdShowTip);
				}

				if (!_panelSchoolMap.Event.HasListener (PanelSchoolMapEventType.CLOSE_ITEM_TIP, OnSchoolCloseTip)) {
					_panelSchoolMap.Event.AddListener (PanelSchoolMapEventType.CLOSE_ITEM_TIP, OnSchoolCloseTip);
				}

				// Both map panels share the scene's draggable camera and start from the same entry
				// info.
				var mapInfo = SingletonBase<Player>.Instance.PlayerMap.EntryInfo;
				_panelSchoolMap.SetDraggableCamera (_viewCamera);
				_panelSchoolMap.SetEntryButton (mapInfo);
			}
		}

		private void InitPanelCityMap()
		{
			if (null != _panelCityMap) {
				if (!_panelCityMap.Event.HasListener (PanelCityMapEventType.SWITCH_MAP_ON_CLICK, OnSwitchToSchool)) {
					_panelCityMap.Event.AddListener (PanelCityMapEventType.SWITCH_MAP_ON_CLICK, OnSwitchToSchool);
				}

				if (!_panelCityMap.Event.HasListener (PanelCityMapEventType.MAP_ITEM_ON_CLICK, OnCityMapIdSelected)) {
					_panelCityMap.Event.AddListener (PanelCityMapEventType.MAP_ITEM_ON_CLICK, OnCityMapIdSelected);
				}

				if (!_panelCityMap.Event.HasListener (PanelCityMapEventType.MAP_ITEM_ON_TIP, OnCityMapIdShowTip)) {
					_panelCityMap.Event.AddListener (PanelCityMapEventType.MAP_ITEM_ON_TIP, OnCityMapIdShowTip);
				}

				if (!_panelCityMap.Event.HasListener (PanelCityMapEventType.CLOSE_ITEM_TIP, OnCityCloseTip)) {
					_panelCityMap.Event.AddListener (PanelCityMapEventType.CLOSE_ITEM_TIP, OnCityCloseTip);
				}

				var mapInfo = SingletonBase<Player>.Instance.PlayerMap.EntryInfo;
				_panelCityMap.SetDraggableCamera (_viewCamera);
				_panelCityMap.SetEntryButton (mapInfo);
			}
		}

		private void InitPanelMapUI()
		{
			if (null != _panelMapui) {
				// The calendar draws on three design tables and the player's current schedule day.
				_panelMapui.SetCalendarInfo (
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<DateDesignTable> (),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable> (),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable> (),
					SingletonBase<Player>.Instance.PlayerSchedule.Day);

				if (!_panelMapui.Event.HasListener (PanelMapEventType.CHATROOM_ON_CLICK,
					    ChatroomOnClick)) {
					_panelMapui.Event.AddListener (PanelMapEventType.CHATROOM_ON_CLICK,
						ChatroomOnClick);
				}
			}
		}

		private void ChatroomOnClick(PanelMapEvent evt)
		{
			// The chatroom opens only when the current scene is a SceneRoutine; otherwise the
			// click does nothing.
			var curScene = SingletonBase<SceneManager>.Instance.CurScene;
			var routine = curScene as SceneRoutine;
			if (null != routine) {
				_chatroomCtrl = routine.GetChatroomCtrl ();
				_chatroomCtrl.OpenChatroom ();
				
				// While the chatroom is open the map UI is hidden and NewChatMessage unsubscribed,
				// so messages are not played on a hidden panel; closing reverses both.
				_chatroomCtrl.doneCb = delegate {
					_panelMapui.SetActive (true);
					if (!SingletonBase<Player>.Instance.PlayerChat.Event.HasListener (ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage)) {
						SingletonBase<Player>.Instance.PlayerChat.Event.AddListener (ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);
					}
				};
				
				_chatroomCtrl.openedCb = delegate {
					_panelMapui.SetActive (false);
					SingletonBase<Player>.Instance.PlayerChat.Event.RemoveListener (ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);
				};
			}
		}

		private void NewChatMessage(ChatEvent e)
		{
			// A value that is not a message list arrives here as null.
			var messageList = e.Value as List<ChatMessage> ;
			if (null != _panelMapui) {
				_panelMapui.PlayChatMessage (messageList);
			}
		}
	}
}
