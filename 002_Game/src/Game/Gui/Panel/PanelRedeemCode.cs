/*
 * Shows either a generate button or a generated redeem code with its expiry date and a live
 * cooldown countdown. It switches layouts through tween groups whose UIPlayTween components are
 * collected in Awake. Clicks, the end of each tween group and the countdown reaching zero are all
 * reported through Event. The cooldown is held in whole seconds, counted down by a one-second
 * coroutine and corrected through OnApplicationPause for time spent paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Play.Naming;

namespace Game.Gui.Panel
{
	public sealed class PanelRedeemCode : PanelBase
	{
		#region Inspector Fields
		[SerializeField] private UIButton _homeButton;
		[SerializeField] private UILabel _accLabel;
		[SerializeField] private GameObject _generateButtonGroup;
		[SerializeField] private UIButton _generateButton;
		[SerializeField] private GameObject _codeGroup;
		[SerializeField] private UILabel _codeLabel;
		[SerializeField] private UILabel _codeExpireYearLabel;
		[SerializeField] private UILabel _codeExpireMonthLabel;
		[SerializeField] private UILabel _codeExpireDayLabel;
		[SerializeField] private UILabel _codeExpireHourLabel;
		[SerializeField] private UILabel _codeExpireMinLabel;
		[SerializeField] private UILabel _codeCooldownHourLabel;
		[SerializeField] private UILabel _codeCooldownMinLabel;
		[SerializeField] private UILabel _codeCooldownSecLabel;
		#endregion
		
		#region Data Fields
		/// <summary>
		/// Maps an NGUI tween group number to the first UIPlayTween found for it under this panel;
		/// later duplicates are skipped with a warning.
		/// </summary>
		private Dictionary<int, UIPlayTween> _tweens;
		#endregion

		#region Logic Fields
		/// <summary>
		/// The realtimeSinceStartup value captured when the app pauses; on resume the elapsed
		/// seconds are taken off _cooldown.
		/// </summary>
		private float _realtimeBeforePause;
		/// <summary>
		/// Remaining cooldown in seconds; it can go below zero, which RefreshCooldown shows as
		/// zero.
		/// </summary>
		private int _cooldown;
		#endregion

		#region Public Properties
		public UIButton GenerateButton
		{
			get
			{
				return _generateButton;
			}
			set
			{
				_generateButton = value;
			}
		}
		
		public EventDispatcher<PanelRedeemCodeEvent>	Event
        {
            get;
            private set;
        }
		#endregion
		
		#region Public Methods
		public void SetAcc(string acc)
		{
			_accLabel.text = acc;
		}
		
		public void SetRedeemCode(string code)
		{
			_codeLabel.text = code;
		}
		
		/// <summary>
		/// Expiry is local time now plus lifetime seconds. Example: 5400 at 10:20 shows hour 11 and
		/// minute 50 on the same date; minutes are not zero-padded, so 11:05 shows minute 5.
		/// </summary>
		public void SetRedeemCodeLifetime(int lifetime)
		{
			DateTime expireDate = DateTime.Now.Add(TimeSpan.FromSeconds(lifetime));
			_codeExpireYearLabel.text = expireDate.Year.ToString();
			_codeExpireMonthLabel.text = expireDate.Month.ToString();
			_codeExpireDayLabel.text = expireDate.Day.ToString();
			_codeExpireHourLabel.text = expireDate.Hour.ToString();
			_codeExpireMinLabel.text = expireDate.Minute.ToString();
		}
		
		public void SetRedeemCodeCooldown(int cooldown)
		{
			_cooldown = cooldown;
			StartRefreshCooldownCoroutine();
		}
		
		/// <summary>
		/// Group visibility is switched before the tween plays. Transiting shows the code group
		/// exactly as InitLayout2 does, and a group with no UIPlayTween changes nothing.
		/// </summary>
		public void PlayTweenGroup(PanelRedeemCodeTweenGroup group, bool forward = true)
		{
			int groupCast = (int)group;
			if (!_tweens.ContainsKey(groupCast))
			{
				TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", groupCast);
				return;
			}

			switch(group)
			{
			case PanelRedeemCodeTweenGroup.InitLayout1:
				_generateButtonGroup.SetActive(true);
				_codeGroup.SetActive(false);
				break;
			case PanelRedeemCodeTweenGroup.InitLayout2:
				_generateButtonGroup.SetActive(false);
				_codeGroup.SetActive(true);
				break;
			case PanelRedeemCodeTweenGroup.Transiting:
				_generateButtonGroup.SetActive(false);
				_codeGroup.SetActive(true);
				break;
			}
			
			_tweens[groupCast].Play(forward);
		}
		
		/// <summary>
		/// Returns to the generate layout and stops any running countdown; OnPanelAwake also calls
		/// it before the tween table exists.
		/// </summary>
		public void Reset()
		{
			_generateButtonGroup.SetActive(true);
			_generateButton.isEnabled = true;
			_codeGroup.SetActive(false);
			StopRefreshCooldownCoroutine();
		}
		#endregion
		
		#region Panel Life Cycle Methods
		protected override void OnPanelAwake()
		{
			Reset();
			Event = new EventDispatcher<PanelRedeemCodeEvent>();
			_realtimeBeforePause = 0;
			_cooldown = 0;

			_homeButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickHomeButton;
			_generateButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickGenerateButton;
			
			_tweens = new Dictionary<int, UIPlayTween>();
			UIPlayTween[] findUIPlayTweens = gameObject.GetComponentsInChildren<UIPlayTween>();
			for (int i = 0; i < findUIPlayTweens.Length; ++i)
			{
				UIPlayTween uiPlayTween = findUIPlayTweens[i];
				if (_tweens.ContainsKey(uiPlayTween.tweenGroup))
				{
					TitanUtil.Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", uiPlayTween.tweenGroup);
					continue;
				}
				
				_tweens[uiPlayTween.tweenGroup] = uiPlayTween;
				// NGUI binds this delegate by method name through reflection, so renaming
				// OnPlayTweenGroupFinished stops the finish events; parameters[0] fixes the group
				// number passed to it.
				EventDelegate eventDelegate = new EventDelegate(this, "OnPlayTweenGroupFinished");
				eventDelegate.parameters[0] = new EventDelegate.Parameter(uiPlayTween.tweenGroup);
				EventDelegate.Add(uiPlayTween.onFinished, eventDelegate);
			}
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelDestroy()
		{
			_tweens.Clear();
			_tweens = null;
		}
		#endregion
		
		#region Private Methods
		private static DateTime ToEpochDate(int epochTime)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(epochTime);
		}
		
		/// <summary>
		/// Unity calls this on pause and on resume. Example: paused at 100.0 s and resumed at 190.7
		/// s, the cooldown drops by 90 because the fraction is truncated.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus == false)
			{
				_cooldown -= (int)(Time.realtimeSinceStartup - _realtimeBeforePause);
				RefreshCooldown();
			}
			else
			{
				_realtimeBeforePause = Time.realtimeSinceStartup;
			}
		}
		#endregion

		#region Private Methods
		private void StartRefreshCooldownCoroutine()
		{
			// Stopping first keeps only one countdown running, so a second SetRedeemCodeCooldown
			// restarts the count instead of doubling its rate.
			StopRefreshCooldownCoroutine();
			_refreshCooldownCoroutine = RefreshCooldownCoroutine();
			StartCoroutine(_refreshCooldownCoroutine);
		}
		
		private void StopRefreshCooldownCoroutine()
		{
			if (_refreshCooldownCoroutine != null)
			{
				StopCoroutine(_refreshCooldownCoroutine);
			}
		}
		
		private IEnumerator _refreshCooldownCoroutine;
		private IEnumerator RefreshCooldownCoroutine()
		{
			// Labels are refreshed before each wait and the count is checked after it. Example: a
			// cooldown of 3 shows 3, 2 and 1, and OnTimeout is dispatched after the third wait
			// without another refresh.
			int interval = 1; // second
			while (true)
			{
				RefreshCooldown();
				yield return new WaitForSeconds(interval);
				_cooldown -= interval;
				if (_cooldown <= 0)
				{
					Event.Dispatch ((int)PanelRedeemCodeEvent.EventType.OnTimeout, new PanelRedeemCodeEvent());
					yield break;
				}
				continue;
			}
		}
		#endregion

		#region Event Handlers
		private void RefreshCooldown()
		{
			// The labels show the span's Hours, Minutes and Seconds components; example: 3725
			// seconds shows 1, 2 and 5.
			TimeSpan cooldown = TimeSpan.FromSeconds(_cooldown);
			if (cooldown.TotalSeconds <= 0)
			{
				cooldown = TimeSpan.FromSeconds(0);
			}
			_codeCooldownHourLabel.text = cooldown.Hours.ToString();
			_codeCooldownMinLabel.text = cooldown.Minutes.ToString();
			_codeCooldownSecLabel.text = cooldown.Seconds.ToString();
		}
		
		/// <summary>
		/// Wraps the group number so listeners can tell which layout tween ended.
		/// </summary>
		private void OnPlayTweenGroupFinished(int group)
		{
			PlayTweenGroupFinishedEventArgs eventArgs = new PlayTweenGroupFinishedEventArgs();
			eventArgs.Group = group;
			Event.Dispatch((int)PanelRedeemCodeEvent.EventType.TweenGroupFinished, new PanelRedeemCodeEvent(eventArgs));
		}
		
		private void OnClickHomeButton(GameObject button)
		{
			Event.Dispatch((int)PanelRedeemCodeEvent.EventType.Home, new PanelRedeemCodeEvent());
		}
		
		private void OnClickGenerateButton(GameObject button)
		{
			Event.Dispatch((int)PanelRedeemCodeEvent.EventType.GenerateRedeemCode, new PanelRedeemCodeEvent());
		}
		#endregion
	}

	public sealed class PanelRedeemCodeEvent : EventBase
	{
		public enum EventType
		{
			Home = 1,
			GenerateRedeemCode = 2,
			OnTimeout = 3,
			TweenGroupFinished = 4,
		}
		
		/// <summary>
		/// EventArgs is null for every event type except TweenGroupFinished, which passes a
		/// PlayTweenGroupFinishedEventArgs.
		/// </summary>
		public PanelRedeemCodeEvent(object eventArgs = null)
		{
			EventArgs = eventArgs;
		}
		
		public object EventArgs { private set; get; }
	}
	
	public class PlayTweenGroupFinishedEventArgs
	{
		public int Group { get; set; }
	}
}
