/*
 * Runs the on-screen UI of a timed interaction game: a two-digit sprite countdown, a score bar
 * that eases toward the current score, item buttons with counts, hint overlays and a result
 * screen. Owning code drives it through the public setters and PlayTween. It reports player
 * actions back as numbered PanelInteractionEvent dispatches, with the chosen item index as the
 * payload of event 4. SetDesignTable must be called before SetCountDown has any effect, and
 * SetTargetScore should come before SetCurrentScore because the bar width divides the score by the
 * target. OnPanelUpdate moves the bar a step each frame toward the width SetCurrentScore computed.
 */
using System.Collections.Generic;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using UnityEngine;
using Game.Common;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Interaction combo panel.
    /// </summary>
    public class PanelInteraction : PanelBase
    {
        [SerializeField] public UISprite _countdownUnits;
        [SerializeField] public UISprite _countdownTens;

        [SerializeField] public UISprite _scoreBar;
        [SerializeField] public UILabel _curScoreLabel;
        [SerializeField] public UILabel _targetScoreLabel;

        [SerializeField] public TweenScale[] _startTween;
        [SerializeField] public TweenAlpha _countdownTween;
        [SerializeField] public Game.Interaction.Effects.HeartsSpawner _heartsSpawner;

        [SerializeField] private GameObject _startUIRoot;
        [SerializeField] private GameObject _barUIRoot;
        [SerializeField] private GameObject _finishUIRoot;
        [SerializeField] private GameObject _itemUIRoot;
        [SerializeField] private GameObject _resultUIRoot;

        [SerializeField] private UILabel _resultLabel;
        [SerializeField] private UIButton _resultButton;

        [SerializeField] private UIButton[] _itemButtons;
        [SerializeField] private ItemIcon[] _itemIcons;
        [SerializeField] private UISprite[] _itemSprites;
        [SerializeField] private UILabel[] _itemCount;

        [SerializeField] private UIButton _hintButton;
        [SerializeField] private GameObject _hintUI;
        [SerializeField] private GameObject _itemHint;
        [SerializeField] private GameObject _gameHint;
        [SerializeField] private GameObject _blackBackground;
        
        [SerializeField] private GameObject _touchArea;

        #region Private Attribute

        private Game.Form.Table.IconDesignTable _iconTable;

        private UIPlayTween _uiPlayTween;
        /// <summary>
        /// Widths in pixels. A score of 0 maps to _barMinWidth, at which the bar is hidden.
        /// _barMaxWidth is taken at awake from the bar sprite's width in the scene.
        /// </summary>
        private int _barMinWidth = 24;
        private int _barMaxWidth;
        private int _barTargetWidth;
        private int _targetScore;
        /// <summary>
        /// -1 means no item has been chosen. It is reset on enable, and ItemButtonOnClick accepts a
        /// choice only while it is -1.
        /// </summary>
        private int _curSelectItem = -1;
        private Dictionary<int, int> _itemList;
        private List<int> _itemCountList;
        /// <summary>
        /// Captured from the first item button at awake: index 0 holds its default color, index 1
        /// its pressed color.
        /// </summary>
        private UnityEngine.Color[] _itemButtonColor = new Color[2];
        #endregion

        public Game.Core.Event.EventDispatcher<PanelInteractionEvent> Event = new Game.Core.Event.EventDispatcher<PanelInteractionEvent>();

        protected override void OnPanelAwake()
        {
            // The panel's own UIPlayTween. PlayTween sets its tweenGroup before each play.
            _uiPlayTween = gameObject.GetComponent<UIPlayTween>();
            _uiPlayTween.resetOnPlay = true;
            _barMaxWidth = _scoreBar.width;
            _resultButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = ResultButtonOnClick;
            _hintButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = HintButtonOnClick;
            _hintUI.gameObject.GetAddComponent<UJUIEventListener>().onClick = HintUIOnClick;
            _touchArea.gameObject.GetAddComponent<UJUIEventListener>().onClick = TouchAreaOnClick;
            for (int i = 0; i < _itemButtons.Length; i++)
            {
                _itemButtons[i].gameObject.GetAddComponent<UJUIEventListener>().onClick = ItemButtonOnClick;
            }
            // An empty button array leaves both stored colors at their defaults.
            if (_itemButtons.Length > 0)
            {
                _itemButtonColor[0] = _itemButtons[0].defaultColor;
                _itemButtonColor[1] = _itemButtons[0].pressed;
            }
        }

        protected override void OnPanelStart()
        {
            // Each start tween is activated, and it hides its own object when it finishes.
            for (int i = 0; i < _startTween.Length; i++)
            {
                _startTween[i].gameObject.SetActive(true);
                EventDelegate.Add(_startTween[i].onFinished, StartTweenOnFinished);
            }
            EventDelegate.Add(_countdownTween.onFinished, CountdownTweenOnFinished);
            
        }

        protected override void OnPanelEnable()
        {
            // Every stage root starts hidden, and PlayTween reveals them stage by stage.
            _uiPlayTween.resetOnPlay = true;
            _hintUI.SetActive(false);
            _startUIRoot.SetActive(false);
            _itemUIRoot.SetActive(false);
            _barUIRoot.SetActive(false);
            _finishUIRoot.SetActive(false);
            _resultUIRoot.SetActive(false);
            _curSelectItem = -1;
        }

        protected override void OnPanelDisable()
        {

        }

        protected override void OnPanelUpdate()
        {
            // Example: width 100, target 200, deltaTime 0.016. The Lerp factor is 0.16, giving 116
            // after the int cast. Once the result is within 2 pixels it snaps to the target, so
            // the comparison stops firing.
            if (_scoreBar.width != _barTargetWidth)
            {
                int width = (int)Mathf.Lerp(_scoreBar.width, _barTargetWidth, Time.deltaTime * 10);
                if (Mathf.Abs(width - _barTargetWidth) < 2)
                {
                    width = _barTargetWidth;
                }
                SetBarWidth(width);
            }
        }

        protected override void OnPanelDestroy()
        {
            // Event is nulled here, so any dispatch after destroy would fail.
            Event = null;
        }

        public void OpenItemHint()
        {
            _hintUI.gameObject.SetActive(true);
            _itemHint.gameObject.SetActive(true);
            _gameHint.gameObject.SetActive(false);
        }

        public void OpenGameHint()
        {
            _hintUI.gameObject.SetActive(true);
            _itemHint.gameObject.SetActive(false);
            _gameHint.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only toggles icon visibility; counts and button enabling come from SetItemCount.
        /// </summary>
        public void SetItemButton(List<int> list)
        {
            // Icon i stands for list entry i, the slot the counts and buttons use. Index 0 is
            // always shown; the others show for a nonzero entry and are hidden otherwise.
            for (int i = 1; i < _itemIcons.Length; i++)
            {
                _itemIcons[i].gameObject.SetActive(i < list.Count && list[i] != 0);
            }
        }

        /// <summary>
        /// Slot 0 is skipped and never gets a count. A count of 0 disables that slot's button, and
        /// a nonzero count leaves the button's state unchanged. The list is kept so
        /// ItemButtonOnClick can show the count minus one.
        /// </summary>
        public void SetItemCount(List<int> list)
        {
            for (int i = 1; i < list.Count; i++)
            {
                if (i < _itemCount.Length)
                {
                    _itemCount[i].text = list[i].ToString();
                    if (list[i] == 0)
                    {
                        _itemButtons[i].isEnabled = false;
                    }
                }
            }
            _itemCountList = list;
        }

        /// <summary>
        /// Reveals the UI roots for the given stage, then plays the tween group whose number equals
        /// the enum value. Entering shows the items and bar over the black background. Start shows
        /// the start UI and drops the background. Leaving shows the finish UI and hides the hint
        /// button. ShowResult shows the result root.
        /// </summary>
        public void PlayTween(PanelInteractionTweenGruop group)
        {
            if (group == PanelInteractionTweenGruop.Entering)
            {
                _itemUIRoot.SetActive(true);
                _barUIRoot.SetActive(true);
                _blackBackground.SetActive(true);
            }
            else if (group == PanelInteractionTweenGruop.Start)
            {
                _startUIRoot.SetActive(true);
                _barUIRoot.SetActive(true);
                _blackBackground.SetActive(false);
            }
            else if (group == PanelInteractionTweenGruop.Leaving)
            {
                _finishUIRoot.SetActive(true);
                _hintButton.gameObject.SetActive(false);
            }
            else if (group == PanelInteractionTweenGruop.ShowResult)
            {
                _resultUIRoot.SetActive(true);
            }
            _uiPlayTween.tweenGroup = (int)group;
            _uiPlayTween.Play(true);
        }

        public void SetCountDown(int time)
        {
            if (_iconTable == null)
            {
                return;
            }
            // Example: time 37 gives units 7 and tens 3. Each digit is used as a position in
            // Enum.GetValues(SilverNumberIcon), so both must be valid positions, which bounds
            // time.
            int val = time % 10;
            int siv = time / 10;

            int iconId = (int)System.Enum.GetValues(typeof(SilverNumberIcon)).GetValue(val);
            // The icon row must exist, since its iconName is read directly.
            IconDesignData icon = _iconTable.GetDesignData(iconId);
            _countdownUnits.spriteName = icon.iconName;

            iconId = (int)System.Enum.GetValues(typeof(SilverNumberIcon)).GetValue(siv);
            icon = _iconTable.GetDesignData(iconId);
            _countdownTens.spriteName = icon.iconName;
        }

        public void SetTargetScore(int score)
        {
            _targetScoreLabel.text = score.ToString();
            _targetScore = score;
        }

        public void SetCurrentScore(int score)
        {
            // Example: target 100, max 224, score 50 gives 0.5 × (224 − 24) + 24 = 124. Score 0
            // gives 24, which SetBarWidth hides. A score above the target exceeds max, and
            // SetBarWidth clamps it.
            _barTargetWidth = (int)((float)score / (float)_targetScore * (_barMaxWidth - _barMinWidth) + _barMinWidth);
            _curScoreLabel.text = score.ToString();
        }

        public void CreateHeart(bool success, Vector3 position, int score)
        {
            if (_heartsSpawner)
            {
                // Makes one heart per point of |score|, each carrying score / num, which is +1 or
                // -1. Score -3 makes three hearts of -1; score 0 makes none.
                int num = Mathf.Abs(score);
                for (int i = 0; i < num; ++i)
                {
                    _heartsSpawner.CreateHeart(success, position, score / num);
                }
            }
        }

        private void StartTweenOnFinished()
        {
            // Hides whichever start tween just finished, since UITweener.current identifies it.
            UITweener.current.gameObject.SetActive(false);
        }

        private void CountdownTweenOnFinished()
        {
            // Event 1 is dispatched only if the units digit is fully opaque when the countdown
            // tween ends.
            if (_countdownUnits.alpha == 1)
            {
                Event.Dispatch(1, new PanelInteractionEvent());
            }
        }

        private void SetBarWidth(int width)
        {
            // At or below the minimum the bar is hidden, but the width is still written, so the
            // update loop's comparison can settle.
            if (width <= _barMinWidth)
            {
                _scoreBar.width = width;
                _scoreBar.gameObject.SetActive(false);
            }
            else
            {
                _scoreBar.width = width > _barMaxWidth ? _barMaxWidth : width;
                _scoreBar.gameObject.SetActive(true);
            }
        }

        public void SetResultMsg(string msg)
        {
            _resultLabel.text = msg;
        }

        /// <summary>
        /// Only the first pick counts. The clicked button stores its index, disables itself and
        /// sends event 4 with the index, and every other button is hidden. For slots above 0, the
        /// shown count drops by one from the list given to SetItemCount, and the slot's sprite
        /// moves to slot 0's sprite position.
        /// </summary>
        private void ItemButtonOnClick(GameObject go)
        {
            if (_curSelectItem != -1)
            {
                return;
            }
            for (int i = 0; i < _itemButtons.Length; i++)
            {
                if (_itemButtons[i].gameObject == go)
                {
                    _curSelectItem = i;
                    if (i != 0)
                    {
                        _itemCount[i].text = (_itemCountList[i] - 1).ToString();
                        _itemSprites[i].transform.position = _itemSprites[0].transform.position;
                    }
                    _itemButtons[i].enabled = false;
                    Event.Dispatch(4, new PanelInteractionEvent(i));
                }
                else
                {
                    _itemButtons[i].gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Hides the result screen and sends event 3 with no payload.
        /// </summary>
        private void ResultButtonOnClick(GameObject go)
        {
            _resultUIRoot.SetActive(false);
            Event.Dispatch(3, new PanelInteractionEvent());
        }

        /// <summary>
        /// Sends event 5 and does not open a hint itself; OpenItemHint or OpenGameHint shows the
        /// overlay.
        /// </summary>
        private void HintButtonOnClick(GameObject go)
        {
            Event.Dispatch(5, new PanelInteractionEvent());
        }

        /// <summary>
        /// Closing the hint sets Time.timeScale back to 1, whatever it was set to while the hint
        /// was open.
        /// </summary>
        private void HintUIOnClick(GameObject go)
        {
            _hintUI.gameObject.SetActive(false);
            Time.timeScale = 1;
        }

        /// <summary>
        /// Each tap on the touch area sends event 6 with no payload.
        /// </summary>
        private void TouchAreaOnClick(GameObject go)
        {
            Event.Dispatch(6, new PanelInteractionEvent());
        }

        /// <summary>
        /// Until this is called, SetCountDown returns without changing the digits.
        /// </summary>
        public void SetDesignTable(IconDesignTable iconTable)
        {
            _iconTable = iconTable;
        }
    }

    /// <summary>
    /// Panel interaction event.
    /// </summary>
    public sealed class PanelInteractionEvent : Core.Event.EventBase
    {
        /// <summary>
        /// Optional payload. It is null for the empty constructor and holds the item index for
        /// event 4.
        /// </summary>
        private object _value;


        /// <summary>
        /// Initializes an empty instance of the <see cref="Game.Gui.Panel.PanelInteractionEvent"/> class.
        /// </summary>
        public PanelInteractionEvent()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="Game.Gui.Panel.PanelInteractionEvent"/> class.
        /// </summary>
        /// <param name="value">設定Panel Interaction發送的值.</param>
        public PanelInteractionEvent(object value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }
}
