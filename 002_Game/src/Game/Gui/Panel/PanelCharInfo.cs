/*
 * Displays one character's attributes, personal details, rank icon and relationship hearts, plus a
 * separate player-statistics view, and lets the user switch between the two. Each view is a scroll
 * view of pages, and left and right arrow buttons nudge it to the other page. An outside
 * controller pushes values in through the public setters and listens on the Event dispatcher for
 * button clicks and tween completion, each tagged with a PanelCharInfoEvent.Type code.
 * OnPanelAwake caches the full bar and heart widths and indexes the UIPlayTween children by group
 * before any setter or PlayTweenGroup call can use them. The arrows are hidden during drags, arrow
 * scrolls and tweens, and are shown again only once motion stops, according to which page is
 * centered.
 */
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Play.Attrs;
using System;
using System.Collections.Generic;
using TitanUtil;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Labels of the player-info view; each one is written by its matching Set method on
    /// PanelCharInfo.
    /// </summary>
    [Serializable]
    public class PlayerInfoUI
    {
        public UILabel playerId;
        public UILabel playerName;
        public UILabel level;
        public UILabel achievementPoints;
        public UILabel finaleCount;
        public UILabel unlockCG;
        public UILabel championTimes;
        public UILabel victoryTimes;
        public UILabel srEquipCount;

        //8.24新增
        public UILabel raceVictoryTimes;
    }

    /// <summary>
    /// Page roots of the character scroll view; OnDragFinished compares the centered object against
    /// basicPage and battlePage to decide which arrow to show.
    /// </summary>
    [Serializable]
    public class CharInfoPage
    {
        public GameObject basicPage;
        public GameObject battlePage;
        public GameObject skillPage;
    }

    /// <summary>
    /// Page roots of the player scroll view, compared in OnDragFinished the same way as
    /// CharInfoPage.
    /// </summary>
    [Serializable]
    public class PlayerInfoPage
    {
        public GameObject infoPage;
        public GameObject relationPage;
    }

    /// <summary>
    /// Only the root of the active view (_charInfoUIRoot or _playerInfoUIRoot) is active at a time,
    /// and click, drag and arrow logic branch on which one that is.
    /// </summary>
    public class PanelCharInfo : PanelBase
    {
        [SerializeField]
        private BasicAttributeUI _basicAttribute;
        [SerializeField]
        private BattleAttributeUI _battleAttribute;
        [SerializeField]
        private PersonalInfoUI _personalInfo;

        [SerializeField]
        private GameObject _charInfoUIRoot;
        [SerializeField]
        private GameObject _playerInfoUIRoot;
        [SerializeField]
        private CharInfoPage _charInfoPage;
        [SerializeField]
        private PlayerInfoPage _playerInfoPage;
        [SerializeField]
        private PlayerInfoUI _playerInfoUI;

        [SerializeField]
        private UIScrollView _charScrollView;
        [SerializeField]
        private UIScrollView _playerScrollView;

        /// <summary>
        /// One slider per character, found by charId in SetRelationship; the first entry's heart
        /// width at awake is taken as the full width for all of them.
        /// </summary>
        [SerializeField]
        private HeartSlider[] _hearts;

        [SerializeField]
        private UISprite _rankSprite;
        [SerializeField]
        private GameObject _rankRoot;

        /// <summary>
        /// Maps ranks 1 to 6 to atlas icon ids for SetRank; any other rank only logs a warning and
        /// leaves the current icon in place.
        /// </summary>
        private Dictionary<int, int> _rankIcon = new Dictionary<int, int>
        {
            {1, 196},
            {2, 188},
            {3, 187},
            {4, 186},
            {5, 185},
            {6, 184},
        };

        [SerializeField]
        private UIButton _charInfoBtn;
        [SerializeField]
        private UIButton _playerInfoBtn;

        [SerializeField]
        private UIButton _leftBtn;
        [SerializeField]
        private UIButton _rightBtn;

        [SerializeField]
        private UIButton _homeBtn;
        [SerializeField]
        private UIButton _finaleBtn;

        [SerializeField]
        private UILabel _charName;
        [SerializeField]
        private GameObject _charNameRoot;

        /// <summary>
        /// Width a bar starts from as soon as its value is non-zero, so small values stay visible;
        /// see SetBarValue.
        /// </summary>
        [SerializeField]
        private float _barMinWidth;

        /// <summary>
        /// Indexed by BasicAttrType value minus one in SetBasicEquipAttr, so the array order must
        /// follow the enum order.
        /// </summary>
        [SerializeField]
        private UILabel[] _equipValue;

        /// <summary>
        /// Order matters: AttrOnPress maps positions 0 to 3 to four fixed tooltip message ids, and
        /// any position past 3 shows nothing.
        /// </summary>
        [SerializeField]
        private GameObject[] _attrTouchArea;

        /// <summary>
        /// tween groups
        /// </summary>
        private Dictionary<int, UIPlayTween> _tweens;

        /// <summary>
        /// 数据型策划表
        /// 现为属性描述文字表
        /// </summary>
        private SysMsgDesignTable _sysMsgTable;

        /// <summary>
        /// Full bar width read from the strength sprite at awake; every basic and battle bar is
        /// scaled against this single width, so all bars need the same full width in the prefab.
        /// </summary>
        private float _barWidth;

        /// <summary>
        /// Full heart width taken from the first heart; SetRelationship fills hearts in tenths of
        /// it.
        /// </summary>
        private float _heartWidth;

        /// <summary>
        /// Set by PlayTweenGroup and cleared when the group finishes; while it is true
        /// OnDragFinished leaves the arrows alone.
        /// </summary>
        private bool _isTweenPlaying;


        /// <summary>
        /// Created at awake and cleared at destroy; each dispatch uses a PanelCharInfoEvent.Type
        /// cast to int as its key.
        /// </summary>
        public EventDispatcher<PanelCharInfoEvent> Event { get; private set; }

        /// <summary>
        /// Runs before Start and Enable, so the cached widths and the tween index are ready before
        /// any setter or button callback runs.
        /// </summary>
        protected override void OnPanelAwake()
        {
            this.Event = new EventDispatcher<PanelCharInfoEvent>();

            if (_basicAttribute != null)
            {
                // Read before any SetBarValue call shrinks the sprite, so it captures the prefab's
                // full width.
                _barWidth = _basicAttribute.strSprite.width;
            }

            if (_hearts != null && _hearts.Length > 0)
            {
                _heartWidth = _hearts[0].heart.width;
            }

            _tweens = new Dictionary<int, UIPlayTween>();
            // The true argument includes inactive children, so tweens on hidden pages or views are
            // indexed too.
            foreach (var tween in gameObject.GetComponentsInChildren<UIPlayTween>(true))
            {
                // The first component found for a group wins; later duplicates are neither indexed
                // nor wired to the finished callback.
                if (_tweens.ContainsKey(tween.tweenGroup))
                {
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }
                // relive on hide
                tween.resetOnPlay = true;
                _tweens[tween.tweenGroup] = tween;
                // bind event on finished
                var callback = new EventDelegate(this, "OnPlayTweenGroupFinished");
                // The group number is stored as the delegate's first argument so
                // OnPlayTweenGroupFinished knows which group ended; the delegate is resolved by
                // method name, so renaming that method breaks the binding without a compile error.
                callback.parameters[0] = new EventDelegate.Parameter(tween.tweenGroup);
                EventDelegate.Add(tween.onFinished, callback);
            }

            //点击属性进行属性值含义的Tips显示
            if (_attrTouchArea != null)
            {
                for (int i = 0; i < _attrTouchArea.Length; i++)
                {
                    // Reuses or adds a listener; assigning onPress replaces any handler already on
                    // it, and every array entry must be non-null.
                    _attrTouchArea[i].GetAddComponent<UIEventListener>().onPress = AttrOnPress;
                }
            }
        }

        /// <summary>
        /// Binds the button and scroll callbacks once per panel lifetime; OnPanelEnable resets
        /// visual state on each show.
        /// </summary>
        protected override void OnPanelStart()
        {
            // bind btn events
            if (_homeBtn != null)
            {
                EventDelegate.Add(_homeBtn.onClick, HomeBtnOnClick);
            }
            if (_charInfoBtn != null)
            {
                EventDelegate.Add(_charInfoBtn.onClick, CharInfoBtnOnClick);
            }
            if (_playerInfoBtn != null)
            {
                EventDelegate.Add(_playerInfoBtn.onClick, PlayerInfoBtnOnClick);
            }
            if (_leftBtn != null)
            {
                EventDelegate.Add(_leftBtn.onClick, LeftBtnOnClick);

                //默认无切换Tab时只显示 >切换按钮
                _leftBtn.gameObject.SetActive(false);
            }
            if (_rightBtn != null)
            {
                EventDelegate.Add(_rightBtn.onClick, RightBtnOnClick);
            }
            if (_finaleBtn != null)
            {
                EventDelegate.Add(_finaleBtn.onClick, FinaleBtnOnClick);
            }

            // bind scroll view events
            if (_charScrollView != null)
            {
                // Both scroll views share the handlers, and onStoppedMoving fires only when
                // momentum ends, including momentum started by the arrow buttons, so arrows
                // reappear only once a page has settled.
                _charScrollView.onDragStarted = OnDragStarted;
                _charScrollView.onStoppedMoving = OnDragFinished;
            }
            if (_playerScrollView != null)
            {
                _playerScrollView.onDragStarted = OnDragStarted;
                _playerScrollView.onStoppedMoving = OnDragFinished;
            }
        }

        protected override void OnPanelUpdate()
        {
            // just a placeholder
        }

        /// <summary>
        /// Resets the panel to its opening state each time it is shown: arrows hidden, tab toggles
        /// at their start state, character view on its first page.
        /// </summary>
        protected override void OnPanelEnable()
        {//Show调用会被触发

            // Both arrows stay hidden until a drag or a tween finishes, or a tab is clicked.
            if (_leftBtn != null && _rightBtn != null)
            {
                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }

            if (_charInfoBtn != null)
            {
                var toggle = _charInfoBtn.GetComponent<UIToggle>();
                // optionCanBeNone is opened briefly so a toggle whose startsActive is false can be
                // switched off inside its group, then closed again so the user can't clear both
                // tabs.
                toggle.optionCanBeNone = true;
                toggle.value = toggle.startsActive;
                toggle.optionCanBeNone = false;
            }
            if (_playerInfoBtn != null)
            {
                var toggle = _playerInfoBtn.GetComponent<UIToggle>();
                toggle.optionCanBeNone = true;
                toggle.value = toggle.startsActive;
                toggle.optionCanBeNone = false;
            }

            // The panel always reopens on the character view, whatever tab was open when it was
            // hidden.
            EnableCharInfoUI();
        }

        protected override void OnPanelDisable()
        {
            if (!GameRuntime.IsShuttingDown)
            {
                // only some panels need persist on/off status
            }
        }

        protected override void OnPanelDestroy()
        {
            this.Event = null;
        }

        /// <summary>
        /// Needed before attribute tooltips can show anything; AttrOnPress does nothing while the
        /// table is null.
        /// </summary>
        public void SetDesignData(SysMsgDesignTable sysMsgTable)
        {
            _sysMsgTable = sysMsgTable;
        }

        /// <summary>
        /// Sends each attribute to its label and bar pair; every skill is capped at 9999 and
        /// Fatigue at 100, and types with no case are ignored. E.g. Fatigue 150 shows "100" with a
        /// full bar.
        /// </summary>
        public void SetBasicAttr(BasicAttrType type, int value)
        {
            switch (type)
            {
                case BasicAttrType.Strength:
                    SetBarValue(_basicAttribute.strength, _basicAttribute.strSprite, value, 9999);
                    break;
                case BasicAttrType.Spear:
                    SetBarValue(_basicAttribute.spear, _basicAttribute.speSprite, value, 9999);
                    break;
                case BasicAttrType.Vitality:
                    SetBarValue(_basicAttribute.vitality, _basicAttribute.vitSprite, value, 9999);
                    break;
                case BasicAttrType.Dexterity:
                    SetBarValue(_basicAttribute.dexterity, _basicAttribute.dexSprite, value, 9999);
                    break;
                case BasicAttrType.Intelligence:
                    SetBarValue(_basicAttribute.intelligence, _basicAttribute.intSprite, value, 9999);
                    break;
                case BasicAttrType.Sociality:
                    SetBarValue(_basicAttribute.sociality, _basicAttribute.socSprite, value, 9999);
                    break;
                case BasicAttrType.Dancing:
                    SetBarValue(_basicAttribute.dancing, _basicAttribute.danSprite, value, 9999);
                    break;
                case BasicAttrType.Riding:
                    SetBarValue(_basicAttribute.riding, _basicAttribute.ridSprite, value, 9999);
                    break;
                case BasicAttrType.Manner:
                    SetBarValue(_basicAttribute.manner, _basicAttribute.manSprite, value, 9999);
                    break;
                case BasicAttrType.Music:
                    SetBarValue(_basicAttribute.music, _basicAttribute.musSprite, value, 9999);
                    break;
                case BasicAttrType.Cooking:
                    SetBarValue(_basicAttribute.cooking, _basicAttribute.cooSprite, value, 9999);
                    break;
                case BasicAttrType.Chess:
                    SetBarValue(_basicAttribute.chess, _basicAttribute.cheSprite, value, 9999);
                    break;
                case BasicAttrType.Fatigue:
                    SetBarValue(_basicAttribute.fatigue, _basicAttribute.fatSprite, value, 100);
                    break;
                default:
                    break;
            }
        }

        public void SetBasicEquipAttr(BasicAttrType type, int value)
        {
            // Enum value 1 lands in slot 0, value 2 in slot 1, and so on.
            int index = (int)type - 1;

            // A positive bonus reads "(+12)"; a negative one reads "(-5)" because the minus comes
            // from the number itself; zero hides the label.
            if (value > 0)
            {
                _equipValue[index].text = string.Format("(+{0})", value);
                _equipValue[index].gameObject.SetActive(true);
            }
            else if (value < 0)
            {
                _equipValue[index].text = string.Format("({0})", value);
                _equipValue[index].gameObject.SetActive(true);
            }
            else
            {
                _equipValue[index].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same as SetBasicAttr for the four battle attributes, all capped at 9999.
        /// </summary>
        public void SetBattleAttr(BattleAttrType type, int value)
        {
            switch (type)
            {
                case BattleAttrType.Attack:
                    SetBarValue(_battleAttribute.attack, _battleAttribute.atkSprite, value, 9999);
                    break;
                case BattleAttrType.Precision:
                    SetBarValue(_battleAttribute.precision, _battleAttribute.pcsSprite, value, 9999);
                    break;
                case BattleAttrType.Dodge:
                    SetBarValue(_battleAttribute.dodge, _battleAttribute.dodSprite, value, 9999);
                    break;
                case BattleAttrType.Luck:
                    SetBarValue(_battleAttribute.luck, _battleAttribute.lukSprite, value, 9999);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MakePixelPerfect resizes the sprite to the new icon's native size, since icons may
        /// differ in size.
        /// </summary>
        public void SetRank(int value)
        {
            if (_rankIcon.ContainsKey(value))
            {
                int iconId = _rankIcon[value];
                // Reuses the AssignAtlasCtrl on the sprite or adds one on first use.
                var ctrl = _rankSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
                ctrl.SetIconAtlasById(iconId);
                _rankSprite.MakePixelPerfect();
            }
            else
            {
                Log.Warn("can't find icon id for rank {0}", value);
            }
        }

        public void SetCharName(string s)
        {
            _charName.text = s;
        }

        public void SetMoneyLabel(long money)
        {
            _personalInfo.money.text = money.ToString();
        }

        public void SetBirthdayLabel(string s)
        {
            _personalInfo.birthday.text = s;
        }

        public void SetTallLabel(string s)
        {
            _personalInfo.tall.text = s;
        }

        public void SetMeasurementsLabel(string s)
        {
            _personalInfo.measurements.text = s;
        }

        /// <summary>
        /// acc is written to the playerId label and name to the playerName label.
        /// </summary>
        public void SetPlayerName(string acc, string name)
        {
            _playerInfoUI.playerId.text = acc;
            _playerInfoUI.playerName.text = name;
        }

        public void SetLevel(int value)
        {
            _playerInfoUI.level.text = value.ToString();
        }

        public void SetAchievementPoint(int value)
        {
            _playerInfoUI.achievementPoints.text = value.ToString();
        }

        public void SetFinaleCount(int value)
        {
            _playerInfoUI.finaleCount.text = value.ToString();
        }

        public void SetUnlockCG(string value)
        {
            _playerInfoUI.unlockCG.text = value;
        }

        public void SetChampionTimes(int value)
        {
            _playerInfoUI.championTimes.text = value.ToString();
        }

        public void SetVictoryTimes(int value)
        {
            _playerInfoUI.victoryTimes.text = value.ToString();
        }

        public void SetSrEquipCount(int value)
        {
            _playerInfoUI.srEquipCount.text = value.ToString();
        }

        /// <summary>
        /// Fills a heart in steps of one tenth per 100 points. E.g. with a heart width of 105,
        /// itembase is 10 after integer division, so 350 gives width 30, 950 gives 90, and 1000 or
        /// more gives the full 105. Negative values leave it at 0.
        /// </summary>
        public void SetRelationship(int charId, int value, bool mainChar = false)
        {
            int itembase = (int)_heartWidth / 10;
            int total = 0;

            if (value >= 0 && value <= 99)
            {
                total = 0;
            }
            else if (value >= 100 && value <= 199)
            {
                total = itembase * 1;
            }
            else if (value >= 200 && value <= 299)
            {
                total = itembase * 2;
            }
            else if (value >= 300 && value <= 399)
            {
                total = itembase * 3;
            }
            else if (value >= 400 && value <= 499)
            {
                total = itembase * 4;
            }
            else if (value >= 500 && value <= 599)
            {
                total = itembase * 5;
            }
            else if (value >= 600 && value <= 699)
            {
                total = itembase * 6;
            }
            else if (value >= 700 && value <= 799)
            {
                total = itembase * 7;
            }
            else if (value >= 800 && value <= 899)
            {
                total = itembase * 8;
            }
            else if (value >= 900 && value <= 999)
            {
                total = itembase * 9;
            }
            else if (value >= 1000)
            {
                total = (int)_heartWidth;
            }

            // There is no break, so every heart carrying this charId is updated.
            for (int i = 0; i < _hearts.Length; i++)
            {
                if (_hearts[i].charId == charId)
                {
                    _hearts[i].heart.width = total;
                    // The main character's heart gets the red sprites and every other heart the
                    // purple ones; the sprite names must exist in the atlas.
                    if (mainChar)
                    {
                        _hearts[i].nameBg.spriteName = "tab_red";
                        _hearts[i].heartBg.spriteName = "bg_red";
                    }
                    else
                    {
                        _hearts[i].nameBg.spriteName = "tab_purple";
                        _hearts[i].heartBg.spriteName = "bg_llightpurple";
                    }
                }
            }
        }

        public bool isTweenPlaying
        {
            get { return _isTweenPlaying; }
        }
        /// <summary>
        /// The enum value cast to int must equal a tweenGroup set on a UIPlayTween in the prefab;
        /// the playing flag is raised only when such a tween was found.
        /// </summary>
        public void PlayTweenGroup(PanelCharInfoTweenGroup group, bool forward = true)
        {
            int iGroup = (int)group;

            if (_tweens.ContainsKey(iGroup))
            {
                _tweens[iGroup].Play(forward);
                _isTweenPlaying = true;
            }
            else
            {
                Log.Warn("No 'UIPlayTween' component to play tween group {0}", iGroup);
            }
        }

        /// <summary>
        /// Whatever group finished, the arrows go back to the first-page state (left hidden, right
        /// shown) before the group number is forwarded as the event Value.
        /// </summary>
        private void OnPlayTweenGroupFinished(int group)
        {
            _isTweenPlaying = false;

            if (_leftBtn != null)
            {
                _leftBtn.gameObject.SetActive(false);
            }

            if (_rightBtn != null)
            {
                _rightBtn.gameObject.SetActive(true);
            }

            Event.Dispatch((int)PanelCharInfoEvent.Type.OnPlayTweenGroupFinished, new PanelCharInfoEvent(group));
        }

        /// <summary>
        /// The label shows the value capped at max. The width is 1 for a zero value or zero max,
        /// full for values over max, and otherwise linear from _barMinWidth to _barWidth. E.g. full
        /// 200, min 20, value 5000 of 9999: 5000/9999*180+20 ≈ 110.
        /// </summary>
        private void SetBarValue(UILabel label, UISprite bar, int value, int max)
        {
            if (label == null || bar == null)
            {
                return;
            }

            if (value > max)
            {
                label.text = max.ToString();
            }
            else
            {
                label.text = value.ToString();
            }

            // Floats keep the ratio from being truncated to 0 by integer division.
            float realValue = value;
            float realMax = max;

            if (value == 0)
            {
                bar.width = 1;
            }
            else if (max == 0)
            {
                bar.width = 1;
            }
            else if (realValue > realMax)
            {
                bar.width = (int)_barWidth;
            }
            else
            {
                bar.width = (int)(realValue / realMax * (_barWidth - _barMinWidth) + _barMinWidth);
            }
        }

        /// <summary>
        /// Gives the active scroll view a positive x momentum, opposite to RightBtnOnClick, so it
        /// glides toward the neighbouring page and centering settles it; both arrows stay hidden
        /// until OnDragFinished runs on stop.
        /// </summary>
        private void LeftBtnOnClick()
        {
            if (_charInfoUIRoot != null && _charInfoUIRoot.activeSelf)
            {
                _charScrollView.currentMomentum = new Vector3(0.21f, 0, 0);

                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }
            if (_playerInfoUIRoot != null && _playerInfoUIRoot.activeSelf)
            {
                _playerScrollView.currentMomentum = new Vector3(0.21f, 0, 0);

                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Mirror of LeftBtnOnClick with negative x momentum.
        /// </summary>
        private void RightBtnOnClick()
        {
            if (_charInfoUIRoot != null && _charInfoUIRoot.activeSelf)
            {
                _charScrollView.currentMomentum = new Vector3(-0.21f, 0, 0);

                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }
            if (_playerInfoUIRoot != null && _playerInfoUIRoot.activeSelf)
            {
                _playerScrollView.currentMomentum = new Vector3(-0.21f, 0, 0);

                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only reports the click; the listener decides what the finale button opens.
        /// </summary>
        private void FinaleBtnOnClick()
        {
            Event.Dispatch((int)PanelCharInfoEvent.Type.OnFinaleBtnClicked, new PanelCharInfoEvent());
        }

        /// <summary>
        /// Rewinds the player scroll view before hiding it so it opens on its first page next time,
        /// then rewinds and shows the character view along with the rank and name roots that the
        /// player view hides.
        /// </summary>
        private void EnableCharInfoUI()
        {
            //把角色面板设为第一页
            if (_playerScrollView != null)
            {
                _playerScrollView.ResetPosition();
                // Recenter snaps the view to a child after ResetPosition, so centeredObject is set
                // for OnDragFinished.
                UICenterOnChild center = _playerScrollView.GetComponentInChildren<UICenterOnChild>();
                if (center != null)
                {
                    center.Recenter();
                }
            }
            if (_playerInfoUIRoot != null)
            {
                _playerInfoUIRoot.SetActive(false);
            }

            if (_charScrollView != null)
            {
                _charScrollView.ResetPosition();
                UICenterOnChild center = _charScrollView.GetComponentInChildren<UICenterOnChild>();
                if (center != null)
                {
                    center.Recenter();
                }
            }
            if (_charInfoUIRoot != null)
            {
                _charInfoUIRoot.SetActive(true);
            }

            if (_rankRoot != null)
            {
                _rankRoot.SetActive(true);
            }
            if (_charNameRoot != null)
            {
                _charNameRoot.SetActive(true);
            }
        }

        /// <summary>
        /// Mirror of EnableCharInfoUI: rewinds both scroll views, shows the player view, and hides
        /// the character-only rank and name roots.
        /// </summary>
        private void EnablePlayerInfoUI()
        {
            if (_charScrollView != null)
            {
                _charScrollView.ResetPosition();
                UICenterOnChild center = _charScrollView.GetComponentInChildren<UICenterOnChild>();
                if (center != null)
                {
                    center.Recenter();
                }
            }
            if (_charInfoUIRoot != null)
            {
                _charInfoUIRoot.SetActive(false);
            }

            if (_playerScrollView != null)
            {
                _playerScrollView.ResetPosition();
                UICenterOnChild center = _playerScrollView.GetComponentInChildren<UICenterOnChild>();
                if (center != null)
                {
                    center.Recenter();
                }
            }
            if (_playerInfoUIRoot != null)
            {
                _playerInfoUIRoot.SetActive(true);
            }

            if (_rankRoot != null)
            {
                _rankRoot.SetActive(false);
            }
            if (_charNameRoot != null)
            {
                _charNameRoot.SetActive(false);
            }
        }

        /// <summary>
        /// The view just reset to its first page, so only the right arrow is offered before the
        /// listener is told.
        /// </summary>
        private void CharInfoBtnOnClick()
        {
            EnableCharInfoUI();

            if (_leftBtn != null && _rightBtn != null)
            {
                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(true);
            }

            Event.Dispatch((int)PanelCharInfoEvent.Type.OnCharInfoBtnClicked, new PanelCharInfoEvent());
        }

        /// <summary>
        /// Same as CharInfoBtnOnClick for the player view.
        /// </summary>
        private void PlayerInfoBtnOnClick()
        {
            EnablePlayerInfoUI();

            if (_leftBtn != null && _rightBtn != null)
            {
                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(true);
            }

            Event.Dispatch((int)PanelCharInfoEvent.Type.OnPlayerInfoBtnClicked, new PanelCharInfoEvent());
        }

        /// <summary>
        /// Hides the arrows and reports the click; the panel does not hide itself here.
        /// </summary>
        private void HomeBtnOnClick()
        {
            if (_leftBtn != null && _rightBtn != null)
            {
                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }

            Event.Dispatch((int)PanelCharInfoEvent.Type.OnHomeBtnClicked, new PanelCharInfoEvent());
        }

        /// <summary>
        /// Hides both arrows as soon as the user starts dragging either scroll view.
        /// </summary>
        private void OnDragStarted()
        {
            if (_leftBtn != null && _rightBtn != null)
            {
                _leftBtn.gameObject.SetActive(false);
                _rightBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Chooses the arrows from the page now centered in the active view: first page shows only
        /// right, second page shows only left, and any other centered object leaves them as they
        /// are.
        /// </summary>
        private void OnDragFinished()
        {
            // A tween in progress owns the arrow state; OnPlayTweenGroupFinished sets it when the
            // tween ends.
            if (_isTweenPlaying)
            {
                return;
            }

            if (_leftBtn == null || _rightBtn == null)
            {
                return;
            }

            GameObject centered;

            if (_charInfoUIRoot != null && _charInfoUIRoot.activeSelf)
            {
                // Requires a UICenterOnChild on the scroll view; centeredObject is the page it
                // last snapped to.
                centered = _charScrollView.centerOnChild.centeredObject;

                if (centered == _charInfoPage.basicPage)
                {
                    _leftBtn.gameObject.SetActive(false);
                    _rightBtn.gameObject.SetActive(true);
                }
                else if (centered == _charInfoPage.battlePage)
                {
                    _leftBtn.gameObject.SetActive(true);
                    _rightBtn.gameObject.SetActive(false);
                }
            }

            if (_playerInfoUIRoot != null && _playerInfoUIRoot.activeSelf)
            {
                centered = _playerScrollView.centerOnChild.centeredObject;

                if (centered == _playerInfoPage.infoPage)
                {
                    _leftBtn.gameObject.SetActive(false);
                    _rightBtn.gameObject.SetActive(true);
                }
                else if (centered == _playerInfoPage.relationPage)
                {
                    _leftBtn.gameObject.SetActive(true);
                    _rightBtn.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Pressing a touch area shows its description as a tooltip, and releasing any area closes
        /// the tooltip.
        /// </summary>
        private void AttrOnPress(GameObject go, bool state)
        {
            if (state == true)
            {
                int iIndex = -1;
                // The pressed object is found by comparison, and the last match wins if an object
                // appears twice.
                for (int i = 0; i < _attrTouchArea.Length; i++)
                {
                    if (go == _attrTouchArea[i].gameObject)
                    {
                        iIndex = i;
                    }
                }

                if (iIndex != -1)
                {
                    int sysMsgId = 0;

                    // Positions 0 to 3 map to four description ids in the design table; other
                    // positions keep 0 and are skipped below.
                    if (iIndex == 0)
                    {
                        sysMsgId = 347;
                    }
                    else if (iIndex == 1)
                    {
                        sysMsgId = 348;
                    }
                    else if (iIndex == 2)
                    {
                        sysMsgId = 349;
                    }
                    else if (iIndex == 3)
                    {
                        sysMsgId = 350;
                    }

                    if (sysMsgId != 0 && _sysMsgTable != null)
                    {
                        // GetDesignData must return an entry for the id, since its text is read
                        // directly.
                        var design = _sysMsgTable.GetDesignData(sysMsgId);
                        SceneGlobal.Instance.ShowToolTip(design.text);
                    }
                }
            }
            else
            {
                SceneGlobal.Instance.CloseToolTip();
            }
        }
    }

    /// <summary>
    /// Payload for the Event dispatcher: Value holds the boxed tween group number for
    /// OnPlayTweenGroupFinished and stays null for button clicks.
    /// </summary>
    public sealed class PanelCharInfoEvent : EventBase
    {
        /// <summary>
        /// These values, cast to int, are the dispatch keys that listeners register against.
        /// </summary>
        public enum Type
        {
            OnHomeBtnClicked = 1,
            OnCharInfoBtnClicked = 2,
            OnPlayerInfoBtnClicked = 3,
            OnPlayTweenGroupFinished = 4,
            OnFinaleBtnClicked = 5,
        }

        private object _value;

        public PanelCharInfoEvent()
        {
        }
        public PanelCharInfoEvent(object value)
        {
            this._value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
