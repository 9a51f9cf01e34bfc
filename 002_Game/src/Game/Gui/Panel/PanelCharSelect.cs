/*
 * Runs the character selection screen. OnPanelAwake builds a lookup from character ID to select
 * button, wires the select, view, back and start buttons, and sets up the left and right
 * sub-panels. Clicking a character stores its ID and dispatches event 257, and the start button
 * dispatches 258; listeners can read SelectCharID and push names, lock state, text and models back
 * through the public setters. While a turn button is held, OnPanelUpdate rotates the small model
 * every frame, and a UIPlayTween drives the intro, info-panel and back animations by tween group.
 */
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Event payload for this panel; Value is an optional object that the parameterless constructor
    /// leaves null.
    /// </summary>
    public sealed class PanelCharSelectEvent : EventBase
    {
        public PanelCharSelectEvent()
        {
        }

        public PanelCharSelectEvent(object value)
        {
            _value = value;
        }
        public object Value { get { return _value; } }
        private object _value;
    }

    public class PanelCharSelect : Core.Gui.Panel.PanelBase
    {
        public EventDispatcher<PanelCharSelectEvent> Event
        {
            get;
            private set;
        }

        public int SelectCharID { get { return _selectCharID; } }

        public void SetBgAtlas(int id)
        {
            _bgAtlasCtrl.SetBgAtlasById(id);
        }

        public void SetStartGameBtnText(string text)
        {
            _startGameBtnLabel.text = text;
        }

        /// <summary>
        /// Hides every select button's collider object and sets the current ID without dispatching
        /// anything. Buttons are shown again one at a time by SetSelectKnightUILock.
        /// </summary>
        public void DefaultDataAndCloseAllKnightUI(int id)
        {
            for (var i = 0; i < _selectKnightUIs.Count; i++)
            {
                var item = _selectKnightUIs[i];
                item.Collider.gameObject.SetActive(false);
            }
            _selectCharID = id;
        }

        public void SetSelectKnightUILock(int selectCharID, bool isLock)
        {
            // IDs with no matching button are ignored without error.
            if (_selectCharIDToUI.ContainsKey(selectCharID))
            {
                var selectKnightUI = _selectCharIDToUI[selectCharID];
                // Reactivates the button, undoing DefaultDataAndCloseAllKnightUI for this ID.
                selectKnightUI.Collider.gameObject.SetActive(true);
                selectKnightUI.LockSprite.gameObject.SetActive(isLock);
            }
        }

        public void SetSdModel(GameObject model)
        {
            _leftPanel.SetModel(model);
        }

        /// <summary>
        /// Mirrors LeftPanel.SetModel for the model under _avgModelHp: the previous model is hidden
        /// rather than destroyed, and a new one is reparented and reset.
        /// </summary>
        public void SetAvgModel(GameObject model)
        {
            // Passing the current model again does nothing, so it is not re-shown if it was hidden
            // elsewhere.
            if (_avgModel == model)
            {
                return;
            }

            if (_avgModel != null)
            {
                _avgModel.SetActive(false);
            }

            _avgModel = model;
            // Reparenting and the transform reset happen only the first time a model arrives under
            // the holder; later calls only reactivate it.
            if (_avgModel.transform.parent != _avgModelHp)
            {
                model.transform.parent = _avgModelHp;
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localScale = Vector3.one;
                model.layer = _avgModelHp.gameObject.layer;
                // Only direct children take the holder's layer; grandchildren keep their own.
                for (var i = 0; i < model.transform.childCount; i++)
                {
                    var trans = model.transform.GetChild(i);
                    var childGo = trans.gameObject;
                    childGo.layer = _avgModelHp.gameObject.layer;
                }
            }
            _avgModel.SetActive(true);
        }

        /// <summary>
        /// strargs needs at least 13 entries. Index 0 is the name, used on both panels; index 1 is
        /// the unlock text, shown only when locked; indexes 2 through 12 fill the right panel's
        /// content labels in order.
        /// </summary>
        public void SetAllShowDataAndIsLock(string[] strargs, bool isLock)
        {
            _leftPanel.SetCharNameAndEnableLock(strargs[0], isLock);
            if (isLock)
            {
                _leftPanel.CharUnlockGoActive(true);
                _leftPanel.SetCharUnlockContentText(strargs[1]);
            }
            else
            {
                _leftPanel.CharUnlockGoActive(false);
            }
            _rightPanel.SetAllContentText(strargs[0], strargs[2], strargs[3], strargs[4], strargs[5], strargs[6],
                strargs[7], strargs[8], strargs[9], strargs[10], strargs[11], strargs[12]);
        }

        #region 框架重写方法

        protected override void OnPanelAwake()
        {
            _selectCharID = 0;
            _playTween = gameObject.GetAddComponent<UIPlayTween>();
            _playTween.includeChildren = true;
            _playTween.resetOnPlay = true;
            // The dispatcher is created here, so Event is null until Awake has run.
            Event = new EventDispatcher<PanelCharSelectEvent>();
            _selectCharIDToUI = new Dictionary<int, SelectKnightUI>();

            for (var i = 0; i < _selectKnightUIs.Count; i++)
            {
                var item = _selectKnightUIs[i];
                // Assigning Listener also stores the button's character ID as the listener
                // parameter, which ClickSelectButton reads later.
                item.Listener = UIEventListener.Get(item.Collider.gameObject);
                item.Listener.onClick = ClickSelectButton;
                // A later entry with the same ID replaces an earlier one in the lookup.
                _selectCharIDToUI[item.SelectCharID] = item;
            }

            if (_startGameBtn != null)
            {
                UJUIEventListener.Get(_startGameBtn.gameObject).onClick = ClickConfirmBtn;
            }

            if (_viewButton != null)
            {
                UJUIEventListener.Get(_viewButton.gameObject).onClick = ClickViewButton;
            }

            if (_rightPanel.BackBtn != null)
            {
                UJUIEventListener.Get(_rightPanel.BackBtn.gameObject).onClick = ClickViewBackButton;
            }

            if (_bgAtlasCtrl == null)
            {
                // The background controller is created on the background sprite the first time
                // Awake finds none.
                _bgAtlasCtrl = _bgSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            }

            _leftPanel.RegisterEvent(Event);
            _rightPanel.RegisterEvent(Event);
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
            // TurnState is None unless a turn button is held, so the model turns only while a
            // button is pressed.
            if (_leftPanel.TurnState == TurnState.None)
            {
                return;
            }
            if (_leftPanel == null)
            {
                return;
            }
            // Transform.Rotate takes degrees, so this turns the model one degree per frame around
            // Y, positive for right. The speed therefore depends on frame rate.
            _leftPanel.RotateSdModel(_leftPanel.TurnState == TurnState.Right ? 1 : -1);
        }

        protected override void OnPanelEnable()
        {
            // Group 1 plays the opening tweens forward on every enable, and the info panel starts
            // hidden.
            _playTween.tweenGroup = 1;
            _playTween.playDirection = AnimationOrTween.Direction.Forward;
            _playTween.Play(true);
            _rightPanel.SetActive(false);
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
        }

        #endregion

        #region 交互

        private void ClickSelectButton(GameObject go)
        {
            // Searches only active buttons for the clicked object; the matching listener's
            // parameter holds the character ID set in Awake.
            UIEventListener listener = null;
            for (var i = 0; i < _selectKnightUIs.Count; i++)
            {
                var item = _selectKnightUIs[i];
                if (!item.Collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (item.Listener.gameObject == go) { listener = item.Listener; }
            }

            _selectCharID = (int)listener.parameter;
            // Event 257 carries no value; the chosen ID is read through SelectCharID.
            Event.Dispatch(257, new PanelCharSelectEvent());
        }

        private void ClickViewBackButton(GameObject go)
        {
            // The reset to the first info page runs when the tween finishes, after the panel has
            // animated back.
            EventDelegate.Add(_playTween.onFinished, () =>
            {
                _rightPanel.SwitchInfoPanelActive(-1);
            });
            _playTween.Play(true);
        }

        private void ClickViewButton(GameObject go)
        {
            // The first click opens the right panel at its starting position and selects group 3
            // in Toggle mode. Toggle flips direction on each Play, so later clicks alternate
            // between opening and closing.
            if (!_rightPanel.IsActive)
            {
                _rightPanel.SetActive(true);
                var tweenPosition = _rightPanel.GameObject.GetComponent<TweenPosition>();
                if (tweenPosition != null)
                {
                    tweenPosition.ResetToBeginning();
                }
                _playTween.tweenGroup = 3;
                _playTween.playDirection = AnimationOrTween.Direction.Toggle;
            }
            _playTween.Play(true);
        }

        private void ClickConfirmBtn(GameObject go)
        {
            // Event 258 carries no value.
            Event.Dispatch(258, new PanelCharSelectEvent());
        }

        #endregion

        #region 成员

        [SerializeField]
        private UISprite _bgSprite;

        /// <summary>
        /// Each entry links a character ID to its button collider and lock sprite; the list is
        /// filled in the editor.
        /// </summary>
        [SerializeField]
        private List<SelectKnightUI> _selectKnightUIs = new List<SelectKnightUI>();
        [SerializeField]
        private UIButton _viewButton;
        /// <summary>
        /// Holder transform that models passed to SetAvgModel are parented under.
        /// </summary>
        [SerializeField]
        private Transform _avgModelHp;
        [SerializeField]
        private LeftPanel _leftPanel = new LeftPanel();
        [SerializeField]
        private RightPanel _rightPanel = new RightPanel();
        [SerializeField]
        private UIButton _startGameBtn;
        [SerializeField]
        private UILabel _startGameBtnLabel;

        #endregion

        #region 其他

        private AssignAtlasCtrl _bgAtlasCtrl;

        private Dictionary<int, SelectKnightUI> _selectCharIDToUI;
        private UIPlayTween _playTween;
        private GameObject _avgModel;
        private int _selectCharID;

        #endregion
    }
}
