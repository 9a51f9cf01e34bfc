/*
 * Runs the ending screen: the menu summary, the reward totals, the staff list and the ending
 * transitions. Each phase is started by pointing one shared UIPlayTween at a tween group and
 * playing it forward. One-shot finish callbacks set flags, and a loading flow can poll those flags
 * through WaitFlyedIn, WaitFlyedOut and RunDone. The skip menu button moves through the phases: it
 * speeds up the menu, dispatches event 1, speeds up the reward counts, then dispatches event 3.
 * The staff list dispatches event 2 when its tween ends. OnPanelAwake must run before any other
 * call because it creates _playTween, Event and the atlas controllers, and OpenEndingTransitions
 * must come before DoEndingShow or DoFlyOut so that _showIdx is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Core.Gui.Interface;
using Game.Core.Gui.Panel;
using Game.Gui.Component;
using Game.Avg;

namespace Game.Gui.Panel
{
	/// <summary>
	/// PanelBase provides IsActive, SetActive and the OnPanel hooks overridden below.
	/// </summary>
	public class PanelEnding : PanelBase, ILoadingBehavior
	{
		#region inspector field
		[SerializeField]
		private GameObject _menuGo;
		[SerializeField]
		private GameObject[] _endingTransitionsArr;
		[SerializeField]
		private GameObject _staffGo;
		[SerializeField]
		private GameObject _rewardGo;
		[SerializeField]
		private UILabel _playerNameLabel;
		[SerializeField]
		private UILabel _knightNameLabel;
		[SerializeField]
		private UILabel _attributesLabel;
		[SerializeField]
		private UILabel _recordLabel;
		[SerializeField]
		private UILabel _relationshipTittleLabel;
		[SerializeField]
		private UILabel _relationshipLabel;
		[SerializeField]
		private EndingMenuRelationshipItem _relationshipCharItem;
		[SerializeField]
		private UILabel _finaleBounsTittleLabel;
		[SerializeField]
		private UIButton _skipMenuBtn;
		[SerializeField]
		private UIButton _skipStaffBtn;

		[SerializeField]
		private UITweener _menuTween;
		[SerializeField]
		private UITweener _staffListTween;
		[SerializeField]
		private TweenValue _menuRewardAttrSumTween;
		[SerializeField]
		private TweenValue _menuRewardAttrBounsSumTween;
		[SerializeField]
		private TweenValue _menuRewardRelationshipSumTween;
		[SerializeField]
		private TweenValue _menuRewardrelationshipBounsTween;
		[SerializeField]
		private TweenValue _menuRewardFinaleBounsTween;
		[SerializeField]
		private TweenValue _menuRewardTotalBounsTween;
		[SerializeField]
		private TweenValue _menuRewardTotalBounsTween2;
		[SerializeField]
		private TweenValue _menuRewardTotalBounsTween3;
		[SerializeField]
		private UISprite _menuRewardAttrBounsSprite;
		[SerializeField]
		private UISprite _menuRewardrelationshipBounsSprite;
		[SerializeField]
		private UISprite _menuRewardFinaleBounsSprite;
		[SerializeField]
		private UISprite _menuRewardTotalBounsSprite1;
		[SerializeField]
		private UISprite _menuRewardTotalBounsSprite2;
		[SerializeField]
		private UISprite _menuRewardTotalBounsSprite3;
		#endregion

		#region field
		/// <summary>
		/// A single player is used for every phase, so each Play call replaces the group chosen by
		/// the previous phase.
		/// </summary>
		private UIPlayTween _playTween;
		/// <summary>
		/// The three faster flags are changed through their properties so that the skip buttons'
		/// look stays in step with them.
		/// </summary>
		private bool _inMenuFaster;
		private bool _inStaffListFaster;
		private bool _inRewardFaster;
		private bool _showMenuEnd;
		private bool _showRewardEnd;
		private bool _flyedIn;
		private bool _flyedOut;
		/// <summary>
		/// Stays true from the start of DoFlyIn or DoFlyOut until that tween's finish callback, and
		/// blocks a second fly while one is running.
		/// </summary>
		private bool _waitFly;
		/// <summary>
		/// Written only by UpdateProgressBar; RunDone compares it with exactly 1.
		/// </summary>
		private float _progress;
		/// <summary>
		/// Index into _endingTransitionsArr and key into _endingGoIdxToTweenGroup.
		/// </summary>
		private int _showIdx;

		private UILabelString _finaleBounsTittleLabelS;
		private AssignAtlasCtrl _menuRewardAttrBounsAtlasCtrl;
		private AssignAtlasCtrl _menuRewardrelationshipBounsAtlasCtrl;
		private AssignAtlasCtrl _menuRewardFinaleBounsAtlasCtrl;
		private AssignAtlasCtrl _menuRewardTotalBouns1AtlasCtrl;
		private AssignAtlasCtrl _menuRewardTotalBouns2AtlasCtrl;
		private AssignAtlasCtrl _menuRewardTotalBouns3AtlasCtrl;
		/// <summary>
		/// True from DoEndingShow until its tween group finishes.
		/// </summary>
		private bool _endingTransitionsPlaying;
		#endregion

		/// <summary>
		/// The values are tweenGroup ids set on UITweener components. Ending groups use 11–14, and
		/// the fly-in and fly-out groups use 15 and 16.
		/// </summary>
		private enum TweenGroup
		{
			Default = 0,
			FadeIn,
			FadeOut,
			MenuFadeIn,
			MenuFadeOut,
			ShowMenu,
			RewardIn,

			Ending1Transitions = 11,
			Ending2Transitions,
			Ending3Transitions,
			Ending4Transitions,

			EndingTransitionsFadeIn = 15,
			EndingTransitionsOut = 16,
		}
			
		/// <summary>
		/// Only indices 0, 1 and 2 have entries, and index 2 plays Ending4Transitions. When
		/// DoEndingShow runs, _showIdx must be one of these keys, or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<int, TweenGroup> _endingGoIdxToTweenGroup = new Dictionary<int, TweenGroup>()
		{
			{0, TweenGroup.Ending1Transitions},
			{1, TweenGroup.Ending2Transitions},
			{2, TweenGroup.Ending4Transitions}
		};


		#region properties
		public EventDispatcher<PanelEndingEvent> Event { get; private set; }
		/// <summary>
		/// Returns an empty array instead of null when no relationship item is assigned.
		/// </summary>
		public int[] RelationshipCharIDs { get {
				if(_relationshipCharItem != null) {
					return _relationshipCharItem.CharIDs;
				}
				return new int[0];
		}}

		/// <summary>
		/// Setting the flag pushes Pressed or Normal into the button's AvgUIButton, so the button
		/// looks held while speed-up is on.
		/// </summary>
		private bool InMenuFaster {
			get {
				return _inMenuFaster;
			}
			set {
				_inMenuFaster = value;
				var state = _inMenuFaster ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
				var avg = _skipMenuBtn.GetComponent<AvgUIButton>();
				if(avg != null) {
					avg.ReplaceDefaultToState(state);
				}
			}
		}
		private bool InStaffListFaster {
			get {
				return _inStaffListFaster;
			}
			set {
				_inStaffListFaster = value;
				var state = _inStaffListFaster ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
				var avg = _skipStaffBtn.GetComponent<AvgUIButton>();
				if(avg != null) {
					avg.ReplaceDefaultToState(state);
				}
			}
		}
		/// <summary>
		/// Uses the same _skipMenuBtn as InMenuFaster, so changing either flag changes that one
		/// button's look.
		/// </summary>
		private bool InRewardFaster {
			get {
				return _inRewardFaster;
			}
			set {
				_inRewardFaster = value;
				var state = _inRewardFaster ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
				var avg = _skipMenuBtn.GetComponent<AvgUIButton>();
				if(avg != null) {
					avg.ReplaceDefaultToState(state);
				}
			}
		}
		#endregion
			
		#region set data funcitons
		public void SetMenuText(string playerName, string charName, string attributes, string record, string relationshipTittle, string relationshipVale)
		{
			_playerNameLabel.text = playerName;
			_knightNameLabel.text = charName;
			_attributesLabel.text = attributes;
			_recordLabel.text = record;
			_relationshipTittleLabel.text = relationshipTittle;
			_relationshipLabel.text = relationshipVale;
		}
		/// <summary>
		/// Merges the three bonuses by icon id before filling the total slots. For example,
		/// attrIcon 5 with bonus 10, relationshipIcon 5 with bonus 4 and finaleIcon 7 with bonus 2
		/// give {5:14, 7:2}: two total slots are shown and the third is hidden.
		/// </summary>
		public void SetRewardData(int attrSum, int attrBouns, int rsSum, int rsBouns, int finaleBouns, 
			int fTittleID, int attrIcon, int relationshipIcon, int finaleIcon)
		{
			// Holds one entry per distinct icon id, so it has between one and three entries.
			var icons = new Dictionary<int,int>();
			//attributes
			if(icons.ContainsKey(attrIcon)) {
				icons[attrIcon] += attrBouns;
			}else{
				icons[attrIcon] = attrBouns;
			}
			//relationship
			if(icons.ContainsKey(relationshipIcon)) {
				icons[relationshipIcon] += rsBouns;
			}else{
				icons[relationshipIcon] = rsBouns;
			}
			//finale
			if(icons.ContainsKey(finaleIcon)) {
				icons[finaleIcon] += finaleBouns;
			}else{
				icons[finaleIcon] = finaleBouns;
			}

			//三项加成
			_menuRewardAttrBounsAtlasCtrl.SetIconAtlasById(attrIcon);
			_menuRewardrelationshipBounsAtlasCtrl.SetIconAtlasById(relationshipIcon);
			_menuRewardFinaleBounsAtlasCtrl.SetIconAtlasById(finaleIcon);
			//加成总和
			_menuRewardAttrSumTween.SetValue(attrSum);
			_menuRewardAttrBounsSumTween.SetValue(attrBouns);
			_menuRewardRelationshipSumTween.SetValue(rsSum);
			_menuRewardrelationshipBounsTween.SetValue(rsBouns);

			_menuRewardFinaleBounsTween.SetValue(finaleBouns);
			if(_finaleBounsTittleLabelS != null) {
				_finaleBounsTittleLabelS.SetNewIdAndChangeText(fTittleID);
			}
			//总加成
			var iconIdList = new List<int>(icons.Keys);
			var tweenValue = new List<TweenValue>{_menuRewardTotalBounsTween, _menuRewardTotalBounsTween2, _menuRewardTotalBounsTween3};
			var iconSprites = new List<AssignAtlasCtrl>{_menuRewardTotalBouns1AtlasCtrl, _menuRewardTotalBouns2AtlasCtrl, _menuRewardTotalBouns3AtlasCtrl};
			// The loop always covers three slots. Slots at or past the number of distinct icons
			// are deactivated, so values from an earlier call are not left showing.
			for(int i = 0; i < tweenValue.Count; ++i) {
				if(i < iconIdList.Count) {
					if(tweenValue[i] != null) {
						tweenValue[i].gameObject.SetActive(true);
						tweenValue[i].SetValue(icons[iconIdList[i]]);
					}
					if(iconSprites[i] != null) {
						iconSprites[i].gameObject.SetActive(true);
                        iconSprites[i].SetIconAtlasById(iconIdList[i]);
					}
				}else{
					if(tweenValue[i] != null) {
						tweenValue[i].gameObject.SetActive(false);
					}
					if(iconSprites[i] != null) {
						iconSprites[i].gameObject.SetActive(false);
					}
				}
			}
		}
		#endregion

		#region PublicFunctions
        /// <summary>
        /// Only activates the staff section; the staff list tween's finish dispatches event 2.
        /// </summary>
        public void OpenStaff()
        {
			if(!IsActive) {
				SetActive(true);
			}
			_staffGo.SetActive(true);
        }

		/// <summary>
		/// Hides the reward section, so the skip button's menu branches see the reward as inactive.
		/// </summary>
		public void ShowMenu()
		{
			if(!IsActive) {
				SetActive(true);
			}

			_menuGo.SetActive(true);
			_rewardGo.SetActive(false);
			_playTween.tweenGroup = (int)TweenGroup.MenuFadeIn;
			_playTween.Play(true);
		}
		/// <summary>
		/// Does not activate the panel itself; it expects ShowMenu to have done that.
		/// </summary>
		public void ShowReward()
		{
			_rewardGo.SetActive(true);
			_playTween.tweenGroup = (int)TweenGroup.RewardIn;
			_playTween.Play(true);
		}
		/// <summary>
		/// An idx at or beyond the array length activates nothing but is still stored in _showIdx.
		/// </summary>
		public void OpenEndingTransitions(int idx)
		{
			if(!IsActive) {
				SetActive(true);
			}
			if(_endingTransitionsArr.Length > idx) {
				_endingTransitionsArr[idx].SetActive(true);
				var tweens = _endingTransitionsArr[idx].GetComponentsInChildren<UITweener>();
				for(int i = 0; i < tweens.Length; ++i) {
					// Disables every child tweener whose group is a defined TweenGroup value,
					// Default included, so activating the object does not start them; the
					// UIPlayTween brings back those in the group it plays.
					if(System.Enum.IsDefined(typeof(TweenGroup), tweens[i].tweenGroup)) {
						tweens[i].enabled = false;
					}
				}
			}
			_showIdx = idx;
		}
		public void DoEndingShow()
		{
			// For example, _showIdx 2 selects group 14.
			_playTween.tweenGroup = (int)_endingGoIdxToTweenGroup[_showIdx];

			// The callback is added as one-shot, so it clears the flag once. The flag is set after
			// the callback is registered and before play starts.
			EventDelegate.Add(_playTween.onFinished, delegate{
				_endingTransitionsPlaying = false;
			}, true);
			_endingTransitionsPlaying = true;
			_playTween.Play(true);
		}

		/// <summary>
		/// The panel is activated even when the guard below returns early. Further calls are
		/// ignored while a fly is pending or after fly-in has finished, until OnPanelEnable resets
		/// the flags.
		/// </summary>
		public void DoFlyIn()
		{
			if(!IsActive) {
				SetActive(true);
			}
			if(_waitFly || _flyedIn) {
				return;
			}
			EventDelegate.Add(_playTween.onFinished, delegate{
				_flyedIn = true;
				_waitFly = false;
			}, true);
			_flyedIn = false;
			_waitFly = true;
			_playTween.tweenGroup = (int)TweenGroup.EndingTransitionsFadeIn;
			_playTween.Play(true);
		}
		/// <summary>
		/// When it finishes, this hides the current transition object and then the whole panel.
		/// </summary>
		public void DoFlyOut()
		{
			if(_waitFly || _flyedOut) {
				return;
			}
			EventDelegate.Add(_playTween.onFinished, delegate{
				_flyedOut = true;
				_waitFly = false;
				_endingTransitionsArr[_showIdx].SetActive(false);
				SetActive(false);
			}, true);
			_flyedOut = false;
			_waitFly = true;
			_playTween.tweenGroup = (int)TweenGroup.EndingTransitionsOut;
			_playTween.Play(true);
		}

		public void UpdateProgressBar(float progress)
		{
			_progress = progress;
		}

		/// <summary>
		/// True only between the start of fly-in and its finish callback.
		/// </summary>
		public bool WaitFlyedIn()
		{
			return _waitFly && !_flyedIn;
		}

		public bool WaitFlyedOut()
		{
			return _waitFly && !_flyedOut;
		}

		public bool RunDone()
		{
			// Exact equality is required, so a progress of 0.999 keeps this false.
			return _progress == 1 && !_endingTransitionsPlaying;
		}

		#region panel life cycle
		protected override void OnPanelAwake()
		{
			Event = new EventDispatcher<PanelEndingEvent>();

			_playTween = gameObject.GetAddComponent<UIPlayTween>();
			_playTween.includeChildren = true;
			_playTween.resetOnPlay = true;
			_playTween.playDirection = AnimationOrTween.Direction.Forward;

			_inMenuFaster = false;
			_inStaffListFaster = false;
			_inRewardFaster = false;
			_showMenuEnd = false;
			_showRewardEnd = false;

			// The branches are checked in order. While the menu tween runs, a click toggles
			// speed-up. Once the menu has finished and the reward is hidden, a click dispatches 1.
			// While the reward is shown and the first total has not finished, a click toggles
			// reward speed-up. After that, a click dispatches 3.
			UJUIEventListener.Get(_skipMenuBtn.gameObject).onClick = delegate(GameObject go){
				if(_menuTween.enabled) {
					InMenuFaster = !_inMenuFaster;
				}else if(_showMenuEnd && !_rewardGo.activeInHierarchy) {
					Event.Dispatch(1);
				}else if(!_showRewardEnd && _rewardGo.activeInHierarchy) {
					InRewardFaster = !_inRewardFaster;
				}else if(_showRewardEnd) {
					Event.Dispatch(3);
				}
			};
			UJUIEventListener.Get(_skipStaffBtn.gameObject).onClick = delegate(GameObject go){
				InStaffListFaster = !_inStaffListFaster;
			};
			if(_menuTween != null) {
				_menuTween.SetOnFinished(delegate{
					_showMenuEnd = true;
				});
			}
			if(_menuRewardTotalBounsTween != null) {
				// Only the first total tween marks the reward as finished.
				_menuRewardTotalBounsTween.SetOnFinished(delegate{
					_showRewardEnd = true;
				});
			}
			if(_staffListTween != null) {
				_staffListTween.SetOnFinished(delegate{
					Event.Dispatch(2);
				});
			}
			if(_finaleBounsTittleLabel != null) {
				_finaleBounsTittleLabelS = _finaleBounsTittleLabel.gameObject.GetAddComponent<UILabelString>();
			}

			_endingTransitionsPlaying = false;

			var comp = _relationshipTittleLabel.GetComponent<UILabelString>();
			if(comp != null) {
				comp.enabled = false;
			}

			_menuRewardAttrBounsAtlasCtrl = _menuRewardAttrBounsSprite != null ? _menuRewardAttrBounsSprite.gameObject.GetAddComponent<AssignAtlasCtrl>() : null;
			_menuRewardrelationshipBounsAtlasCtrl = _menuRewardrelationshipBounsSprite != null ? _menuRewardrelationshipBounsSprite.gameObject.GetAddComponent<AssignAtlasCtrl>() : null;
			_menuRewardFinaleBounsAtlasCtrl = _menuRewardFinaleBounsSprite != null ? _menuRewardFinaleBounsSprite.gameObject.GetAddComponent<AssignAtlasCtrl>() : null;
			_menuRewardTotalBouns1AtlasCtrl = _menuRewardTotalBounsSprite1 != null ? _menuRewardTotalBounsSprite1.gameObject.GetAddComponent<AssignAtlasCtrl>() : null;
			_menuRewardTotalBouns2AtlasCtrl = _menuRewardTotalBounsSprite2 != null ? _menuRewardTotalBounsSprite2.gameObject.GetAddComponent<AssignAtlasCtrl>() : null;
			_menuRewardTotalBouns3AtlasCtrl = _menuRewardTotalBounsSprite3 != null ? _menuRewardTotalBounsSprite3.gameObject.GetAddComponent<AssignAtlasCtrl>() : null;
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
			SpeedTween();
		}
		
		/// <summary>
		/// Resets the fly flags on every enable so DoFlyIn and DoFlyOut can run again, and starts
		/// with all sections hidden.
		/// </summary>
		protected override void OnPanelEnable()
		{
			_flyedOut = false;
			_flyedIn = false;
			_waitFly = false;

			_menuGo.SetActive(false);
			_staffGo.SetActive(false);
			for(int i = 0; i < _endingTransitionsArr.Length; ++i) {
				_endingTransitionsArr[i].SetActive(false);
			}
		}
		
		/// <summary>
		/// Clears the speed-up flags, which also puts the skip buttons back to Normal.
		/// </summary>
		protected override void OnPanelDisable()
		{
			InMenuFaster = false;
			InStaffListFaster = false;
			InRewardFaster = false;
		}
		
		protected override void OnPanelDestroy()
		{
		}
		
		#endregion
		#endregion

		#region PrivateFunctions
		/// <summary>
		/// Called every update, it adds 0.03 to the chosen tween's factor each frame; a factor of
		/// 0.4 reaches 1 after 20 frames. Reward speed-up takes priority, then the menu, then the
		/// staff list.
		/// </summary>
		private void SpeedTween()
		{
			if(!InMenuFaster && !InStaffListFaster && !InRewardFaster) {
				return;
			}
			UITweener tween = null;
			if(!InRewardFaster) {
				tween = InMenuFaster ? _menuTween : _staffListTween;
			}else{   //InRewardFaster
				// The reward tweens are checked in display order, and only the first enabled one
				// is pushed forward.
				if(_menuRewardAttrSumTween.enabled) {
					tween = _menuRewardAttrSumTween;
				}else if(_menuRewardAttrBounsSumTween.enabled) {
					tween = _menuRewardAttrBounsSumTween;
				}else if(_menuRewardRelationshipSumTween.enabled) {
					tween = _menuRewardRelationshipSumTween;
				}else if(_menuRewardrelationshipBounsTween.enabled) {
					tween = _menuRewardrelationshipBounsTween;
				}else if(_menuRewardFinaleBounsTween.enabled) {
					tween = _menuRewardFinaleBounsTween;
				}else if(_menuRewardTotalBounsTween.enabled) {
					tween = _menuRewardTotalBounsTween;
				}
			}
			var factor = 0f;
			if(tween != null) {
				if(factor < 1) {
					tween.tweenFactor += 0.03f;
				}
				factor = Mathf.Min(1, tween.tweenFactor);
			}else{
				factor = 1f;
			}
			// A flag is cleared only when the tween reaching 1 is the last one of its phase, so
			// reward speed-up carries on through each count tween until the first total tween
			// completes.
			if(factor >= 1f) {
				if(tween == _menuTween && InMenuFaster) {
					InMenuFaster = false;
				}else if(tween == _staffListTween && InStaffListFaster) {
					InStaffListFaster = false;
				}else if(tween == _menuRewardTotalBounsTween && InRewardFaster) {
					InRewardFaster = false;
				}
			}
		}
		#endregion
	}
	/// <summary>
	/// Event raised by the panel. Its EventType values match the ints the panel dispatches: 1 when
	/// the menu ends, 2 when the staff list ends and 3 when the reward ends.
	/// </summary>
	public sealed class PanelEndingEvent : EventBase
	{
		public enum EventType
		{
			MenuEnd = 1,
			StaffEnd = 2,
			RewardEnd = 3,
		}

		private object _value;
		public PanelEndingEvent()
		:base()
		{
		}
		/// <summary>
		/// Stores an optional payload that is exposed through Value.
		/// </summary>
		public PanelEndingEvent(object value)
		:this()
		{
			_value = value;
		}
		
		public object Value { get { return _value; } }
	}
}
