/*
 * Shows one job's details in a popup and reports button presses to its owner through an event
 * dispatcher instead of acting on them. Each enable runs one-time setup of click listeners and
 * tween players, then plays an enter tween. SetJobData copies a JobData into the labels and
 * decides which buttons appear. Receive, refresh and abort clicks are forwarded at once, but close
 * first plays the leave tween and dispatches its event only when that tween ends. Two flags shared
 * by the click handlers and the tween callbacks drop clicks while either tween is running.
 */
using System;
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using UnityEngine;

namespace Game.Gui.Panel
{
	/// <summary>
	/// Event payload for the job panel; every dispatch in this panel uses the empty constructor, so
	/// Value stays null for these events.
	/// </summary>
	public sealed class PanelJobEvent : EventBase
	{
		private object _value;

		public PanelJobEvent()
		{
		}

		public PanelJobEvent(object value)
		{
			_value = value;
		}

		public object Value
		{
			get { return _value; }
		}
	}

	public class PanelJob : PanelBase
	{
		[SerializeField] private UILabel _titleLabel;
		[SerializeField] private UILabel _timeLabel;
		[SerializeField] private UILabel _conditionLabel;
		[SerializeField] private UILabel _countLabel;
		[SerializeField] private UILabel _attrLabel;
		[SerializeField] private UILabel _rewardLabel;

		[SerializeField] private UIButton _receiveButton;
		[SerializeField] private UIButton _refreshButton;
		[SerializeField] private UIButton _abortButton;
		[SerializeField] private UIButton _closeButton;

		[SerializeField] private GameObject _completeIcon;

		private bool _isInitDone;
		/// <summary>
		/// _isEntering and _isLeaving are set when a tween starts and cleared in its finish
		/// callback; every click handler checks both.
		/// </summary>
		private bool _isEntering;
		private bool _isLeaving;

		/// <summary>
		/// Holds one UIPlayTween per TweenGroup, created by Init on this object and driving the
		/// matching child tweeners.
		/// </summary>
		private Dictionary<TweenGroup, UIPlayTween> _uiPlayTween;

		private JobData _jobData;

		private enum TweenGroup
		{
			/// <summary>
			/// These values are matched against UITweener.tweenGroup in the child hierarchy, so the
			/// tweens must use the same group numbers.
			/// </summary>
			Enter = 1,
			Leave = 2
		}

		public EventDispatcher<PanelJobEvent> Event { get; private set; }

		protected override void OnPanelAwake()
		{
			_isInitDone = false;
			Event = new EventDispatcher<PanelJobEvent>();
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{
			// Init runs once per panel lifetime; the enter tween plays on every enable.
			Init();
			PanelEnter();
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelDestroy()
		{
			if (GameRuntime.IsShuttingDown)
			{
				return;
			}

			UnInit();
		}

		public void SetJobData(JobData jobData)
		{
			_jobData = jobData;

			SetJobInfo();
		}

		//-------------------------------------------------------------------------------------------------
		// Button click handle
		//-------------------------------------------------------------------------------------------------

		private void ReceiveButtonOnClick(GameObject go)
		{
			if (_isEntering || _isLeaving)
			{
				return;
			}

			Event.Dispatch(PanelJobEventType.RECEIVE_ON_CLICK, new PanelJobEvent());
		}

		private void RefreshButtonOnClick(GameObject go)
		{
			if (_isEntering || _isLeaving)
			{
				return;
			}

			Event.Dispatch(PanelJobEventType.REFRESH_ON_CLICK, new PanelJobEvent());
		}

		private void AbortButtonOnClick(GameObject go)
		{
			if (_isEntering || _isLeaving)
			{
				return;
			}

			Event.Dispatch(PanelJobEventType.ABORT_ON_CLICK, new PanelJobEvent());
		}

		private void CloseButtonOnClick(GameObject go)
		{
			if (_isEntering || _isLeaving)
			{
				return;
			}

			// Close dispatches nothing here; CLOSE_ON_CLICK is sent from the leave tween's finish
			// callback.
			PanelLeave();
		}

		//-------------------------------------------------------------------------------------------------
		// Init handle
		//-------------------------------------------------------------------------------------------------

		private void Init()
		{
			if (_isInitDone)
			{
				return;
			}

			_receiveButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = ReceiveButtonOnClick;
			_refreshButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = RefreshButtonOnClick;
			_abortButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = AbortButtonOnClick;
			_closeButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = CloseButtonOnClick;

			var uitweener = GetComponentsInChildren<UITweener>();
			foreach (var t in uitweener)
			{
				// Tweeners in the Enter or Leave group are disabled so they don't play on their
				// own; the UIPlayTween objects added below start them.
				if (Enum.IsDefined(typeof(TweenGroup), t.tweenGroup))
				{
					t.enabled = false;
				}
			}

			_uiPlayTween = new Dictionary<TweenGroup, UIPlayTween>();
			foreach (TweenGroup group in System.Enum.GetValues(typeof(TweenGroup)))
			{
				// Each group gets its own UIPlayTween on the panel object, and includeChildren
				// lets it drive tweeners anywhere beneath it.
				_uiPlayTween.Add(group, gameObject.AddComponent<UIPlayTween>());
			}

			foreach (TweenGroup group in _uiPlayTween.Keys)
			{
				var uiPlayTween = _uiPlayTween[group];
				uiPlayTween.includeChildren = true;
				uiPlayTween.tweenGroup = (int) group;
				uiPlayTween.resetOnPlay = true;
			}

			// Because a fresh JobData is assigned here, the field keeps only data passed to
			// SetJobData after the first enable.
			_jobData = new JobData();

			_completeIcon.SetActive(false);

			_isInitDone = true;
		}

		private void UnInit()
		{
			Event = null;

			if (_uiPlayTween != null)
			{
				_uiPlayTween.Clear();
			}
		}

		public class JobData
		{
			public int id;
			public string title;
			public string time;
			public string condition;
			public string count;
			public string attr;
			public string reward;
			public bool abortable;
			public bool refreshable;
			public bool complete;
		}

		//-------------------------------------------------------------------------------------------------
		// SetInfo handle
		//-------------------------------------------------------------------------------------------------

		private void SetJobInfo()
		{
			_titleLabel.text = _jobData.title;

			_timeLabel.text = _jobData.time;
			_conditionLabel.text = _jobData.condition;
			_countLabel.text = _jobData.count;
			_attrLabel.text = _jobData.attr;
			_rewardLabel.text = _jobData.reward;

			// The buttons form two sets: receive and refresh show when refreshable, and abort
			// shows otherwise. For example, refreshable true with id 0 shows receive and a
			// disabled refresh and hides abort, while refreshable false with abortable false shows
			// only a disabled abort.
			_receiveButton.gameObject.SetActive(_jobData.refreshable);
			_refreshButton.gameObject.SetActive(_jobData.refreshable);
			_refreshButton.isEnabled = !(_jobData.id == 0);
			_abortButton.gameObject.SetActive(!_jobData.refreshable);
			_abortButton.isEnabled = _jobData.abortable;

			_completeIcon.gameObject.SetActive(_jobData.complete);
		}

		//-------------------------------------------------------------------------------------------------
		// Tween handle
		//-------------------------------------------------------------------------------------------------

		private void PanelEnter()
		{
			_isEntering = true;
			transform.localScale = Vector3.one;

			// Runs when the enter tween finishes and lets clicks through again.
			System.Action action = () => { _isEntering = false; };

			PlayTweenGroup(TweenGroup.Enter, true, action);
		}

		private void PanelLeave()
		{
			_isLeaving = true;

			System.Action action = () =>
			{
				_isLeaving = false;
				Event.Dispatch(PanelJobEventType.CLOSE_ON_CLICK, new PanelJobEvent());
			};

			PlayTweenGroup(TweenGroup.Leave, true, action);
		}

		private void PlayTweenGroup(TweenGroup group, bool forward, System.Action cb)
		{
			// If the group is missing, only a warning is logged and cb is not called.
			if (!_uiPlayTween.ContainsKey(group))
			{
				TitanUtil.Log.Warn("Unknown tween group to play {0}", group);
				return;
			}

			var uiTw = _uiPlayTween[group];
			// The last argument makes NGUI remove the finish callback after it fires once, so
			// repeated plays don't stack callbacks.
			EventDelegate.Add(
				uiTw.onFinished,
				() =>
				{
					if (cb != null)
					{
						cb();
					}
				},
				true);
			uiTw.Play(forward);
		}
	}
}
