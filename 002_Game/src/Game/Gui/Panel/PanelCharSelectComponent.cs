/*
 * Serializable helpers that split the character selection screen into editor-configured pieces.
 * SelectKnightUI pairs a character ID with its button collider and lock sprite, and stamps that ID
 * into the click listener. LeftPanel shows the name, lock and unlock text, holds the small model
 * and tracks which turn button is pressed. RightPanel fills the detail labels across two info
 * pages and switches between them using next and previous buttons and two page indicator sprites.
 * Each panel's RegisterEvent must run before its buttons respond.
 */
using System;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Gui.Panel
{
    [Serializable]
    internal class SelectKnightUI
    {
        /// <summary>
        /// Editor-set ID; it is the key in the owning panel's lookup and the value passed with
        /// clicks.
        /// </summary>
        public int SelectCharID
        {
            get { return _selectCharID; }
        }

        public BoxCollider Collider
        {
            get { return _collider; }
        }

        public UISprite LockSprite
        {
            get { return _lockSprite; }
        }

        public UIEventListener Listener
        {
            get { return _listener; }
            // Setting the listener also writes the ID into its parameter, where it is held as an
            // object and must be cast back to int on click.
            set
            {
                _listener = value;
                _listener.parameter = _selectCharID;
            }
        }

        [SerializeField]
        private int _selectCharID;

        [SerializeField]
        private BoxCollider _collider;

        [SerializeField]
        private UISprite _lockSprite;

        private UIEventListener _listener;
    }

    [Serializable]
    internal class LeftPanel
    {
        public UIButton TurnLeftBtn
        {
            get { return _turnLeftBtn; }
        }

        public UIButton TurnRightBtn
        {
            get { return _turnRightBtn; }
        }

        /// <summary>
        /// None, Left or Right. PressTurnButton sets it, and the owner reads it every frame to
        /// decide the rotation.
        /// </summary>
        public TurnState TurnState { get; private set; }

        /// <summary>
        /// Attaches the same press handler to both turn buttons, replacing any earlier onPress, and
        /// resets the turn state.
        /// </summary>
        public void RegisterEvent(EventDispatcher<PanelCharSelectEvent> e)
        {
            if (_turnLeftBtn != null)
            {
                UIEventListener.Get(_turnLeftBtn.gameObject).onPress = PressTurnButton;
            }
            if (_turnRightBtn != null)
            {
                UIEventListener.Get(_turnRightBtn.gameObject).onPress = PressTurnButton;
            }
            // Starts with no rotation until a turn button is pressed.
            TurnState = Panel.TurnState.None;
        }

        public void SetActive(bool active)
        {
            _leftPanel.SetActive(active);
            _leftSdPanel.SetActive(active);
        }

        public void SetCharNameAndEnableLock(string name, bool isLock)
        {
            _charName.text = name;
            // The lock object follows isLock directly; the unlock text block is toggled separately
            // by CharUnlockGoActive.
            _lockGo.SetActive(isLock);
        }

        public void SetCharUnlockContentText(string text)
        {
            _charUnlockContent.text = text;
        }

        public void CharUnlockGoActive(bool active)
        {
            _charUnlockBg.SetActive(active);
            _charUnlockTittle.gameObject.SetActive(active);
            _charUnlockContent.gameObject.SetActive(active);
        }

        /// <summary>
        /// Hides the previous model instead of destroying it, so a model passed in earlier can be
        /// shown again by passing it back.
        /// </summary>
        public void SetModel(GameObject model)
        {
            // Passing the same model again changes nothing, even if it was hidden in the meantime.
            if (_sdModel == model)
            {
                return;
            }

            if (_sdModel != null)
            {
                _sdModel.SetActive(false);
            }

            _sdModel = model;
            // Only a model not yet under the holder is reparented, reset to the holder's origin,
            // identity rotation and unit scale, and given the holder's layer. A model already
            // there keeps any rotation from earlier turning.
            if (_sdModel.transform.parent != _sdModelHp)
            {
                model.transform.parent = _sdModelHp;
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localScale = Vector3.one;
                model.layer = _sdModelHp.gameObject.layer;
                // Only direct children take the holder's layer.
                for (var i = 0; i < model.transform.childCount; i++)
                {
                    var trans = model.transform.GetChild(i);
                    var childGo = trans.gameObject;
                    childGo.layer = _sdModelHp.gameObject.layer;
                }
            }
            _sdModel.SetActive(true);
        }

        /// <summary>
        /// value is in degrees around the local Y axis per call; the owner passes plus or minus one
        /// each frame.
        /// </summary>
        public void RotateSdModel(float value)
        {
            if (_sdModel == null)
            {
                return;
            }
            _sdModel.transform.Rotate(0, value, 0);
        }

        /// <summary>
        /// Releasing either button stops rotation. A press is compared against the left button, and
        /// any other object counts as right.
        /// </summary>
        private void PressTurnButton(GameObject go, bool pressed)
        {
            if (!pressed)
            {
                TurnState = Panel.TurnState.None;
            }
            else
            {
                // Example: pressing the right button sets Right, and the owner passes 1 to
                // RotateSdModel each frame until the release sets None.
                TurnState = go == _turnLeftBtn.gameObject ? Panel.TurnState.Left : Panel.TurnState.Right;
            }
        }

        [SerializeField]
        private GameObject _leftPanel;

        [SerializeField]
        private GameObject _leftSdPanel;

        [SerializeField]
        private GameObject _lockGo;

        [SerializeField]
        private GameObject _charUnlockBg;

        [SerializeField]
        private UILabel _charName;

        [SerializeField]
        private UILabel _charUnlockTittle;

        [SerializeField]
        private UILabel _charUnlockContent;

        [SerializeField]
        private UIButton _turnLeftBtn;

        [SerializeField]
        private UIButton _turnRightBtn;

        [SerializeField]
        private Transform _sdModelHp;

        private GameObject _sdModel;
    }

    [Serializable]
    internal class RightPanel
    {
        public UIButton BackBtn
        {
            get { return _backBtn; }
        }

        public UIButton NextPageBtn
        {
            get { return _nextBtn; }
        }

        public UIButton PrePageBtn
        {
            get { return _preBtn; }
        }

        /// <summary>
        /// Uses activeInHierarchy, so it is false when a parent is inactive even if this object is
        /// itself active.
        /// </summary>
        public bool IsActive
        {
            get { return _rightPanel.gameObject.activeInHierarchy; }
        }

        public GameObject GameObject
        {
            get { return _rightPanel.gameObject; }
        }

        /// <summary>
        /// Both page buttons share ClickBtn, which tells them apart by GameObject.
        /// </summary>
        public void RegisterEvent(EventDispatcher<PanelCharSelectEvent> e)
        {
            if (_nextBtn != null)
            {
                UIEventListener.Get(_nextBtn.gameObject).onClick = ClickBtn;
            }
            if (_preBtn != null)
            {
                UIEventListener.Get(_preBtn.gameObject).onClick = ClickBtn;
            }
        }

        /// <summary>
        /// Opening always returns to the first info page.
        /// </summary>
        public void SetActive(bool active)
        {
            _rightPanel.SetActive(active);
            if (active)
            {
                SwitchInfoPanelActive(-1);
            }
        }

        /// <summary>
        /// Any value at or below zero selects page one; any value above zero selects page two.
        /// Example: -1 shows _info1Panel and makes _page1 the 26x26 "pagebutton_o" sprite while
        /// _page2 becomes the 18x18 "pagebutton_n" sprite; 1 swaps them.
        /// </summary>
        public void SwitchInfoPanelActive(int nextPage)
        {
            _info1Panel.SetActive(nextPage <= 0);
            _page1.spriteName = nextPage <= 0 ? "pagebutton_o" : "pagebutton_n";
            _page1.width = nextPage <= 0 ? 26 : 18;
            _page1.height = nextPage <= 0 ? 26 : 18;
            _info2Panel.SetActive(nextPage > 0);
            _page2.spriteName = nextPage > 0 ? "pagebutton_o" : "pagebutton_n";
            _page2.width = nextPage > 0 ? 26 : 18;
            _page2.height = nextPage > 0 ? 26 : 18;
        }

        /// <summary>
        /// Copies each argument straight into its label, so the argument order must match the
        /// indexes used by SetAllShowDataAndIsLock.
        /// </summary>
        public void SetAllContentText(string nameTittle, string seiyuContent, string heightContent, string measurementsContent, string birthdayContent, string jrankContent, string horseContent, string interestContent, string favoriteContent, string placeContent, string attrContent, string infoContent)
        {
            _nameTittle.text = nameTittle;
            _seiyuContent.text = seiyuContent;
            _heightContent.text = heightContent;
            _measurementsContent.text = measurementsContent;
            _birthdayContent.text = birthdayContent;
            _jrankContent.text = jrankContent;
            _horseContent.text = horseContent;
            _interestContent.text = interestContent;
            _favoriteContent.text = favoriteContent;
            _placeContent.text = placeContent;
            _attrContent.text = attrContent;
            _infoContent.text = infoContent;
        }

        /// <summary>
        /// Clicks on objects other than the two page buttons change nothing.
        /// </summary>
        private void ClickBtn(GameObject go)
        {
            if (go == _nextBtn.gameObject)
            {
                SwitchInfoPanelActive(1);
            }
            else if (go == _preBtn.gameObject)
            {
                SwitchInfoPanelActive(-1);
            }
        }

        /// <summary>
        /// Root of the right panel; its hierarchy state is what IsActive reports.
        /// </summary>
        [SerializeField]
        private GameObject _rightPanel;

        [SerializeField]
        private UIButton _backBtn;

        [SerializeField]
        private UIButton _nextBtn;

        [SerializeField]
        private UIButton _preBtn;

        [SerializeField]
        private UISprite _page1;

        [SerializeField]
        private UISprite _page2;

        [SerializeField]
        private GameObject _info1Panel;

        [SerializeField]
        private UILabel _nameTittle;

        [SerializeField]
        private UILabel _seiyuContent;

        [SerializeField]
        private UILabel _heightContent;

        [SerializeField]
        private UILabel _measurementsContent;

        [SerializeField]
        private UILabel _birthdayContent;

        [SerializeField]
        private UILabel _jrankContent;

        [SerializeField]
        private UILabel _horseContent;

        [SerializeField]
        private UILabel _interestContent;

        [SerializeField]
        private UILabel _favoriteContent;

        [SerializeField]
        private UILabel _placeContent;

        [SerializeField]
        private UILabel _attrContent;

        [SerializeField]
        private GameObject _info2Panel;

        [SerializeField]
        private UILabel _infoContent;
    }
}
