/*
 * Runs the assist (help) sub-scene, showing "panel_help" under topAnchor while the scene is
 * enabled and sending the panel's buttons, the Esc key and the player's friend events to this
 * class. OnSceneAwake caches the player. OnSceneEnabled loads the panel, and OnPanelLoaded then
 * caches the panel and attaches the listeners. OnSceneDisabled detaches them. Choosing an assist
 * rewrites the stored schedule and sends it to the server, and the info button hands control to
 * SceneHome's share-info controller, whose done callback reloads the help panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core.Gui.Panel;
using Game.Core.Event;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Audio;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Friend;
using Game.Play.Schedule;
using Game.Avg;
using Game.Schedule;
using Game.Shop;
using Game.Battle;
using Game.Friend;


namespace Game.Scene.SubScene {
public class SubSceneAssist : SceneBase {

#region constant defines

#endregion

#region serialize fields
	[SerializeField]
	Transform topAnchor;
#endregion
#region private fields

	/// <summary>
	/// While true, OnSceneUpdate polls Progress and enables the scene once it reaches 1.0;
	/// OnPanelLoaded sets Progress to 1.0 in that state.
	/// </summary>
	bool _loading = false;
	PanelHelp _panelHelp;
	Player _player;
	/// <summary>
	/// Set after the first "panel_help" load, so later loads (for example through BackToHelp) keep
	/// the cached _panelHelp instead of fetching it again.
	/// </summary>
	bool _initDone = false;

	FriendInfoData _friendInfoData;

	#endregion
#region public properties

	#endregion
#region private properties

	#endregion
#region methods

/// <summary>
/// The player is cached here because OnSceneEnabled dereferences _player without a null check.
/// </summary>
protected override void OnSceneAwake() {
	SceneName = "assist";
	InitSingleton();
}


protected override void OnSceneStart() {

}
protected override void OnSceneUpdate() {
	if (_loading) {
		if (Progress >= 1.0f) {
			_loading = false;
			SceneManager.Instance.EnableScene();
		}
	}
}


protected override void OnSceneEnabled() {
	_player.PlayerFriend.EnablePanelHelp = true;
	// Listeners for the panel are attached in OnPanelLoaded, because the panel instance exists
	// only after this asynchronous load finishes.
	PanelManager.Instance.LoadPanelAndSwitch(
		"panel_help", topAnchor,
		OnPanelLoaded
	);

	SceneGlobal.Instance.Event.AddListener(
		SceneGlobalEventType.ON_KEY_ESC_DOWN,
		OnSceneGlobalKeyEscDown
	);
}


/// <summary>
/// Detaching on disable stops a hidden assist scene from reacting to friend events or the Esc key.
/// </summary>
protected override void OnSceneDisabled() {
	RemoveEvent();
	SceneGlobal.Instance.Event.RemoveListener(
		SceneGlobalEventType.ON_KEY_ESC_DOWN,
		OnSceneGlobalKeyEscDown
	);
}


/// <summary>
/// References are left alone during shutdown; otherwise both cached objects are released.
/// </summary>
protected override void OnSceneDestroy() {
	if (GameRuntime.IsShuttingDown) {
		return;
	}
	_player = null;
	_panelHelp = null;
}


protected override void OnSceneSwitched() {

}

#endregion
#region private methods
private void InitSingleton() {
	if (GameRuntime.IsShuttingDown) {
		return;
	}
	_player = Player.Instance;
}

#region panel callbacks
	/// <summary>
	/// Loads of any other panel name are ignored. AddEvent runs on every load and relies on its
	/// HasListener guards to avoid duplicate handlers.
	/// </summary>
	private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args) {
		if (panelName == "panel_help") {
			if (!_initDone) {
				_panelHelp = PanelManager.Instance.GetPanel<PanelHelp>("panel_help");
			}
			AddEvent();
			if (_loading) {
				Progress = 1.0f;
			}
			_initDone = true;
		}
	}

	//Panel_Help
	private void BackOnClick(PanelHelpEvent e) {
		// Closing the help panel ends the sub-scene and releases the input key lock if it is held.
		IsDone = true;

		if(SceneGlobal.Instance.InputKey.Lock) {
			SceneGlobal.Instance.InputKey.Lock = false;
		}
	}
#endregion


/// <summary>
/// Each registration is guarded by HasListener, so repeated panel loads register each handler at
/// most once; objects that are missing are skipped.
/// </summary>
private void AddEvent() {
	if (_player) {
		if (!_player.PlayerFriend.Event.HasListener(FriendEventType.GET_ASSIST_LIST, GetAssistList)) {
			_player.PlayerFriend.Event.AddListener(FriendEventType.GET_ASSIST_LIST, GetAssistList);
		}

		if (!_player.PlayerFriend.Event.HasListener(FriendEventType.SET_ASSIST, SetAssist)) {
			_player.PlayerFriend.Event.AddListener(FriendEventType.SET_ASSIST, SetAssist);
		}

	}
	if (_panelHelp) {
		if (!_panelHelp.Event.HasListener(PanelHelpEventType.BACK_ON_CLICK, BackOnClick)) {
			_panelHelp.Event.AddListener(PanelHelpEventType.BACK_ON_CLICK, BackOnClick);//back
		}
		if (!_panelHelp.Event.HasListener(PanelHelpEventType.INFO_ON_CLICK, OpenFriendInfo)) {
			_panelHelp.Event.AddListener(PanelHelpEventType.INFO_ON_CLICK, OpenFriendInfo);//開啟備案人物介面
		}
	}
}
private void RemoveEvent() {
	if (_player) {
		_player.PlayerFriend.Event.RemoveListener(FriendEventType.GET_ASSIST_LIST, GetAssistList);
		_player.PlayerFriend.Event.RemoveListener(FriendEventType.SET_ASSIST, SetAssist);
	}
	if (_panelHelp) {
		_panelHelp.Event.RemoveListener(PanelHelpEventType.BACK_ON_CLICK, BackOnClick);//back
		_panelHelp.Event.RemoveListener(PanelHelpEventType.INFO_ON_CLICK, OpenFriendInfo);//開啟備案人物介面
	}
}

private void GetAssistList(FriendEvent e) {
	if (_panelHelp) {
		_panelHelp.SetAssistList();
	}
}

/// <summary>
/// For each remaining day, the stored schedule item is copied to the day after the current one, and
/// the matching earlier day is removed. With currentDay 3 and portion 2, days 4 and 5 get items 0
/// and 1, and days 2 and 1 are removed. An AddFriendshipPointError only shows the message.
/// </summary>
private void SetAssist(FriendEvent e) {
	FriendErrno errno = e._errno;
	if (errno == FriendErrno.AddFriendshipPointError) {
		_panelHelp.ShowErrorMsg((FriendErrno)errno);
		return;
	}
	
	int currentDay = _player.PlayerSchedule.Day; //取得現在天數
	//重新抓出設定的行動表
	bool useGem = Player.Instance.PlayerSchedule.UseGem; //是否使用胡桃
	int useItemId = Player.Instance.PlayerSchedule.UseItemId; //使用幾號道具
	int portion = _player.PlayerSchedule.SchedualLen;  //剩餘可設定天數
	ScheduleItem[] scheduleItem = _player.PlayerSchedule.ScheduleItem; //儲存行動表單

	for (int i = 0; i < portion; ++i) {
		Player.Instance.PlayerSchedule[currentDay + i + 1] = scheduleItem[i].scheduleId;
		if(currentDay - i - 1 > 0)
			Player.Instance.PlayerSchedule.RemoveSchedule(currentDay - i - 1);
	}
	ScheduleRpcReq req = _player.PlayerSchedule.SendSetScheduleReq(useGem, useItemId);
	// The coroutine only watches for a timeout; no other result of the request is handled here.
	StartCoroutine(WaitScheduleRpcReq(req));
}

/// <summary>
/// Esc is ignored when the scene object is inactive, during the tutorial, or while the panel shows
/// a message; otherwise it acts like the panel's back action.
/// </summary>
private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt) {
	if (!gameObject.activeInHierarchy) {
		return;
	}
	if (SceneGlobal.Instance.IsInTutorial()) {
		return;
	}

	if (_panelHelp && _panelHelp.IsShowMsg()) {
		return;
	}

	if (_panelHelp) {
		_panelHelp.Back();
	}
}

private void OpenFriendInfo(PanelHelpEvent e) {
	_friendInfoData = e.Value as FriendInfoData; //儲存當前選擇要開啟朋友資訊的人
	// Parent is assumed to be a SceneHome. Setting doneCb to BackToHelp makes closing the friend
	// info reload the help panel.
	SceneHome sceneHome = Parent as SceneHome;
	sceneHome.GetShareInfoCtrl().OpenShareInfoByAcc(_friendInfoData.acc);
	sceneHome.GetShareInfoCtrl().doneCb = BackToHelp;
}

private void BackToHelp() {
	PanelManager.Instance.LoadPanelAndSwitch(
		"panel_help", topAnchor,
		OnPanelLoaded
	);
}

/// <summary>
/// A null request ends at once; otherwise it waits frame by frame, and on timeout it shows the
/// connection message and returns to init.
/// </summary>
private IEnumerator WaitScheduleRpcReq(ScheduleRpcReq req) {
		if (req == null) {
			yield break;
		}
		while (!req.IsDone) {
			yield return null;
		}
		//timeout
		if (req.TimeOut) {
			//cs上沒有相關錯誤訊息，先離開此function
			SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
			yield break;
		}
	}

#endregion
#region public methods
#endregion
}

}
