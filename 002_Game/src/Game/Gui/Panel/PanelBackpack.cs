/*
 * Hosts the backpack's tabbed sub panels and sequences switching between them. A toggle change
 * starts CoChangeTab. That coroutine runs the current sub panel's exit handshake and tweens, loads
 * the target sub panel on first use, then runs its enter handshake, keeping tabs disabled
 * throughout. Events from loaded sub panels are re-dispatched on this panel's own Event
 * dispatcher. The home button and Esc switch to the "no tab" index and then dispatch BACK_HOME.
 * Player and SceneGlobal must be set before the first enable: Init only hooks Esc if SceneGlobal
 * exists, and sub panels copy both values.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Play;
using Game.Scene.SubScene;
using UnityEngine;

namespace Game.Gui.Panel
{
	/// <summary>
	/// 背包界面
	/// </summary>
	public sealed class PanelBackpack : PanelBase
	{
		[System.Serializable]
		public class TabInfo
		{
			[HideInInspector]
			public string lblText;
			[HideInInspector]
			public Backpack.BPSubPanelBase subPanel;
			[HideInInspector]
			public string subPanelName;
			public UIToggle btn;
		}

		/// <summary>
		/// Target index meaning "leave all tabs"; it also triggers this panel's own Exit tween.
		/// </summary>
		private const int FOCUS_EXIT_TAB = -1;

		[SerializeField]
		private TabInfo[] tabs;
		[SerializeField]
		private UIButton homeBtn;		// 退出按钮
		[SerializeField]
		private UILabel tabName;		// 标签名

		private EventDispatcher<PanelBackpackEvent> _event;
		private Player _player;
		private SceneGlobal _sceneGlobal;
		/// <summary>
		/// Tab index to the sub panel name loaded on first focus. A tab without an entry can only
		/// show a sub panel assigned directly.
		/// </summary>
		private readonly Dictionary<int, string> SUB_PANEL_NAME = new Dictionary<int, string>
		{
			{ 0, "panel_backpack_sub_equipment" },
			{ 1, "panel_backpack_sub_battleaid" },
			{ 2, "panel_backpack_sub_item" },
		};

		/// <summary>
		/// -1 means no tab is focused yet. CoChangeTab skips a switch to the index already held, so
		/// the first focus always runs.
		/// </summary>
		private int _curTabIdx = -1;
		private Dictionary<string, int> _tabLayerName;
		private Dictionary<Backpack.TweenGroup, UIPlayTween> _playTwns;
		private bool _initDone;
		private bool _isTweenGroupPlaying;		// TabExit(subPanel_tabs_exit)动效是否播放中
		private bool _tabEnabled;

		/// <summary>
		/// Default size only; Unity replaces it with the serialized array.
		/// </summary>
		public PanelBackpack()
		{
			this.tabs = new TabInfo[3];
		}

		/// <summary>事件对象</summary>
		public EventDispatcher<PanelBackpackEvent> Event
		{
			get
			{
				if (this._event == null)
				{
					this._event = new EventDispatcher<PanelBackpackEvent>();
				}
				return this._event;
			}
			set
			{
				this._event = value;
			}
		}

		/// <summary>玩家对象</summary>
		public Player Player { set { this._player = value; } }

		/// <summary>全局场景对象</summary>
		public SceneGlobal SceneGlobal { set { this._sceneGlobal = value; } }

		/// <summary>
		/// 是否播放动效中
		/// 子面板 和 PanelBackpack 都为false 才算结束
		/// </summary>
		private bool IsTweenGroupPlaying
		{
			// Also reports true while there is no current sub panel or tabs are disabled, so Esc
			// is ignored during any tab switch and before the first one completes.
			get
			{
				bool isSubTweening = false;
				Backpack.BPSubPanelBase subPanel = null;
				if (this._curTabIdx >= 0 && this._curTabIdx < this.tabs.Length)
				{
					subPanel = this.tabs[this._curTabIdx].subPanel;
				}
				if (subPanel == null || !this._tabEnabled)
				{
					isSubTweening = true;
				}
				else
				{
					isSubTweening = subPanel.IsTweenGroupPlaying;
				}
				return this._isTweenGroupPlaying || isSubTweening;
			}
			set
			{
				this._isTweenGroupPlaying = value;
			}
		}

		#region 基类的实现
		protected override void OnPanelAwake() { }
		protected override void OnPanelStart() { }
		protected override void OnPanelUpdate() { }

		/// <summary>
		/// Init runs once per lifetime. InitUI reruns on each enable, but only after the panel has
		/// a scene parent.
		/// </summary>
		protected override void OnPanelEnable()
		{
			if (!this._initDone)
			{
				Init();
			}

			if (this.SceneParent != null)
			{
				InitUI();
			}
		}

		protected override void OnPanelDisable() { }

		protected override void OnPanelDestroy()
		{
			UnInit();
		}

		protected override void OnParentSetted() { }
		#endregion

		#region 初始化
		void Init()
		{
			if (this._initDone)
			{
				return;
			}
			this._initDone = true;

			this._tabLayerName = new Dictionary<string, int>();		// 标签名 对应 的 标签也索引
			for (int i = 0; i < tabs.Length; i++)
			{
				// Button GameObject names are the lookup keys for OnTabBtnChange, so they must be
				// unique; Dictionary.Add throws on a duplicate.
				this._tabLayerName.Add(tabs[i].btn.gameObject.name, i);
				UILabel lbl = tabs[i].btn.GetComponentInChildren<UILabel>();
				tabs[i].lblText = lbl.text;

				if (SUB_PANEL_NAME.ContainsKey(i))
				{
					tabs[i].subPanelName = SUB_PANEL_NAME[i];
				}
			}

			for (int i = 0; i < tabs.Length; i++)
			{
				EventDelegate.Add(this.tabs[i].btn.gameObject.GetComponent<UIToggle>().onChange, OnTabBtnChange);
			}

			// 在这获取子组件时 为了性能必须 设置 includeInactive == true
			// 防止一些激活的游戏对象里面包含有未激活的游戏对象
			// 默认子组件激活 所以 需要禁止动效组件 否则游戏对象激活就会播放一次动效
			UITweener[] twns = this.GetComponentsInChildren<UITweener>(true);
			for (int i = 0; i < twns.Length; i++)
			{
				if (twns[i].tweenGroup == (int)Backpack.TweenGroup.None)
				{
					continue;
				}
				twns[i].enabled = false;
			}
			// Two UIPlayTween components drive the Enter and Exit groups on the direct child
			// "topitem", which must exist or Find returns null. resetOnPlay restarts the tweens
			// from their start each time.
			this._playTwns = new Dictionary<Backpack.TweenGroup, UIPlayTween>();
			this._playTwns.Add(Backpack.TweenGroup.Enter, this.gameObject.AddComponent<UIPlayTween>());
			this._playTwns.Add(Backpack.TweenGroup.Exit, this.gameObject.AddComponent<UIPlayTween>());
			foreach (Backpack.TweenGroup tweenGroup in this._playTwns.Keys)
			{
				UIPlayTween tween = this._playTwns[tweenGroup];
				tween.tweenTarget = this.transform.Find("topitem").gameObject;
				tween.includeChildren = true;
				tween.tweenGroup = (int)tweenGroup;
				tween.resetOnPlay = true;
			}

            homeBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnHomeBtnClick;

			// The Esc listener is only added if SceneGlobal was set before this first enable.
			if (this._sceneGlobal != null)
			{
				this._sceneGlobal.Event.AddListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
			}
		}
		void UnInit()
		{
			if (this._initDone)
			{
				this._curTabIdx = -1;
				this._tabLayerName.Clear();
				this._tabLayerName = null;
				this._playTwns.Clear();
				this._playTwns = null;
				this._initDone = false;
			}
			// Clearing Event is harmless because the getter recreates an empty dispatcher on next
			// access.
			this.Event = null;
			this.Player = null;

			if (this._sceneGlobal != null)
			{
				this._sceneGlobal.Event.RemoveListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
			}
			this._sceneGlobal = null;
		}

		void SubPanelEventListener(
			int tabIdx,
			bool listen
		)
		{
			Backpack.BPSubPanelBase subPanel = this.tabs[tabIdx].subPanel;
			if (subPanel == null)
			{
				return;
			}

			// Picks AddListener or RemoveListener as a delegate so one list of registrations
			// serves both subscribing and unsubscribing.
			System.Action<int, System.Action<PanelBackpackEvent>> subPanelEventListener = subPanel.Event.AddListener;
			if (!listen)
			{
				subPanelEventListener = subPanel.Event.RemoveListener;
			}

			switch (tabIdx)
			{
				case 0:
					// SWITCH_REFINE goes through OnExitCurrTab, so the equipment tab is exited
					// before the event is forwarded. The other events are forwarded at once.
					subPanelEventListener(PanelBackpackEvent.SWITCH_REFINE, OnExitCurrTab);		// 退出当前标签

					subPanelEventListener(PanelBackpackEvent.EQUIPMENT_CARRY_CHANGE, OnReceiveEvent);
					subPanelEventListener(PanelBackpackEvent.EQUIPMENT_LOCK_CHANGE, OnReceiveEvent);
					subPanelEventListener(PanelBackpackEvent.EQUIPMENT_THROW_TRASH, OnReceiveEvent);
					subPanelEventListener(PanelBackpackEvent.EQUIPMENT_PUSH_BUFFER, OnReceiveEvent);
					break;
				case 1:
					subPanelEventListener(PanelBackpackEvent.BATTLEAID_CARRY_CHANGE, OnReceiveEvent);
					subPanelEventListener(PanelBackpackEvent.BATTLEAID_PUSH_BUFFER, OnReceiveEvent);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Resets each toggle to its startsActive state, hands Player and SceneGlobal to any loaded
		/// sub panels, focuses the toggles that end up on, and plays the Enter tween.
		/// </summary>
		void InitUI()
		{
			if (this.tabs.Length <= 0)
			{
				return;
			}

			for (int i = 0; i < this.tabs.Length; i++)
			{
				// Allowing "none" briefly lets a grouped toggle be turned off during the reset.
				// Restoring it keeps one tab always selected afterwards.
				this.tabs[i].btn.optionCanBeNone = true;
				this.tabs[i].btn.value = this.tabs[i].btn.startsActive;
				this.tabs[i].btn.optionCanBeNone = false;

				// 对子面板进行初始化设置
				if (this.tabs[i].subPanel != null)
				{
					this.tabs[i].subPanel.Player = this._player;
					this.tabs[i].subPanel.SceneGlobal = this._sceneGlobal;
				}

				// 聚焦 默认标签
				if (this.tabs[i].btn.value)
				{
					FocusTab(i);
				}
			}

			PlayTweenGroup(Backpack.TweenGroup.Enter);
		}
		#endregion

		#region UI有关
		/// <summary>
		/// 允许标签页
		/// </summary>
		/// <param name="enabled">状态</param>
		void EnableTab(bool enabled)
		{
			for (int i = 0; i < this.tabs.Length; i++)
			{
				this.tabs[i].btn.enabled = enabled;		// 启用 | 禁用 UIToggle组件
			}

			// 启用 | 禁用 全局对象
			if (this._sceneGlobal != null)
			{
				this._sceneGlobal.SetColliderEnable(!enabled);
			}

			this._tabEnabled = enabled;
		}
		/// <summary>
		/// 聚焦标签页
		/// </summary>
		/// <param name="tabIdx">标签序号</param>
		void FocusTab(int tabIdx)
		{
			StartCoroutine(CoChangeTab(tabIdx));
		}
		#endregion

		#region 协程
		/// <summary>
		/// Exit and enter both follow a handshake: call BeforeExit or BeforeEnter, poll state every
		/// frame until ReadyToExit or ReadyToEnter, play the group tween, wait for it to end, then
		/// call Exit or Enter.
		/// </summary>
		IEnumerator CoChangeTab(int tabIdx)
		{
			if (this._curTabIdx == tabIdx)
			{
				yield break;
			}
			EnableTab(false);		// 禁用标签 UIToggle | topitem 碰撞器（防止 Exit 时 TopItem 动效按钮还能按下子面板退出动效结束时启用UIToggle和TopItem碰撞器）

			Backpack.BPSubPanelBase currSubPanel = null;
			if (this._curTabIdx >= 0 && this._curTabIdx < this.tabs.Length)
			{
				currSubPanel = this.tabs[this._curTabIdx].subPanel;
			}

			if (currSubPanel != null)
			{
				// 在子面板 退出前
				currSubPanel.BeforeExit();

				// 等待子面板状态可退出
				while (currSubPanel.state != Backpack.BPSubPanelBase.State.ReadyToExit)
				{
					yield return null;
				}

				// Only leaving all tabs plays the outer Exit tween, alongside the sub panel's own
				// exit tween.
				if (tabIdx == FOCUS_EXIT_TAB)
				{
					PlayTweenGroup(Backpack.TweenGroup.Exit);
				}

				// 子面板动效 退出动效
				currSubPanel.PlayTweenGroup(Backpack.TweenGroup.Exit);

				// 等待子面板退出动效完毕
				while (currSubPanel.IsTweenGroupPlaying)
				{
					yield return null;
				}
				currSubPanel.Exit();
				currSubPanel = null;
			}

			if (tabIdx >= 0 && tabIdx < this.tabs.Length)
			{
				currSubPanel = this.tabs[tabIdx].subPanel;
				SubSceneBackpack sceneBackpack = this.SceneParent as SubSceneBackpack;

				// First focus of a tab: the sub panel is loaded under the backpack scene's
				// PanelAnchor, waited on frame by frame, and registered in tabs so later switches
				// reuse it.
				if (currSubPanel == null && !string.IsNullOrEmpty(this.tabs[tabIdx].subPanelName))
				{
					LoadPanelRequest req = SingletonBase<PanelManager>.Instance.LoadPanel(
						this.tabs[tabIdx].subPanelName, sceneBackpack.PanelAnchor.transform
					);
					while (!req.IsDone)
					{
						yield return null;
					}

					if (req.PanelException != null)
					{
						TitanUtil.Log.Error("{0}", req.PanelException.ToString());
						yield break;
					}
					
					currSubPanel = this.tabs[tabIdx].subPanel = req.Panel as Backpack.BPSubPanelBase;

					if (this.tabs[tabIdx].subPanel != null)
					{
						// 初始化传入子面板的数据
						this.tabs[tabIdx].subPanel.Player = this._player;
						this.tabs[tabIdx].subPanel.SceneGlobal = this._sceneGlobal;

						// 初始默认隐藏子面板活动区域
						this.tabs[tabIdx].subPanel.SetActive(false);

						// 子面板事件监听
						SubPanelEventListener(tabIdx, true);
					}
				}
			}

			if (currSubPanel != null)
			{
				// 在子面板 进入前
				currSubPanel.BeforeEnter();
				while (currSubPanel.state != Backpack.BPSubPanelBase.State.ReadyToEnter)
				{
					yield return null;
				}
				currSubPanel.Enter();

				// 子面板动效 进入动效
				currSubPanel.PlayTweenGroup(Backpack.TweenGroup.Enter);

				// 等待子面板进入动效完毕
				while (currSubPanel.IsTweenGroupPlaying)
				{
					yield return null;
				}
				currSubPanel = null;

				this.tabName.text = this.tabs[tabIdx].lblText;
			}

			// Reached with -1 after a home or Esc exit, leaving no focused tab. Re-enabling tabs
			// also resets the flag checked by IsTweenGroupPlaying.
			this._curTabIdx = tabIdx;
			EnableTab(true);
		}
		#endregion

		/// <summary>
		/// 播放动效组
		/// </summary>
		/// <param name="tweenGroup">希望播放的动效组id</param>
		/// <param name="forward">希望动效播放的顺序</param>
		/// <param name="callback">动效播放完回调</param>
		void PlayTweenGroup(Backpack.TweenGroup tweenGroup, bool forward = true, System.Action callback = null)
		{
			if (!this._playTwns.ContainsKey(tweenGroup))
			{
				TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", tweenGroup);
				return;
			}

			UIPlayTween playTween = this._playTwns[tweenGroup];
			// The third argument adds the finish handler as one-shot, so repeated plays do not
			// stack handlers. The flag is set before Play so the handler's reset comes after it.
			EventDelegate.Add(playTween.onFinished,
				delegate {
					if (callback != null)
					{
						callback();
					}
					IsTweenGroupPlaying = false;
				}
			, true);
			IsTweenGroupPlaying = true;
			playTween.Play(forward);
		}

		#region 在控制器接收事件
		void OnTabBtnChange()
		{
			// Unchecking a toggle also fires onChange. Only the toggle turning on in group 1
			// triggers a focus, so each switch starts once.
			if (UIToggle.current.group != 1 || !UIToggle.current.value)
			{
				return;
			}

			if (this._tabLayerName.ContainsKey(UIToggle.current.name))
			{
				FocusTab(this._tabLayerName[UIToggle.current.name]);
			}
		}

        void OnHomeBtnClick(GameObject go)
        {
            OnExitCurrTab(null);
        }

		void OnExitCurrTab(PanelBackpackEvent evt)
		{
			StartCoroutine(CoExitCurrTab(evt));
		}

		/// <summary>
		/// Steps the aggregator's enumerator, yielding once per step, so the code below runs only
		/// after the exit sequence finishes.
		/// </summary>
		IEnumerator CoExitCurrTab(PanelBackpackEvent evt)
		{
			// 让装备子面板聚焦 退出标签
			CoroutineAggregator aggregator = new CoroutineAggregator();
			aggregator.AddCoroutine(CoChangeTab(FOCUS_EXIT_TAB));
			IEnumerator iter = aggregator.ExecuteAll();
			while (iter.MoveNext())
			{
				yield return null;
			}

			// A null event comes from the home button or Esc and means go home. Otherwise the sub
			// panel's original event, such as SWITCH_REFINE, is forwarded now that its tab has
			// exited.
			if (evt == null)
			{
				this.Event.Dispatch(PanelBackpackEvent.BACK_HOME, new PanelBackpackEvent(null));
			}
			else
			{
				OnReceiveEvent(evt);
			}
		}

		/// <summary>
		/// Tab标签页下子面板 会根据 背包面板事件分发器发过来的消息 自行处理
		/// 比如从 装备标签下 跳转到 强化标签下 由于 装备子面板没有 强化功能 为了增强用户体验 ...
		/// </summary>
		/// <param name="evt">可供子面板自行解析的事件对象</param>
		void OnReceiveEvent(PanelBackpackEvent evt)
		{
			this.Event.Dispatch(evt.EventType, evt);
		}

		#region KEY事件
		/// <summary>
		/// Ignored while the panel is inactive or any tween or tab switch is in progress.
		/// </summary>
		void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}

			if (this.IsTweenGroupPlaying)
			{
				return;
			}

			Backpack.BPSubPanelBase subPanel = null;
			if (this._curTabIdx >= 0 && this._curTabIdx < this.tabs.Length)
			{
				subPanel = this.tabs[this._curTabIdx].subPanel;
			}

			this._sceneGlobal.InputKey.Lock = true;
			// With no focused sub panel, Esc always goes home. Otherwise the sub panel's
			// EnabledBackHome decides.
			if (subPanel == null || subPanel.EnabledBackHome)
			{
				OnHomeBtnClick(null);
			}
			this._sceneGlobal.InputKey.Lock = false;
		}
		#endregion
		#endregion
	}
}
