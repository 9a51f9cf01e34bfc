/*
 * Global scene that lives alongside the other scenes and owns the shared system UI: loading and
 * transition panels, system messages, change notices, the connecting indicator, the achievement
 * hint, tooltips and the chat room. It also owns a shared box collider, a particle point and the
 * tutorial sub-scene, and it schedules mobile push notifications when the app pauses. Each message
 * or notice turns the collider on, and the collider is turned off again only when
 * IsOtherSystemPanelActive finds no other system panel open. Other code learns about panel
 * closing, sub-scene completion and achievement changes through the Event dispatcher.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using TitanUtil;
using Game.Gui;
using Game.Gui.Panel;
using Game.Form;
using Game.Form.Table;
using Game.Form.Row;
using Game.Common;
using Game.Play;
using Game.Play.Achievement;
using Game.Play.CommonInfo;
using Game.Play.Schedule;
using Game.Scene;
using Game.Scene.Global;
using Game.Scene.SubScene;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Scene;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Gui.Interface;
using Game.Core.Gui.Panel;

namespace Game.Core.Scene {
	public sealed class SceneGlobal : SceneBase, IAchievementHandler {

		public static SceneGlobal Instance {
			get { return SingletonBase<SceneGlobal>.Instance; }
		}

		/// <summary>
		/// Created in OnSceneAwake, so any Dispatch made before awake would find it null.
		/// </summary>
		public EventDispatcher<SceneGlobalEvent> Event { get; private set; }

		public void OnPreloginToDoSomething() {
			OnPreloginDo();
		}

		protected override void OnSceneAwake() {
			Event = new EventDispatcher<SceneGlobalEvent>();
		}

		protected override void OnSceneStart() {
			CheckGameObject();
			CloseAllSystemPanel();
		}

		protected override void OnSceneUpdate() {
			OnSceneUpdateDo();
		}

		protected override void OnSceneEnabled() {
		}

		protected override void OnSceneDisabled() {
		}

		/// <summary>
		/// Returns early while the runtime is shutting down; otherwise it also does nothing.
		/// </summary>
		protected override void OnSceneDestroy() {
			if (GameRuntime.IsShuttingDown) {
				return;
			}
		}

		protected override void OnSceneSwitched() {
		}

		protected override void OnSubSceneIsDone(string subSceneName) {
			// Forwards the finished sub-scene's name to Event listeners as ON_SUB_SCENE_IS_DONE.
			Event.Dispatch(SceneGlobalEventType.ON_SUB_SCENE_IS_DONE, new SceneGlobalEvent(subSceneName));
		}

		private void CloseAllSystemPanel() {
			// A null exception closes every system panel at once with SetActive(false), with no
			// fly-out animation.
			CloseAllSystemPanelExceptSpecificPanel(null);
			CloseAllSubSceneExceptSpecificSubScene(null);
		}

		#region Panel
		#region Transitions

		// panel in full screen
		[SerializeField]
		private PanelTransitions _panelTransitions;
		public PanelTransitions PanelTransitions {
			get { return _panelTransitions; }
		}

		// panel in 3D area, under the scene root
		[SerializeField]
		private PanelTransitions2 _panelTransitions2;
		public PanelTransitions2 PanelTransitions2 {
			get { return _panelTransitions2; }
		}

		// panel to cover full screen(mask)
		[SerializeField]
		private PanelTransitions3 _panelTransitions3;
		public PanelTransitions3 PanelTransitions3 {
			get { return _panelTransitions3; }
		}

		/// <summary>
		/// Returns _panelTransitions even when DoShowTransitionsPanel leaves early because another
		/// transitions panel is already up.
		/// </summary>
		public ILoadingBehavior ShowTransitionsPanel() {
			ILoadingBehavior panel = null;
			DoShowTransitionsPanel(ref panel);
			return panel;
		}

		public ILoadingBehavior ShowTransitionsPanel2() {
			ILoadingBehavior panel = null;
			DoShowTransitionsPanel2(ref panel);
			return panel;
		}

		public  ILoadingBehavior ShowTransitionsPanelWithDownlad() {
			ILoadingBehavior panel = null;
			DoShowTransitionsPanel(ref panel);
			// Runs after DoShowTransitionsPanel, which ends by calling
			// ShowDownLoadingOrLoading(false), so this true overrides it.
			_panelTransitions.ShowDownLoadingOrLoading (true);
			return panel;
		}

		[SerializeField]
		private PanelChangeNotice _panelChangeNotice;

		/// <summary>
		/// Only the last notice receives onFinished. For three items, items 0 and 1 get null and
		/// item 2 gets the callback.
		/// </summary>
		public void ShowMultiChangeNotice(List<ChangeNoticeData> dataList, PanelChangeNotice.onFinish onFinished = null) {
			for (int i = 0; i < dataList.Count; i++) {
				if (i != dataList.Count - 1)
					ShowChangeNotice(dataList[i], null);
				else {
					ShowChangeNotice(dataList[i], onFinished);
				}
			}
		}

		public void ShowChangeNotice(ChangeNoticeData data, PanelChangeNotice.onFinish onFinished = null) {
			SetColliderEnable(true);

			// The caller's callback is assigned first and the collider check is appended after it,
			// so the delegate runs the caller's code before the collider may be released.
			data.onFinished = onFinished;
			data.onFinished += delegate(){
				// If a panel is active, don't invoke SetColliderEnable(false).
				if (!IsOtherSystemPanelActive(_panelChangeNotice)) {
					SetColliderEnable(false);
				}
			};
			_panelChangeNotice.ShowPanel(data);
		}

		public ILoadingBehavior ShowTransitionsPanel3(int type,string text) {
			// Type and description are set before the loading check, so they are applied even when
			// the SceneManager panel is returned instead.
			ILoadingBehavior panel = _panelTransitions3;
			_panelTransitions3.SetType(type);
			_panelTransitions3.SetDesc(text);
			
			if (SingletonBase<SceneManager>.Instance.isLoading) {
				// While a scene load is in progress, nothing is closed or flown in, and the caller
				// gets the panel that is already loading.
				return SingletonBase<SceneManager>.Instance.CurLoadingPanel;
			}
			// Passing a non-null exception makes the other transitions panels fly out rather than
			// vanish.
			CloseAllSystemPanelExceptSpecificPanel(_panelTransitions3);
			CloseAllSubSceneExceptSpecificSubScene(null);
			
			if (_panelTransitions3 != null && !_panelTransitions3.IsActive) {
				_panelTransitions3.DoFlyIn();
			}
			return panel;
		}
		
		#endregion
		#region SysMsg

		[SerializeField]
		private PanelSysMsg _panelSysMsg;
		public bool SysMsgIsInShowing() {
			// Reports showing for as long as the panel's IsDone is false.
			return !_panelSysMsg.IsDone;
		}

		public void ShowAchievementMsg(SysMsgID contentID, Action cb, params object[] contentArgs) {
			QueryData data = new QueryData();
			data.SetContent(contentID, contentArgs);
			data.SetMiddleBtn(SysMsgID.PanelSysBtnConfirm, cb);
			data.SetQueryEntering(QueryEntering.Achievement);
			ShowMsg(data);
		}

		// System error message and close immediately as client exception vital
		public void ShowErrorMsgAndReturnInit() {
			ShowErrorMsg(SysMsgID.PanelSysErrorContent, delegate() {
				// The same callback is used for the confirm button and for closing, so either one
				// returns to the "prelogin" scene.
				SingletonBase<SceneManager>.Instance.SwitchScene("prelogin");
			});
		}

		public void ShowConnectingTimeOutMsgAndReturnInit() {
			// With a 3 second delay and a non-null callback, the message closes itself after three
			// seconds and returns to "prelogin".
			ShowInfoMsgWithoutBtn(SysMsgID.ConnectingTimeOut, 3, delegate() {
				SingletonBase<SceneManager>.Instance.SwitchScene("prelogin");
			});
		}

		// System error message and sound usually
		public void ShowErrorMsg(SysMsgID contentID, Action cb = null, params object[] contentArgs) {
			QueryData data = new QueryData();
			data.SetContent(contentID, contentArgs);
			data.SetMiddleBtn(SysMsgID.PanelSysBtnConfirm, cb);
			// The same cb is attached to both the middle button and close, so dismissing the
			// message any way runs it.
			data.SetCloseCb(cb);
			ShowMsg(data);
		}

		// System message that need yes or no message
		public void ShowNoticeMsg(SysMsgID contentID, Action confirmCb = null, Action cancelCb = null, params object[] contentArgs) {
			QueryData data = new QueryData();
			data.SetContent(contentID, contentArgs);
			data.SetLeftBtn(SysMsgID.PanelSysBtnConfirm, confirmCb);
			data.SetRightBtn(SysMsgID.PanelSysBtnCancel, cancelCb);
			// Closing the message counts as cancelling.
			data.SetCloseCb(cancelCb);
			ShowMsg(data);
		}

		// System message that only need accept
		public void ShowInfoMsg(SysMsgID contentID, Action confirmCb = null, params object[] contentArgs) {
			QueryData data = new QueryData();
			data.SetContent(contentID, contentArgs);
			data.SetMiddleBtn(SysMsgID.PanelSysBtnConfirm, confirmCb);
			data.SetCloseCb(confirmCb);
			ShowMsg(data);
		}

		public void ShowInfoMsgWithoutBtn(SysMsgID contentID, float time, Action cb = null, params object[] contentArgs) {
			QueryData data = new QueryData();
			// A delay is set only when both a non-zero time and a callback are given. Otherwise
			// the message stays up until something else closes it.
			if (time != 0 && cb != null) {
				data.SetDelay(time, cb);
			}
			data.SetContent(contentID, contentArgs);
			data.SetCloseCb(cb);
			ShowMsg(data);
		}

		public void ShowMsg(QueryData data) {
			SetColliderEnable(true);
			// The collider-release handler is installed on the first message only and then kept
			// for every later message.
			if (_panelSysMsg.onFinished == null) {
				_panelSysMsg.onFinished = delegate() {
					// If a panel is active, don't invoke SetColliderEnable(false).
					if (!IsOtherSystemPanelActive(_panelSysMsg)) {
						SetColliderEnable(false);
					}
				};
			}
			_panelSysMsg.ShowMsg(data);
		}

		public void CloseSysMsg() {
			if (_panelSysMsg == null) {
				return;
			}

			_panelSysMsg.CloseSysMsg();

			// If a panel is active, don't invoke SetColliderEnable(false).
			if (!IsOtherSystemPanelActive(_panelSysMsg)) {
				SetColliderEnable(false);
			}
		}

		public void RotateSysMsg(Vector3 eulerAngles) {
			if (_panelSysMsg == null) {
				return;
			}

			_panelSysMsg.transform.localEulerAngles = eulerAngles;
		}

		#endregion
		#region Connecting

		[SerializeField]
		private PanelConnecting _panelConnecting;
		public void ConnectingWordActive(bool active) {
			// Showing the indicator does not enable the collider. Hiding it releases the collider
			// only when no other system panel is active.
			_panelConnecting.SetActive(active);

			// If a panel is active, don't invoke SetColliderEnable(false).
			if (!active && !IsOtherSystemPanelActive(_panelConnecting)) {
				SetColliderEnable(active);
			}
		}

		#endregion
		#endregion
		#region SceneGlobal Components

		#region Collider

		[SerializeField]
		private BoxCollider _boxcollider;
		/// <summary>
		/// This single collider is shared by all system panels, which is why every panel checks
		/// IsOtherSystemPanelActive before disabling it.
		/// </summary>
		public void SetColliderEnable(bool enable) {
			_boxcollider.enabled = enable;
		}

		#endregion
		#region Particle FxPoint

		[SerializeField]
		private Transform _fxPoint;
		public void SetParticleInFxPoint(GameObject go) {
			SetParticleInFxPoint(go, false);
		}

		public void SetParticleInFxPoint(GameObject go, bool frontUI) {
			if (frontUI) {
				// GetAddComponent supplies the SetRenderQueue component. Adding 10000 to its
				// renderQueue draws the particle after the queue it had before.
				SetRenderQueue srq = go.GetAddComponent<SetRenderQueue>();
				srq.renderQueue += 10000;
			}
			// With no fx point configured, the object is left untouched and never played.
			if (_fxPoint != null) {
				// Stops the particle before reparenting, then resets scale and rotation under the
				// fx point and starts playback again.
				go.particleSystem.Stop();
				go.layer = _fxPoint.gameObject.layer;
				go.transform.parent = _fxPoint;
				go.transform.localScale = Vector3.one;
				go.transform.localEulerAngles = Vector3.zero;
				go.SetActive(true);
				go.particleSystem.Play();
			}
		}

		public void SetTouchParticleActive(bool active) {
			_fxPoint.gameObject.SetActive(active);
		}

		#endregion
		#region Anchors

		/// <summary>
		/// Filled on the first GetAnchor call, including inactive children, and never refreshed, so
		/// anchors added later are not found.
		/// </summary>
		private UIAnchor[] _anchors;
		public UIAnchor GetAnchor(UIAnchor.Side side) {
			if (_anchors == null) {
				_anchors = gameObject.GetComponentsInChildren<UIAnchor>(true);
			}
			for (int i = 0; i < _anchors.Length; i++) {
				UIAnchor anchor = _anchors[i];
				// Returns the first anchor with the requested side, or null if none matches.
				if (anchor.side == side) {
					return anchor;
				}
			}
			return null;
		}

		#endregion

		public void RegisterPlayerEvent() {
			// Nothing in this class calls this method. Level-up shows a level notice, and Sunday
			// resets the shop's store-open record.
			SingletonBase<Player>.Instance.PlayerCommonInfo.Event.AddListener(CommonInfoEvent.LEVEL_UP, ShowLvUpNotice);
			SingletonBase<Player>.Instance.PlayerSchedule.Event.AddListener(ScheduleEvent.ON_SUNDAY, OnSunDay);
		}
		#region ToolTip

		public void ShowToolTip(string text) {
			// Expects a Center anchor to exist, since its transform is used as the tooltip parent.
			UIAnchor anchor = GetAnchor(UIAnchor.Side.Center);
			PanelManager.PanelLoaded cb = delegate(string panelName, GameObject panelGo, PanelException exception, object[] args) {
				// The text is applied inside the load callback, once the panel GameObject is
				// available.
				PanelToolTip ptt = panelGo.GetComponent<PanelToolTip>();
				ptt.SetText(text);
			};
			SingletonBase<PanelManager>.Instance.LoadPanelAndActive("panel_tooltip", anchor.transform, cb);
		}
		public void CloseToolTip() {
			if (SingletonBase<PanelManager>.Instance.IsPanelActive("panel_tooltip")) {
				SingletonBase<PanelManager>.Instance.SetPanelActive("panel_tooltip", false);
			}
		}
		#endregion
		#region Change Notice
		public void ShowRankUpNotice() {
			ChangeNoticeData data = new ChangeNoticeData(NoticeType.RankChange);
			// Reads the player's current rank when called, not a value passed in.
			data.SetLv(SingletonBase<Player>.Instance.PlayerCommonInfo.Rank);
			ShowChangeNotice(data);
		}

		private void ShowLvUpNotice(CommonInfoEvent e) {
			ChangeNoticeData data = new ChangeNoticeData(NoticeType.LevelChange);
			// The event argument is ignored, and the level is read from PlayerCommonInfo after the
			// level-up.
			data.SetLv(SingletonBase<Player>.Instance.PlayerCommonInfo.Level);
			ShowChangeNotice(data);
		}
		#endregion
		private void OnSunDay(ScheduleEvent e) {
			// Replaces the record with a new empty dictionary rather than clearing the existing
			// one.
			SingletonBase<Player>.Instance.PlayerShop.LastOpenStoreDay = new Dictionary<int, int>();
		}

		/// <summary>
		/// Unity calls this on pause and resume. Resuming reloads the stored notification ids and
		/// clears every pending notification. Pausing schedules notifications from the design table
		/// and then saves the ids.
		/// </summary>
		private void OnApplicationPause(bool pause) {
			if (!pause) {
				MobileNotification.PushNotification.Instance.LoadPushNotificationIds();
				MobileNotification.PushNotification.Instance.DoCleanAllNotify();
			} else {
				PushNotificationDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<PushNotificationDesignTable>();
				if (table == null)
					return;
				int[] ids = table.GetAllID();
				for (int i = 0; i < ids.Length; i++) {
					PushNotificationDesignData data = table.GetDesignData(ids[i]);
					if (data == null)
						continue;
					switch (data.type) {
						case 1:		// Normal notify, not scheduled
							break;
						// Offsets are added to the current local time. With minute=30, hour=2 and
						// day=0, the notification fires 2 hours 30 minutes from now.
						case 2:		// Local-time notify, only offset
							DateTime curerntTime = DateTime.Now;
							DateTime notifyTime = curerntTime;
							if (data.minute != 0) {
								notifyTime = notifyTime.AddMinutes(data.minute);
							}
							if (data.hour != 0) {
								notifyTime = notifyTime.AddHours(data.hour);
							}
							if (data.day != 0) {
								notifyTime = notifyTime.AddDays(data.day);
							}
							MobileNotification.PushNotification.Instance.ScheduleNotifyAt(notifyTime, data.tittle, data.message, string.Empty);
							break;
						case 3:		// Indicated datetime notify, indicate year, month, day, hour, minute
							// A zero year, month or day leaves the date incomplete, so the row is
							// skipped. A date already in the past is skipped too.
							if (data.year == 0 || data.month == 0 || data.day == 0) {
								break;
							}
							DateTime dt = new DateTime(data.year, data.month, data.day, data.hour, data.minute, 0);
							if (dt.CompareTo(DateTime.Now) == -1)
								break;
							MobileNotification.PushNotification.Instance.ScheduleNotifyAt(dt, data.tittle, data.message, string.Empty);
							break;
						case 4:		// Weekly repeat notify, indicate weekday, hour, minute
							// A v1 of 0 means every day at hour:minute, scheduled seven times.
							if (data.v1 == 0) {
								DateTime today = DateTime.Today;
								DateTime nowTime = DateTime.Now;
								DateTime tomorrow = new DateTime(today.Year, today.Month, today.Day, data.hour, data.minute, 0);
								// True when today's hour:minute is still ahead of now, which makes
								// today the first of the seven days.
								bool cmpResult = tomorrow.CompareTo(nowTime) == 1 ? true : false;
								// for all weekdays
								for (int x = 0; x < 7; x++) {
									// At 20:00 with hour=9, today's 09:00 has passed, so x=0 moves
									// to tomorrow and the seven notices land on days +1 through
									// +7. At 08:00 they land on today through +6.
									tomorrow = (x == 0 && cmpResult == true) ? tomorrow : tomorrow.AddDays(1);
									MobileNotification.PushNotification.Instance.ScheduleNotifyAt(tomorrow, data.tittle, data.message, string.Empty);
								}
							} else {
								// otherwise for specific weekday
								DateTime today = DateTime.Today;
								// Sunday is remapped to 7, so weekdays run from 1 for Monday to 7
								// for Sunday, matching v1.
								int todayDayOfWeek = today.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)today.DayOfWeek;
								int dayStep = data.v1 - todayDayOfWeek;
								bool cmpResult = dayStep > 0 ? true : false;
								for (int x = 0; x < 2; x++) {
									// On a Wednesday (3) with v1=5, dayStep is 2, giving +2 and +9
									// days. With v1=1, dayStep is -2, giving +5 and +12. With
									// v1=3, dayStep is 0, giving +7 and +14.
									int stepDays = cmpResult ? x * 7 + dayStep : (x + 1) * 7 + dayStep;
									DateTime targetDay = today.AddDays(stepDays);
									// Hour and minute are added to today's midnight, so each
									// target is that day at hour:minute.
									targetDay = targetDay.AddHours(data.hour);
									targetDay = targetDay.AddMinutes(data.minute);
									MobileNotification.PushNotification.Instance.ScheduleNotifyAt(targetDay, data.tittle, data.message, string.Empty);
								}
							}
							break;
					}
				}
				// Saved only on the pause branch, after every row has been scheduled.
				MobileNotification.PushNotification.Instance.SavePushNotificationIds();
			}
		}

		/// <summary>
		/// ORs together the IsActive flags of the three transitions panels, the system message, the
		/// connecting panel and the change notice, leaving out the panel passed in.
		/// </summary>
		private bool IsOtherSystemPanelActive(PanelBase panel) {
			bool IsActive = false;
			if (panel != _panelTransitions) {
				IsActive |= _panelTransitions.IsActive;
			}
			if (panel != _panelTransitions2) {
				IsActive |= _panelTransitions2.IsActive;
			}
			if (panel != _panelTransitions3) {
				IsActive |= _panelTransitions3.IsActive;
			}
			if (panel != _panelSysMsg) {
				IsActive |= _panelSysMsg.IsActive;
			}
			if (panel != _panelConnecting) {
				IsActive |= _panelConnecting.IsActive;
			}
			if (panel != _panelChangeNotice) {
				IsActive |= _panelChangeNotice.IsActive;
			}
			return IsActive;
		}

		/// <summary>
		/// Compares by reference against the three transitions panels only. The caller's own panel
		/// is ignored.
		/// </summary>
		private bool IsOtherTransitionsPanelActive(ILoadingBehavior panel) {
			bool IsActive = false;
			if (panel != _panelTransitions) {
				IsActive |= _panelTransitions.IsActive;
			}
			if (panel != _panelTransitions2) {
				IsActive |= _panelTransitions2.IsActive;
			}
			if (panel != _panelTransitions3) {
				IsActive |= _panelTransitions3.IsActive;
			}
			return IsActive;
		}

		/// <summary>
		/// Handler for the transitions panel's CHANGE_HINT event. It swaps in a new random tip only
		/// while that panel is showing.
		/// </summary>
		private void ChangePanelTransitionsHint(PanelTransitionsEvent evt) {
			if (!_panelTransitions.IsActive) {
				return;
			}

			LoadingTipsDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<LoadingTipsDesignTable>();
			if (designTable != null) {
				_panelTransitions.SetHintText(designTable.GetRandomTipsNonRepeat());
			}
		}

		/// <summary>
		/// Checks once per frame until the design tables are ready, then sets one tip. It does
		/// nothing outside play mode.
		/// </summary>
		private IEnumerator WaitDesign() {
			if (!Application.isPlaying) {
				yield break;
			}
			// wait for designs
			while (!SingletonBase<DesignTableManager>.Instance.Ready) {
				yield return null;
			}
			LoadingTipsDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<LoadingTipsDesignTable>();
			if (table != null) {
				_panelTransitions.SetHintText(table.GetRandomTipsNonRepeat());
			}
			yield break;
		}

		private void DoShowTransitionsPanel(ref ILoadingBehavior panel) {
			panel = _panelTransitions;
			// If another transitions panel is already showing, this one is not opened, but the ref
			// still points at it.
			if (IsOtherTransitionsPanelActive(panel)) {
				return;
			}
			// The other transitions panels fly out and the non-transition system panels are hidden
			// immediately.
			CloseAllSystemPanelExceptSpecificPanel(_panelTransitions);
			CloseAllSubSceneExceptSpecificSubScene(null);
			if (_panelTransitions != null && !_panelTransitions.IsActive) {
				_panelTransitions.DoFlyIn();
			}

			LoadingTipsDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<LoadingTipsDesignTable>();
			if (designTable != null) {
				_panelTransitions.SetHintText(designTable.GetRandomTipsNonRepeat());
			} else {
				// When the tips table is not loaded yet, it is queued for preload and WaitDesign
				// fills in the tip once tables are ready.
				SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("loading_tips");
				StartCoroutine(WaitDesign());
			}
			_panelTransitions.ShowDownLoadingOrLoading (false);
		}

		/// <summary>
		/// Same gating as DoShowTransitionsPanel, but with no tip text and no download/loading
		/// toggle.
		/// </summary>
		private void DoShowTransitionsPanel2(ref ILoadingBehavior panel) {
			panel = _panelTransitions2;
			if (IsOtherTransitionsPanelActive(panel)) {
				return;
			}
			CloseAllSystemPanelExceptSpecificPanel(_panelTransitions2);
			CloseAllSubSceneExceptSpecificSubScene(null);
			if (_panelTransitions2 != null && !_panelTransitions2.IsActive) {
				_panelTransitions2.DoFlyIn();
			}
		}

		// Close all system panels execpt specific panel
		private void CloseAllSystemPanelExceptSpecificPanel(PanelBase exPanel) {
			// A null exPanel hides transitions panels instantly. A non-null one animates them out
			// with DoFlyOut. The other three panels are always hidden instantly.
			if (_panelTransitions.IsActive && exPanel != _panelTransitions) {
				if (exPanel == null) {
					_panelTransitions.SetActive(false);
				} else {
					_panelTransitions.DoFlyOut();
				}
			}
			if (_panelTransitions2.IsActive && exPanel != _panelTransitions2) {
				if (exPanel == null) {
					_panelTransitions2.SetActive(false);
				} else {
					_panelTransitions2.DoFlyOut();
				}
			}
			if (_panelTransitions3.IsActive && exPanel != _panelTransitions3) {
				if (exPanel == null) {
					_panelTransitions3.SetActive(false);
				} else {
					_panelTransitions3.DoFlyOut();
				}
			}
			if (_panelSysMsg.IsActive && exPanel != _panelSysMsg) {
				_panelSysMsg.SetActive(false);
			}
			if (_panelConnecting.IsActive && exPanel != _panelConnecting) {
				_panelConnecting.SetActive(false);
			}
			if (_panelChangeNotice.IsActive && exPanel != _panelChangeNotice) {
				_panelChangeNotice.SetActive(false);
			}
			// Listeners receive the exempt panel, which may be null, so they can close their own
			// panels to match.
			Event.Dispatch(SceneGlobalEventType.CLOSE_ALL_SYSTEM_PANEL_EXCEPT_SPRCIFIC_PANEL, new SceneGlobalEvent(exPanel));
		}

		// Close all sub scenes execpt specific sub scene
		private void CloseAllSubSceneExceptSpecificSubScene(SceneBase subScene) {
			// This class only dispatches the event. Sub-scene listeners decide what to close.
			Event.Dispatch(SceneGlobalEventType.CLOSE_ALL_SUB_SCENE_EXCEPT_SPRCIFIC_SUB_SCENE, new SceneGlobalEvent(subScene));
		}

		/// <summary>
		/// Checks the serialized references in order. At the first one missing, it logs,
		/// deactivates this object and stops, so later listeners and the collider setup are
		/// skipped.
		/// </summary>
		private void CheckGameObject() {
			if (_panelTransitions == null) {
				Log.Warn("Don't have transitions panel.");
				SetActive(false);
				return;
			}
			// Registered as soon as _panelTransitions is known to exist, before the remaining
			// checks.
			_panelTransitions.Event.AddListener(PanelTransitionsEventType.CHANGE_HINT, ChangePanelTransitionsHint);
			if (_panelTransitions2 == null) {
				Log.Warn("Don't have transitions panel2.");
				SetActive(false);
				return;
			}
			if (_panelConnecting == null) {
				Log.Warn("Don't have connect panel.");
				SetActive(false);
				return;
			}
			if (_panelSysMsg == null) {
				Log.Warn("Don't have sys msg panel.");
				SetActive(false);
				return;
			}
			if (_panelChangeNotice == null) {
				Log.Warn("Don't have change notice panel.");
				SetActive(false);
				return;
			}
			if (_panelAchievementHint == null) {
				Log.Warn("Don't have achievement hint panel.");
				SetActive(false);
				return;
			}
			_panelAchievementHint.Event.AddListener(PanelAchievementHintEventType.CHANGE_HINT, ChangePanelAchievementHint);
			if (_boxcollider == null) {
				Log.Warn("Don't have box collider.");
				SetActive(false);
				return;
			}
			// Initialize components
			SetColliderEnable(false);
			Event.Dispatch(SceneGlobalEventType.CHECK_GAMEOBJECT_WHEN_START);
		}

		// Do prelogin operation
		private void OnPreloginDo() {
			// Reuses the resume branch to reload notification ids and clear pending notifications
			// before returning to prelogin.
			OnApplicationPause(false);
			CloseAllSystemPanelExceptSpecificPanel(null);
			CloseAllSubSceneExceptSpecificSubScene(null);
			// Transitions
			_panelTransitions.RemoveModel();
			DestroyAllSubScene();
			// Dropping these makes the Currency and Backpack getters build fresh instances on next
			// access. Item and InputKey are kept.
			_currency = null;
			_backpack = null;
			Event.Dispatch(SceneGlobalEventType.ON_PRELOGIN_DO);
		}

		#endregion
		#region Sub Scene

		internal void SwitchSubScene(string subSceneName) {
			SwitchSubScene(subSceneName, false);
		}

		#endregion
		#region AchievementHint

		[SerializeField]
		private PanelAchievementHint _panelAchievementHint;

		private void CloseAchievementHintPanel() {
			if (_panelAchievementHint.IsActive) {
				_panelAchievementHint.SetActive(false);
			}
		}

		/// <summary>
		/// Activates the panel only if needed, then shows the hint text for the given message id
		/// and achievement name.
		/// </summary>
		private void DoShowAchievementHint(int sysMsgID, string achvName) {
			if (!_panelAchievementHint.IsActive) {
				_panelAchievementHint.SetActive(true);
			}
			_panelAchievementHint.ShowHint(sysMsgID, achvName);
		}
		#endregion
		#region Chatroom

		public void OpenChatroom(PanelManager.PanelLoaded cb) {
			UIAnchor anchor = GetAnchor(UIAnchor.Side.Center);
			SingletonBase<PanelManager>.Instance.LoadPanelAndActive("panel_chatroom", anchor.transform, cb);
		}

		#endregion
		#region IAchievementHandler

		private bool _isPlayingAchvHint;
		/// <summary>
		/// The flag lets only one hint sequence run at a time. It is cleared only through
		/// OnAchievementResultEmpty.
		/// </summary>
		public void ShowAchievementHint() {
			if (_isPlayingAchvHint) {
				return;
			}
			_isPlayingAchvHint = true;
			// Before achievement data is ready, this registers as the handler and requests init
			// data. The handler callbacks below then continue the sequence.
			if (!SingletonBase<Player>.Instance.PlayerAchievement.IsReady) {
				// Request and register handler
				StartCoroutine(RegisterAchievementHandlerAndInitData());
			} else {
				GetNextAchievementHint();
			}
		}

		private void GetNextAchievementHint() {
			AchievementResult result = SingletonBase<Player>.Instance.PlayerAchievement.GetNextResult();
			if (result != null) {
				// Only Gained results are shown. Any other type is skipped by moving straight to
				// the next result.
				switch (result.ResultType) {
				case ResultTypes.Gained:
					DoShowAchievementHint((int)SysMsgID.AchievementNewAchieved, result.Design.Name);
					break;
				default:
					ChangePanelAchievementHint(null);
					break;
				}
			} else {
				// When the local queue is empty, more results are polled from the server, and the
				// handler callbacks resume the sequence.
				StartCoroutine(PollMoreResult());
			}
		}

		private IEnumerator RegisterAchievementHandlerAndInitData() {
			SingletonBase<Player>.Instance.PlayerAchievement.RegisterHandler(this);
			// Request
			AchievementRpcReq req = SingletonBase<Player>.Instance.PlayerAchievement.RequestInitData();
			// Checks once per frame until the request finishes. A timeout shows the three-second
			// message and returns to prelogin.
			while (!req.IsDone) {
				yield return null;
			}
			if (req.TimeOut) {
				ShowConnectingTimeOutMsgAndReturnInit();
			}
		}

		private IEnumerator PollMoreResult() {
			AchievementRpcReq req = SingletonBase<Player>.Instance.PlayerAchievement.PollMoreResults();
			while (!req.IsDone) {
				yield return null;
			}
			if (req.TimeOut) {
				ShowConnectingTimeOutMsgAndReturnInit();
			}
		}

		/// <summary>
		/// Also used as the hint panel's CHANGE_HINT listener, so each finished hint pulls the next
		/// result.
		/// </summary>
		private void ChangePanelAchievementHint(PanelAchievementHintEvent evt) {
			GetNextAchievementHint();
		}

		private void AchievementHintFinish() {
			CloseAchievementHintPanel();
			_isPlayingAchvHint = false;
		}

		private void SetAchievementNotice() {
			Event.Dispatch(SceneGlobalEventType.ON_SET_ACHV_NOTICE, new SceneGlobalEvent());
		}

		private void AchievementReceiveItem() {
			Event.Dispatch(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD, new SceneGlobalEvent());
		}

		private void AchievementReceiveItemAll() {
			Event.Dispatch(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD_ALL, new SceneGlobalEvent());
		}

		/// <summary>
		/// Handler callback: once data is ready, the first batch of results is polled.
		/// </summary>
		public void OnAchievementReady() {
			StartCoroutine(PollMoreResult());
		}

		public void OnAchievementResult() {
			// More results have arrived, so the hint sequence continues and listeners are told to
			// refresh their notice.
			GetNextAchievementHint();
			SetAchievementNotice();
		}

		public void OnAchievementResultEmpty() {
			// No results are left, so the hint panel closes and ShowAchievementHint can start
			// again.
			AchievementHintFinish();
			SetAchievementNotice();
		}

		public void OnAchievementReceiveItem() {
			SetAchievementNotice();
			AchievementReceiveItem();
		}

		public void OnAchievementReceiveItemAll() {
			SetAchievementNotice();
			AchievementReceiveItemAll();
		}

		#endregion
		#region Scene

		private SceneGlobalBackpack _backpack;
		/// <summary>
		/// Created lazily on first access. OnPreloginDo resets it to null.
		/// </summary>
		public SceneGlobalBackpack Backpack {
			get {
				if (_backpack == null) {
					_backpack = new SceneGlobalBackpack();
				}
				return _backpack;
			}
		}

		private SceneGlobalCurrency _currency;
		public SceneGlobalCurrency Currency {
			get {
				if (_currency == null) {
					_currency = new SceneGlobalCurrency();
				}
				return _currency;
			}
		}

		private SceneGlobalItem _item;
		public SceneGlobalItem Item {
			get {
				if (_item == null) {
					_item = new SceneGlobalItem();
				}
				return _item;
			}
		}

		private SceneGlobalInputKey _inputKey;
		/// <summary>
		/// Created lazily, and first accessed by the per-frame update.
		/// </summary>
		public SceneGlobalInputKey InputKey {
			get {
				if (_inputKey == null) {
					_inputKey = new SceneGlobalInputKey();
				}
				return _inputKey;
			}
		}

		#endregion
		#region Tutorial

		public SubSceneTutorial Tutorial {
			get {
				// Returns null until TutorialTouch has added the sub-scene.
				SubSceneTutorial tutorial = GetSubScene<SubSceneTutorial>();
				return tutorial;
			}
		}

		public void TutorialTouch() {
			SubSceneTutorial tutorial = GetSubScene<SubSceneTutorial>();
			if (tutorial == null) {
				// The first touch creates the tutorial sub-scene and parents its panels under the
				// Center anchor.
				tutorial = AddNewSubScene<SubSceneTutorial>();
				tutorial.PanelAnchor = GetAnchor(UIAnchor.Side.Center);
			}
			SwitchSubScene("tutorial", false);
		}

		public bool IsInTutorial() {
			// False once the player has finished the tutorial or when no tutorial sub-scene
			// exists. An existing but inactive sub-scene still counts as in tutorial.
			if (SingletonBase<Player>.Instance.PlayerCommonInfo.TutorialFinish) {
				return false;
			}
			SubSceneTutorial tutorial = GetSubScene<SubSceneTutorial>();
			if (tutorial == null) {
				return false;
			}
			return true;
		}

		public void DoSpecificTutorial(TutorialStep step) {
			SubSceneTutorial tutorial = GetSubScene<SubSceneTutorial>();
			// Expects the tutorial sub-scene to exist already. It is switched to only when not
			// active.
			if (!tutorial.IsActive) {
				SwitchSubScene("tutorial", false);
			}
			Tutorial.DoSpecificTutorial(step);
		}

		public void CloseTutorial() {
			CloseSubScene("tutorial");
		}

		#endregion

		#region scene update

		private void OnSceneUpdateDo() {
			// Polls InputKey once per frame, creating it on the first frame.
			InputKey.OnListener();
		}

		#endregion
	}
}
