/*
 * Plays AVG sequences in PanelAvg, either standalone AVG ids or AVGs attached to server event
 * results. On first enable it loads the panel and requests play info together, and only starts
 * playback once both give a panel and pending play info. The shared _playInfo decides the mode: a
 * null result means a client-triggered AVG, a non-null one a server event. As an
 * IEventResultHandler, it gets OnEventResult and OnEventEmpty from PlayerEvent, which complete the
 * pending SubSceneAvgRequest. When playback completes, it records flags from the result, may chain
 * a further event or AVG, and sets IsDone.
 */
using System;
using System.Collections;
using Game.Core.Event;
using Game.Core.Async;
using Game.Core.Audio;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Battle;
using Game.Play.Event;
using Game.Avg;
using Game.Schedule;
using Game.Play.Shop;
using Game.Battle;
using Game.Shop;
using TitanUtil;



using UnityEngine;

namespace Game.Scene.SubScene {
public sealed class SubSceneAvg : SceneBase, IEventResultHandler {
	#region Nested class/struct/enum
	/// <summary>
	/// id is the AVG to play; result is non-null only when the AVG comes from a server event;
	/// isDone is set by TriggerDone.
	/// </summary>
	private sealed class PlayInfo {
		public int		id;
		public EventResult	result;
		public bool		isDone;
	}
	#endregion

	#region constant defines
	const string DEFAULT_PANEL = "panel_avg";
	#endregion

	#region serialize fields
	[SerializeField]UIAnchor _anchor;
	#endregion

	#region private fields
	PanelAvg _panelAvg;
	PlayInfo _playInfo;
	/// <summary>
	/// At most one request is pending; it is dropped once done or completed by TriggerEvent.
	/// </summary>
	SubSceneAvgRequest _playerEventRequest = null;
	bool _initDone = false;
	/// <summary>
	/// Becomes true only when the panel loaded and play info existed; until then each enable goes
	/// back through Init.
	/// </summary>
	bool _loadDone = false;


	#endregion

	#region public properties
	public UIAnchor PanelAnchor
	{
		get { return _anchor; }
		set { _anchor = value; }
	}

	/// <summary>
	/// These flags are filled in TriggerDone from the server event result; a client-triggered AVG
	/// leaves them false.
	/// </summary>
	public bool HasBattle			{ get; private set; }
	public bool HasInteraction			{ get; private set; }
	public bool StopNext			{ get; private set; }
	/// <summary>
	/// True when the finished play chains another event or AVG; it keeps PanelEnabled(false) from
	/// clearing play data and music, and DoAction passes its negation to SetAndPlay.
	/// </summary>
	public bool IsContinue			{ get; private set; }
	#endregion

	#region private properties
	private bool HasPlayInfo {
		get {
			return _playInfo != null && _playInfo.id > 0 && !_playInfo.isDone;
		}
	}

	private bool IsClientTriggering
	{
		get { return HasPlayInfo && _playInfo.result == null; }
	}

	private bool IsServerTriggering
	{
		get { return HasPlayInfo && _playInfo.result != null; }
	}

	/// <summary>
	/// Compares exact types, so a scene class derived from SceneRoutine yields false.
	/// </summary>
	bool IsInSceneRoutine
	{
		get {
			SceneBase curScene = SceneManager.Instance.CurScene;
			if (curScene == null) {
				return false;
			}
			return curScene.GetType() == typeof(SceneRoutine);
		}
	}

	private EventResult ServerTriggerResult
	{
		get { return IsServerTriggering ? _playInfo.result : null; }
	}

	private int TriggeringAvgID
	{
		get { return HasPlayInfo ? _playInfo.id : 0; }
	}
	#endregion


	#region methods
	protected override void OnSceneAwake() {
		SceneName = "avg";
	}

	protected override void OnSceneStart() {

	}

	protected override void OnSceneUpdate() {

	}

	/// <summary>
	/// Before loading finishes, enabling only starts Init. Afterwards, pending play info plays at
	/// once, or new info is requested with action true so it plays once fetched.
	/// </summary>
	protected override void OnSceneEnabled() {
		if (!_loadDone) {
			if (!_initDone) {
				Init();
			}
			return;
		}
		//有AVG資料立刻進行播放
		if (HasPlayInfo) {
			DoAction();
		}
		else {
			StartCoroutine(RequestPlayInfo(true));
		}

		PanelEnabled(true);
	}

	protected override void OnSceneDisabled() {
		PanelEnabled(false);
	}

	protected override void OnSceneDestroy() {
		UnInit();
	}

	protected override void OnSceneSwitched() {

	}

	public void RegisterEventResultHandler() {
		Player.Instance.PlayerEvent.RegisterEventResultHandler(this);
	}

	/// <summary>
	/// A still-pending request is reused; a new one times out after 7 seconds. If the play info
	/// already matches PlayerEvent's state (a server event while triggering, or a client AVG while
	/// not), it completes at once. Otherwise it finishes later through OnEventResult or
	/// OnEventEmpty.
	/// </summary>
	public SubSceneAvgRequest PollNextTriggeringEvent() {
		RegisterEventResultHandler();
		if (_playerEventRequest != null && _playerEventRequest.IsDone) {
			_playerEventRequest = null;
		}
		if (_playerEventRequest != null) {
			return _playerEventRequest;
		}

		_playerEventRequest = AsyncOpManager.Instance.CreateManagedAsyncOp<SubSceneAvgRequest>(7.0f);
		var			req = _playerEventRequest;

		if (Player.Instance.PlayerEvent.IsTriggering && IsServerTriggering || !Player.Instance.PlayerEvent.IsTriggering && IsClientTriggering) {
			_playerEventRequest.Done(true);
			_playerEventRequest.EventID = IsServerTriggering ? ServerTriggerResult.ID : 0;
			_playerEventRequest = null;
			return req;
		}

		Player.Instance.PlayerEvent.PollNextTriggeringEvent();

		return req;
	}

	/// <summary>
	/// If a request is already pending, cb runs immediately without triggering; otherwise cb runs
	/// after the result or the 7-second timeout.
	/// </summary>
	public IEnumerator RequestTriggerEvent(uint eventID, Action cb) {
		Player.Instance.PlayerEvent.RegisterEventResultHandler(this);
		if (_playerEventRequest != null && _playerEventRequest.IsDone) {
			_playerEventRequest = null;
		}
		if (_playerEventRequest != null) {
			Log.Warn("already has event request waitting.");
			cb();
			yield break;
		}
		_playerEventRequest = AsyncOpManager.Instance.CreateManagedAsyncOp<SubSceneAvgRequest>(7.0f);
		var			req = _playerEventRequest;
		Player.Instance.PlayerEvent.TriggerEvent(eventID);
		while (!req.IsDone) {
			yield return null;
		}
		cb();
		yield break;
	}

	/// <summary>
	/// The panel load and play-info request run through the aggregator. If the panel failed or no
	/// play info exists, it stops without setting the init flags, so a later enable retries.
	/// </summary>
	private IEnumerator LoadAssetsAndRequest() {
		CoroutineAggregator aggregator = new CoroutineAggregator();
		aggregator.AddCoroutine(LoadPanel(DEFAULT_PANEL, PanelAnchor.transform), 0);
		aggregator.AddCoroutine(RequestPlayInfo(false), 1);

		IEnumerator e = aggregator.ExecuteAll();
		while (e.MoveNext()) {
			yield return null;
		}

		//Panel 發生錯誤
		if (_panelAvg == null) {
			yield break;
		}

		//AVG不存在
		if(!HasPlayInfo) {
			yield break;
		}

		_initDone = true;
		_loadDone = true;

		PanelManager.Instance.SwitchPanel(DEFAULT_PANEL);

		PanelEnabled(true);
		DoAction();
	}

	/// <summary>
	/// On a load error, the exception is logged and _panelAvg stays null.
	/// </summary>
	private IEnumerator LoadPanel(string panelName, Transform parent) {
		LoadPanelRequest req = PanelManager.Instance.LoadPanel(panelName, parent);
		while (!req.IsDone) {
			yield return null;
		}
		if (req.PanelException != null) {
			Log.Error("{0}", req.PanelException);
			yield break;
		}
		_panelAvg = req.Panel as PanelAvg;
		_panelAvg.SetParent(this);
	}

	/// <summary>
	/// Inside SceneRoutine, data that is a plain AVG (positive id, not an event) is triggered
	/// directly, and anything else polls for an event. Elsewhere, only event-flagged data polls. A
	/// timeout returns to init; an error is logged and skips DoAction.
	/// </summary>
	private IEnumerator RequestPlayInfo(bool action) {
		if (IsInSceneRoutine) {
			if (!HasPlayInfo) {
				//判斷是否有blur未播放avg
				var avgReq = Player.Instance.PlayerAvg.SendDataReq();
				while (!avgReq.IsDone) {
					yield return null;
				}

				//Timeout
				if (avgReq.TimeOut) {
					SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
					yield break;
				}

				//發生錯誤
				if (avgReq.Error != null) {
					Log.Error("{0}", avgReq.Error);
					yield break;
				}
				//有avg
				if (avgReq.AvgData.id > 0 && avgReq.AvgData.is_event == false) {
					TriggerAvg(avgReq.AvgData.id);
				}
				//可能有事件
				else {
					var eventReq = PollNextTriggeringEvent();
					while (!eventReq.IsDone) {
						yield return null;
					}
				}
			}
		}
		else {
			if (!HasPlayInfo) {
				var avgReq = Player.Instance.PlayerAvg.SendDataReq();
				while (!avgReq.IsDone) {
					yield return null;
				}

				//Timeout
				if (avgReq.TimeOut) {
					SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
					yield break;
				}

				//發生錯誤
				if (avgReq.Error != null) {
					Log.Error("{0}", avgReq.Error);
					yield break;
				}
				//有事件
				if (avgReq.AvgData.id > 0 && avgReq.AvgData.is_event) {
					var eventReq = PollNextTriggeringEvent();
					while (!eventReq.IsDone) {
						yield return null;
					}
				}
			}
		}

		if (action) {
			DoAction();
		}
	}

	private void Init() {
		if (_initDone) {
			return;
		}
		StartCoroutine(LoadAssetsAndRequest());
	}

	/// <summary>
	/// Resetting both flags makes the next enable load the panel and play info again.
	/// </summary>
	private void UnInit() {
		if (!_initDone) {
			return;
		}
		_panelAvg		= null;
		_playInfo		= null;
		_playerEventRequest	= null;
		_loadDone		= false;
		_initDone	= false;

	}

	private void PanelEnabled(bool enable) {
		if (_panelAvg == null) {
			return;
		}
		if (enable) {
			_panelAvg.SetParent(this);
		}
		else {
			if (!IsContinue && _panelAvg != null) {
				_panelAvg.ClearPlayData();
				_panelAvg.ClearMusic();
			}
		}
		_panelAvg.SetActive(enable);
	}

	/// <summary>
	/// Listeners are added for each play and removed in OnPanelAvgPlayComplete.
	/// </summary>
	private void DoAction() {
		if(!HasPlayInfo) {
			return;
		}

		//註冊由AVG通知AVG結束
		_panelAvg.Event.AddListener(PanelAvgEvent.PLAY_COMPLETE, OnPanelAvgPlayComplete);
		//註冊由AVG通知開啟商店
		_panelAvg.Event.AddListener(PanelAvgEvent.OPEN_SHOP, OnPanelAvgOpenShop);

		_panelAvg.SetAndPlay(TriggeringAvgID, ServerTriggerResult, !IsContinue);
	}

	/// <summary>
	/// A non-positive id leaves no play info. The record request is sent only inside SceneRoutine.
	/// </summary>
	public void TriggerAvg(int avgID) {
		_playInfo = null;
		if (avgID > 0) 	{
			_playInfo = new PlayInfo { id = avgID };
			if (IsInSceneRoutine) {
				//記錄event_avg id，note:非event空窗不可呼叫
				Player.Instance.PlayerAvg.SendRecordReq(false, avgID, true);
			}
		}
	}
	
	/// <summary>
	/// The pending request completes with hasEvent true whenever a result exists. Play info is set
	/// only when that result carries a positive Avg.
	/// </summary>
	private void TriggerEvent(EventResult eventResult) {
		if (_playerEventRequest != null) {
			_playerEventRequest.Done(eventResult == null ? false : true);
			_playerEventRequest.EventID	= eventResult != null ? eventResult.ID : 0;
			_playerEventRequest	= null;
		}

		_playInfo = null;

		if (eventResult != null && eventResult.Avg > 0) {
			//event到AVG一起播放
			_playInfo = new PlayInfo { id = eventResult.Avg, result = eventResult};
			Player.Instance.PlayerAvg.SendRecordReq(true, eventResult.Avg, IsInSceneRoutine);
		}
	}
	
	/// <summary>
	/// The flags are read before isDone is set, because IsServerTriggering becomes false once the
	/// play info is done.
	/// </summary>
	private void TriggerDone(bool isContinue = false) {
		HasBattle = IsServerTriggering ? _playInfo.result.HasAction(ActionDefine.InvokeBattle) : false;
		HasInteraction = IsServerTriggering ? _playInfo.result.HasAction(ActionDefine.InvokeInteraction) : false;
		StopNext = IsServerTriggering ? _playInfo.result.Stop : false;
		if (_playInfo != null) {
			_playInfo.isDone = true;
		}
		IsContinue = isContinue;
	}

	#region callback
	//avg & scene event播放完成
	private void OnPanelAvgPlayComplete(PanelAvgEvent evt) {
		if (!HasPlayInfo) {
			return;
		}
		
		//移除avg相關事件
		_panelAvg.Event.RemoveListener(PanelAvgEvent.PLAY_COMPLETE, OnPanelAvgPlayComplete);
		_panelAvg.Event.RemoveListener(PanelAvgEvent.OPEN_SHOP, OnPanelAvgOpenShop);

		Action evtDone = () =>
		{
			//完成AVG播放
			IsDone = true;
		};

		//event播放完成
		if (IsServerTriggering) {
			Player.Instance.PlayerEvent.FinishCurrentTriggeringEvent();
		}

		TriggerDone(evt.EventID > 0 || evt.AvgID > 0);

		if (evt.EventID > 0) {
			StartCoroutine(RequestTriggerEvent((uint)evt.EventID, evtDone));
			return;
		}
		else if (evt.AvgID > 0)
		{
			//會在這邊提供play info
			TriggerAvg(evt.AvgID);
		}
		evtDone();
	}


	//開啟商店
	//只有AVG起然後播放
	private void OnPanelAvgOpenShop(PanelAvgEvent evt) {
		SceneBase scene = SceneManager.Instance.CurScene;
		ShopId shopID = evt.ShopID;
		int bgID = evt.BgID;
		Avg.AvgCharCtrl charID = evt.Char;

		SceneHome sceneHome = scene as SceneHome;
		if (sceneHome != null) {
			ShopCtrl shopCtrl = sceneHome.GetShopCtrl();
			shopCtrl.OpenShop(shopID, charID.CharCtrl, bgID);

			shopCtrl.doneCb = () => {
				//呼叫隨機商店結算
				if (shopID == Game.Play.Shop.ShopId.Random)
				{
					_panelAvg.RandomShopDone();
				}
				else		
				{
					//若為抽物品, 還有領禮物等步驟 
					_panelAvg.SetActive(true);
					_panelAvg.ReturnGift();
				}
			};

			shopCtrl.openedCb = () => {
				_panelAvg.SetActive(false);
			};
		}

		SceneRoutine sceneRoutine = scene as SceneRoutine;
		if (sceneRoutine != null) {
			ShopCtrl shopCtrl = sceneRoutine.GetShopCtrl();
			shopCtrl.OpenShop(shopID, charID.CharCtrl, bgID);

			shopCtrl.doneCb = () => {
				//呼叫隨機商店結算
				if (shopID == Game.Play.Shop.ShopId.Random)
				{
					_panelAvg.RandomShopDone();
				}
				else		
				{
					//若為抽物品, 還有領禮物等步驟 
					_panelAvg.SetActive(true);
					_panelAvg.ReturnGift();
				}
			};

			shopCtrl.openedCb = () => {
				_panelAvg.SetActive(false);
			};
		}
	}
	#endregion

	#region event from event handler
	/// <summary>
	/// A result without an AVG finishes the event and is treated as empty. A null result or a
	/// positive Avg goes to TriggerEvent.
	/// </summary>
	public void OnEventResult(EventResult eventResult) {
		//當事件沒有AVG
		if (eventResult != null && eventResult.Avg <= 0) {
			Player.Instance.PlayerEvent.FinishCurrentTriggeringEvent();
			//做無事件後續處理
			OnEventEmpty();
			return;
		}
		TriggerEvent(eventResult);
	}

	/// <summary>
	/// Acts only while a request is pending: it completes the request with no event, marks play
	/// done and ends the sub-scene.
	/// </summary>
	public void OnEventEmpty() {
		if (_playerEventRequest == null) {
			return;
		}
		TriggerEvent(null);
		TriggerDone();
		IsDone = true;
	}
	#endregion
	#endregion
}

/// <summary>
/// The result of an AVG event poll or trigger: whether an event was found and its id, which is 0
/// when none.
/// </summary>
public sealed class SubSceneAvgRequest : AsyncOpBase {
	#region private fields
	private bool			_hasEvent;
	#endregion
	
	#region public properties
	public bool HasEvent
	{
		get { return _hasEvent; }
	}
	public int EventID		{ get; internal set; }
	#endregion

	/// <summary>
	/// Initializes a new instance of the <see cref="SubSceneAvgRequest"/> class.
	/// </summary>
	public SubSceneAvgRequest(ulong id, float timeout) : base(id, timeout) {
		_hasEvent = false;
	}

	public void Done(bool hasEvent) {
		_hasEvent = hasEvent;
		// The flag is stored before the base completion runs, so anyone who sees IsDone also sees
		// HasEvent.
		Done(null);
	}
}
} //namespace Game.Scene.SubScene
