/*
 * Shows another player's shared profile: labels for player info and battle attributes, two 3D
 * models placed under anchor transforms, and equipment icons. Assigning FriendInfoData fills the
 * labels at once, and SetAvgModel and SetSdModel reparent and activate models supplied by the
 * caller. While a turn button is held, the second model spins each update. UIPlayTween groups on
 * the panel object drive entry and exit: the entry tween blocks the back button until it finishes,
 * and Back is dispatched when the exit tween finishes. Clicking an equipment icon dispatches
 * ClickDetails with that icon's index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TitanUtil;
using Game.Core.Gui;
using Game.Core.Gui.Panel;
using Game.Core.Event;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Friend;
using Game.Backpack;
using Game.Gui.Component;

namespace Game.Gui.Panel
{
    public class PanelShareInfo : PanelBase
    {
        /// <summary>
        /// Tween group numbers used as keys into _uiTweens: group 1 plays when the panel is
        /// enabled, and group 2 plays when back is pressed.
        /// </summary>
        readonly int tweensPlayEnter = 1;
        readonly int tweensPlayExit = 2;
        
        public PanelShareInfo()
        {
	    
        }

	public EventDispatcher<PanelShareInfoEvent> Event 
	{ 
	    get; 
	    private set; 
	}

	public BattleAttrUI BattleAttrUI
	{
	    get { return this._battleAttrUI; }
	    set { this._battleAttrUI = value; }
	}

	public PlayerInfoUI PlayerInfoUI
	{
	    get { return this._playerInfoUI; }
	    set { this._playerInfoUI = value; }
	}

	public ItemIcon[] ItemIconArray
	{
	    get { return this._itemIconArr; }
	}

	/// <summary>
	/// Assigning a whole object refreshes the labels; changing fields on the held instance
	/// afterwards does not.
	/// </summary>
	public FriendInfoData FriendInfoData
	{
	    get { return _friendInfoData; }
	    set
	    {
		this._friendInfoData = value;
		SetPlayerInfoUI(_friendInfoData);
		SetBattleAttrUI(_friendInfoData);
		SetEquipmentUI(_friendInfoData);
	    }
	}
        /// <summary>
        /// Hands the item to the equipment detail component's Show; the panel keeps no record of
        /// it.
        /// </summary>
        public void SetEquipmentDetailAndActive(Backpack.Stash.VrItem item)
        {
            _equipmentDetail.Show(item);
        }
        /// <summary>
        /// True only when both models have been set. Setting false deactivates and forgets both
        /// models, while setting true does nothing, since models come in only through SetAvgModel
        /// and SetSdModel.
        /// </summary>
        public bool IsModelReady
        {
            get { return _avgModel != null && _sdModel != null; }
            set 
            {
                if (!value)
                {
                    if (_avgModel != null)
                    {
                        _avgModel.SetActive(false);
                        _avgModel = null;
                    }
                    if(_sdModel != null)
                    {
                        _sdModel.SetActive(false);
                        _sdModel = null;
                    }
                }
            }
        }

        protected override void OnPanelAwake()
        {
            // Starts with an empty data object so reads of FriendInfoData are not null before any
            // assignment; the labels stay unfilled until the setter runs.
            _friendInfoData = new FriendInfoData();
            InitUiTweens();
            Event = new EventDispatcher<PanelShareInfoEvent>();
	
	    if (_backButton != null)
	    {
		UJUIEventListener.Get(_backButton.gameObject).onClick = ClickBackButton;
	    }
            if (_turnLeftBtn != null)
            {
                // Both turn buttons share one press handler, which tells them apart by comparing
                // the pressed object with the left button.
                UJUIEventListener.Get(_turnLeftBtn.gameObject).onPress = PressTurnButton;
            }

            if (_turnRightBtn != null)
            {
                UJUIEventListener.Get(_turnRightBtn.gameObject).onPress = PressTurnButton;

            }
            for(int i=0; i<_itemIconArr.Length; ++i)
            {
                UJUIEventListener.Get(_itemIconArr[i].gameObject).onClick = ClickEqItem;
            }
            // The back button is usable from the start, unless OnPanelEnable's entry tween clears
            // this flag.
            _isEnabled = true;
        }

        protected override void OnPanelStart()
        {

        }

        protected override void OnPanelUpdate()
        {
            if(_turnState != TurnState.None)
            {
                // The model turns 1 degree per update while a button is held, positive for right
                // and negative for left, so turning speed follows the frame rate.
                RotateSdModel(_turnState == TurnState.Right ? 1f : -1f);
            }
        }

        protected override void OnPanelEnable()
        {
            if (_uiTweens[tweensPlayEnter])
            {
                // Blocks the back button until the entry tween's onFinished fires. The callback is
                // added as one-shot, so it removes itself after firing and is added again on each
                // enable.
                _isEnabled = false;
                EventDelegate.Add(_uiTweens[tweensPlayEnter].onFinished, () => { _isEnabled = true; }, true);
                _uiTweens[tweensPlayEnter].Play(true);
            }
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
        }

        private void InitUiTweens()
        {
            _uiTweens = new Dictionary<int, UIPlayTween>();
            // Only UIPlayTween components on the panel object itself are read, keyed by
            // tweenGroup. A later component with a group already seen is logged and ignored.
            UIPlayTween[] tweens = base.gameObject.GetComponents<UIPlayTween>();
            foreach (UIPlayTween tween in tweens)
            {
                if (_uiTweens.ContainsKey(tween.tweenGroup))
                {
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                }
                else
                {
                    // Setting these makes each play start the tween from its beginning.
                    tween.resetOnPlay = true;
                    tween.resetIfDisabled = true;
                    _uiTweens[tween.tweenGroup] = tween;
                }
            }
            // Added with oneShot false, so every finished exit tween dispatches Back.
            EventDelegate.Add(_uiTweens[tweensPlayExit].onFinished, () => { BackOnFinished(); }, false);
        }

	private void ClickBackButton(GameObject go)
	{
            // Ignored while the entry tween is playing. Back itself is dispatched from the exit
            // tween's finish, not from this click.
            if (!_isEnabled)
            {
                return;
            }
            if (_uiTweens[tweensPlayExit])
            {
                _uiTweens[tweensPlayExit].Play(true);
            }
	}

        private void PressTurnButton(GameObject go, bool pressed)
        {
            if (!pressed)
            {
                // Releasing either button stops the turning.
                _turnState = TurnState.None;
                return;
            }
            _turnState = (go == _turnLeftBtn.gameObject)?TurnState.Left:TurnState.Right ;
        }

        private void ClickEqItem(GameObject go)
        {
            var item = go.GetComponent<ItemIcon>();
            // The icon's position in _itemIconArr is the payload; clicking the third icon
            // dispatches ClickDetails with 2. An ItemIcon not found in the array dispatches
            // nothing.
            for(int i = 0; i < _itemIconArr.Length; ++i)
            {
                if (item == _itemIconArr[i])
                {
                    Event.Dispatch((int)PanelShareInfoEvent.EventType.ClickDetails, new PanelShareInfoEvent(i));
                    break;
                }
            }
        }

        private void BackOnFinished()
        {
            // Back carries a null payload.
            Event.Dispatch((int)PanelShareInfoEvent.EventType.Back, new PanelShareInfoEvent(null));
        }

        private void SetPlayerInfoUI(FriendInfoData friendInfoData)
        {
            _playerInfoUI.playerId.text = friendInfoData.acc;
            _playerInfoUI.playerName.text = friendInfoData.name;
            _playerInfoUI.level.text = friendInfoData.lv.ToString();
            _playerInfoUI.finaleCount.text = friendInfoData.finaleCount.ToString();
            _playerInfoUI.achievementPoints.text = friendInfoData.achievementPoints.ToString();
            _playerInfoUI.unlockCG.text = friendInfoData.unlockCG.ToString();
            _playerInfoUI.championTimes.text = friendInfoData.championTimes.ToString();
            _playerInfoUI.victoryTimes.text = friendInfoData.victoryTimes.ToString();
            _playerInfoUI.srEquipCount.text = friendInfoData.srEquipCount.ToString();
            _playerInfoUI.raceVictoryTimes.text = friendInfoData.raceVictoryTimes.ToString();
        }

        private void SetBattleAttrUI(FriendInfoData friendInfoData)
        {
            _battleAttrUI.attack.text = friendInfoData.attack.ToString();
            _battleAttrUI.precision.text = friendInfoData.precision.ToString();
            _battleAttrUI.dodge.text = friendInfoData.dodge.ToString();
            _battleAttrUI.luck.text = friendInfoData.luck.ToString();
            _battleAttrUI.horse.text = friendInfoData.horse.ToString();
            _battleAttrUI.rank.text = friendInfoData.rank.ToString();
        }

        private void SetEquipmentUI(FriendInfoData friendInfoData)
        {
        }

        public void SetAvgModel(GameObject model)
        {
            // Returns early when the model is already current, so it is neither moved again nor
            // reactivated.
            if (_avgModel == model)
            {
                return;
            }
            // The previous model is only deactivated, not destroyed.
            if (_avgModel != null)
            {
                _avgModel.SetActive(false);
            }
            _avgModel = model;
            // Only a model not already under the anchor is moved. It takes the anchor's world
            // position, a fixed 180-degree world yaw and the anchor's layer. The layer is copied
            // to direct children only, so deeper descendants keep their own layers.
            if (_avgModel.transform.parent != _avgModelHp)
            {
                model.transform.parent = _avgModelHp;
                model.transform.rotation = Quaternion.Euler(0, 180f, 0);
                model.transform.position = _avgModelHp.position;
                model.layer = this._avgModelHp.gameObject.layer;


                for (int n = 0; n < model.transform.childCount; n++)
                {
                    var child = model.transform.GetChild(n).gameObject;
                    child.layer = this._avgModelHp.gameObject.layer;
                }
            }
            _avgModel.SetActive(true);
        }

        public void SetSdModel(GameObject model)
        {
            if(_sdModel == model)
            {
                // Passing the current model again only resets its local rotation, which undoes
                // turns made by RotateSdModel.
                model.transform.localRotation = Quaternion.identity;
                return;
            }
			if (_sdModel != null)
			{
				_sdModel.SetActive(false);
			}
			_sdModel = model;
            // A model new to the anchor is reset to local origin, identity rotation and unit
            // scale. One already under the anchor keeps its earlier local transform, including any
            // turn.
            if (_sdModel.transform.parent != _sdModelHp)
            {
                model.transform.parent = _sdModelHp;
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localScale = Vector3.one;
                model.layer = this._sdModelHp.gameObject.layer;


                for (int n = 0; n < model.transform.childCount; n++)
                {
                    var child = model.transform.GetChild(n).gameObject;
                    child.layer = this._sdModelHp.gameObject.layer;
                }
            }
            _sdModel.SetActive(true);
        }

        public void RotateSdModel(float value)
        {
            // Does nothing until a model has been set.
            if (_sdModel == null) { return; }
            _sdModel.transform.Rotate(0, value, 0);
        }

        [SerializeField]
        private BattleAttrUI _battleAttrUI;
        [SerializeField]
        private PlayerInfoUI _playerInfoUI;
        [SerializeField]
        private UIButton _backButton;

        [SerializeField]
        private Transform _avgModelHp;
        [SerializeField]
        private Transform _sdModelHp;

        [SerializeField]
        private UIButton _turnLeftBtn;
        [SerializeField]
        private UIButton _turnRightBtn;

        [SerializeField]
        private ItemIcon[] _itemIconArr;
        [SerializeField]
        private BPUIEquipmentDetail _equipmentDetail;

        /// <summary>
        /// UIPlayTween components keyed by tween group, filled once in InitUiTweens.
        /// </summary>
        private Dictionary<int, UIPlayTween> _uiTweens;
        private GameObject _avgModel;
        private GameObject _sdModel;
        private TurnState _turnState;
        /// <summary>
        /// Gate for the back button, false while the entry tween plays.
        /// </summary>
        private bool _isEnabled;

        private FriendInfoData _friendInfoData;
    }
    /// <summary>
    /// Value holds the icon index for ClickDetails and null for Back.
    /// </summary>
    public sealed class PanelShareInfoEvent : EventBase
    {
        public enum EventType
        {
            Back = 1,
            ClickDetails = 2,
        }

        public PanelShareInfoEvent()
            : base()
        {
        }
        public PanelShareInfoEvent(object value)
            : base()
        {
            _value = value;
        }
        public object Value
        {
            get
            {
                return _value;
            }
        }
        private object _value;
    }
    /// <summary>
    /// Serializable holder of the attribute labels that SetBattleAttrUI writes into.
    /// </summary>
    [System.Serializable]
    public class BattleAttrUI
    {
        public UILabel attack;
        public UILabel precision;
        public UILabel dodge;
        public UILabel luck;
        public UILabel horse;
        public UILabel rank;
    }
}
