/*
 * Drives the schedule-planning panel: twelve plannable day slots plus a thirteenth slot fixed to a
 * rest lesson, a tabbed lesson list the player taps, drags or long-presses, and a preview of
 * attribute ranges, fatigue and total cost. The owner feeds it design tables, game day, player
 * schedule, money and attributes through the public setters, then SetScheduleData builds the slots
 * and the first tab. Every slot change runs the same chain: day pointer, totals (which also
 * rebuild the summed attribute ranges), lesson row availability, then the result preview. Button
 * and toggle presses leave the panel only as events on Event, and OK sends the whole slot array.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Gui.Event;
using Game.Play.Attrs;
using Game.Play.Schedule;
using Game.Schedule;
using TitanUtil;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Keeps three per-slot arrays in step: _schedule (what each slot holds), _dayScheduled
    /// (whether the slot holds a real choice) and _dayLocked (whether it may be changed). Once
    /// InitScheduleUI has run, open slots still hold the default lesson item rather than null, and
    /// code reading _schedule[i] for slots 0 to 11 expects an item there.
    /// </summary>
    public class PanelSchedule : PanelBase
    {
        /// <summary>
        /// Tab buttons; TabOnClick matches them by GameObject name, and the tab at index i opens
        /// plan type i + 1.
        /// </summary>
        [SerializeField] private UIButton[]               _pageButton = new UIButton[3];	/** 課程類別按鈕 */
        /// <summary>
        /// Hold time given to each row's UILongPress before the lesson info popup opens.
        /// </summary>
        [SerializeField] private float                    _longPressDuration;								/** 進度條增加的延遲時間(跑馬燈延遲) */
        /// <summary>
        /// Lesson rows; row i always shows _curList[i], so every handler maps a pressed row back to
        /// its lesson by index. Rows are only ever added, by AddLessonItem, and hidden rows are
        /// reused.
        /// </summary>
        [SerializeField] private List<LessonItem>         _lessonList = new List<LessonItem>();			/** 課程項目List */
        [SerializeField] private UIToggle[]               _scheduleToggle;								/** 進階/豪華行程開關list */
        [SerializeField] private UILabel[]                _scheduleItemNumLabel;						/** 進階/豪華行程文字 */
        [SerializeField] private UIButton                 _advancedButton;								/** 進階行程按鈕 */
        [SerializeField] private UIButton                 _premiumButton;								/** 豪華行程按鈕 */
        /// <summary>
        /// Day slot icons, one per plannable day; the index matches _schedule, _dayScheduled,
        /// _dayLocked and the other per-slot arrays.
        /// </summary>
        [SerializeField] private UISprite[]               _scheduleSprite    = new UISprite[12];		/** 行程格子 */
        [SerializeField] private UISprite[]               _frameSprite       = new UISprite[12];		/** Lv框 */
        [SerializeField] private TweenPosition[]          _iconTween         = new TweenPosition[12];	/** 放上時icon tween */
        /// <summary>
        /// Highlight per slot; SetGuideLight lights at most one, and MenuIconOnDrop reads which one
        /// is lit to choose the drop target.
        /// </summary>
        [SerializeField] private UISprite[]               _lightSprite       = new UISprite[12];		/** GUIDE */
        [SerializeField] private GameObject[]             _cancelMark        = new GameObject[12];		/** X */
        /// <summary>
        /// Current attribute labels; label i shows BasicAttrType i + 1, and label 12 is written by
        /// SetFatigueBar with the clamped fatigue value.
        /// </summary>
        [SerializeField] private UILabel[]                _attributes        = new UILabel[13];		/** 屬性名稱 */
        /// <summary>
        /// Result preview rows, filled from index 0 with only the attributes that would change;
        /// rows left over are hidden.
        /// </summary>
        [SerializeField] private UILabel[]                _attributeName     = new UILabel[12];			/** 屬性行程後value */
        [SerializeField] private UILabel[]                _attributeResult   = new UILabel[12];
        [SerializeField] private UILabel[]                _attributeDiff     = new UILabel[12];
        /// <summary>
        /// Resting local positions of the slot icons, captured in OnPanelAwake and used as the end
        /// point of the fly-in tween.
        /// </summary>
        private Vector3[]                                 _oriSchedulePos    = new Vector3[12];			/** 放上時ICON原始位置 */
        /// <summary>
        /// Index 0 is a row's normal color and index 1 its pressed color, both read from the first
        /// row; UpdateListButtonColor gives the selected row the pressed color as its normal state.
        /// </summary>
        private Color[]                                   _menuBtnColor      = new Color[2];				/** 選單按鈕底色 */
        [SerializeField] private UIButton                 _okButton;									/** 確定按鈕 */
        [SerializeField] private UIButton                 _clearButton;									/** 清除按鈕 */
        [SerializeField] private UIButton                 _homeButton;									/** 回首頁按鈕 */
        [SerializeField] private UISprite                 _fatigueSprite;								/** 疲勞邊框 */
        [SerializeField] private UILabel[]                _ownMoney          = new UILabel[2];			/** 資源數量 */
        [SerializeField] private UILabel[]                _totalCost         = new UILabel[2];			/** 花費資源總數 */
        /// <summary>
        /// True when a slot holds a real choice; false slots hold the default lesson item and are
        /// left out of the fatigue and attribute sums.
        /// </summary>
        private bool[]                                    _dayScheduled      = new bool[12];			/** 每天是否已排行程過 */
        /// <summary>
        /// True for slots filled from a fixed date schedule, the player's saved schedule or the
        /// forced schedule; these cannot be cleared, replaced or used as a drop target.
        /// </summary>
        private bool[]                                    _dayLocked         = new bool[12];			/** 每天是否是強制塞入的行程 */
        [SerializeField] private UIButton                 _plusGemButton;								/** +gem按鈕 */
        [SerializeField] private UIButton                 _plusGoldButton;								/** +gold按鈕 */
        [SerializeField] private UIButton                 _attrButton;									/** 屬性介面按鈕 */
        [SerializeField] private UIButton                 _resultButton;								/** 排行程結果按鈕 */
        [SerializeField] private GameObject               _attrUI;										/** 屬性UI */
        [SerializeField] private GameObject               _resultUI;									/** 預期結果UI */
        [SerializeField] private GameObject               _lessonInfoUI;								/** 行程介紹UI */
        [SerializeField] private UILabel                  _lessonName;									/** 行程名稱 */
        [SerializeField] private UILabel                  _lessonDesc;									/** 行程簡述 */
        [SerializeField] private UILabel                  _lessonPlus;									/** 行程+ */
        [SerializeField] private UILabel                  _lessonMinus;									/** 行程- */
        [SerializeField] private UILabel                  _lessonTimes;									/** 等級 */
        [SerializeField] private UICustomScrollView       _attrInfoScrollView;							/** 結果UI的ScrollView */
        [SerializeField] private UICustomGrid             _menuGrid;									/** 行程格式 */
        [SerializeField] private GameObject               _lessonItem;									/** 行程Prefab */
        [SerializeField] private UJUIPlaysound            _scheduleSound;								/** sound effect for put schedule */
        [SerializeField] private TweenPosition            _resultTween;									/** tween for result panel */
        /// <summary>
        /// Lesson held by every open slot; InitScheduleUI and ClearSchedule put it back there.
        /// </summary>
        [SerializeField] private int                      _defaultLessonID = 23;  /** 第二個page的第一個行程 */
        /// <summary>
        /// Lesson always placed in the thirteenth slot.
        /// </summary>
        [SerializeField] private int                      _sundayLessonID  = 22;  /** 休假 */
        /// <summary>
        /// Fatigue bar width at a value of 100; SetFatigueBar scales linearly between _minBarWidth
        /// and this.
        /// </summary>
        private int                                       _maxBarWidth     = 626; /** 精神條最大寬度 */
        private int                                       _minBarWidth     = 24;  /** 精神條最小寬度 */
        /// <summary>
        /// Number of attribute entries read from a lesson's data, through indices 1 to 5.
        /// </summary>
        private int                                       attrUpNum         = 5;				/** ScheduleDesign的屬性增減數量 */
        [SerializeField] private UIDragDropRoot           _dragDropRoot;
        /// <summary>
        /// The first UIPlayTween found for each tween group, keyed by group number.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, UIPlayTween> _tweens;

        private Color                                        _colorUp          = new Color(2F / 255F, 129F / 255F, 52F / 255F);
        private Color                                        _colorDown        = new Color(1F, 0F, 0F);
        /// <summary>
        /// Index of the selected lesson row, or -1 for none; MenuIconOnDrop uses it as the index
        /// into _curList for the lesson being dropped.
        /// </summary>
        private int                                          _curSelectItem    = -1;
        /// <summary>
        /// Current game day; slot i covers date _gameDay + i + 1.
        /// </summary>
        private int                                          _gameDay          = 1;
        /// <summary>
        /// First slot whose _dayScheduled is false, or 12 when all twelve plannable slots are
        /// filled; set only by UpdateDayPointer.
        /// </summary>
        private int                                          _dayPointer       = 0;
        private TweenColor                                   _tweenGemLabel;
        private TweenColor                                   _tweenGoldLabel;
        /// <summary>
        /// Owned gem and gold; UpdateTotalCost compares the spirit total against gems and the money
        /// total against gold.
        /// </summary>
        private long                                         _ownGem           = 0;
        private long                                         _ownGold          = 0;
        private PlayerSchedule                               _playerSchedule;
        /// <summary>
        /// Thirteen entries: twelve plannable days plus a last slot fixed to _sundayLessonID.
        /// Totals and counts stop before the last entry.
        /// </summary>
        private ScheduleItem[]                               _schedule         = new ScheduleItem[13];
        private List<ScheduleItem>                           _curList;
        private BasicAttrs                                   _basicAttrs;
        private DateDesignTable                              _dateTable;
        private ScheduleDesignTable                          _scheduleTable;
        private LessonDesignTable                            _lessonTable;
        private IconDesignTable                              _iconTable;
        private ValueDesignTable                             _attrTable;
        private SysMsgDesignTable                            _sysMsgTable;
        private ItemDesignTable                              _itemTable;
        /// <summary>
        /// Per attribute id, the summed min and max gains of all scheduled slots; rebuilt from
        /// scratch by each UpdateTotalCost and read by UpdateResult(null).
        /// </summary>
        private Dictionary<int, int>                         _tempMinAttrs     = new Dictionary<int, int>();
        private Dictionary<int, int>                         _tempMaxAttrs     = new Dictionary<int, int>();
        private ScheduleData                                 _scheduleData;
        /// <summary>
        /// Must be set before SetScheduleData: when true, the home, plus and plan toggle buttons
        /// are disabled and schedule id 22 is left out of the lesson list.
        /// </summary>
        public bool                                          showTutorial;
        /// <summary>
        /// True from PlayTweenGroup until that group's finished callback runs.
        /// </summary>
        public bool                                          isTweenPlaying;

        /// <summary>
        /// Outgoing events for button presses, toggle clicks and finished tween groups; set to null
        /// again in OnPanelDestroy.
        /// </summary>
        public EventDispatcher<PanelScheduleEvent> Event { get; private set; }

        private enum SymbolIcon
        {
            add = 15,
            sub = 16
        }

        #region Unity methods
        /// <summary>
        /// Wires every handler for the rows already present in the prefab; rows made later get the
        /// same wiring in AddLessonItem, so a change here must be made there too.
        /// </summary>
        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelScheduleEvent>();

            foreach (var page in _pageButton)
            {
                page.gameObject.GetAddComponent<UJUIEventListener>().onClick = TabOnClick;
            }

            _okButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = OkButtonOnClick;
            _clearButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = ClearButtonOnClick;
            _homeButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = HomeButtonOnClick;
            _plusGemButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = PlusGemOnClick;
            _plusGoldButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = PlusGoldOnClick;
            _resultButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = ResultOnClick;

            for (int i = 0; i < _lessonList.Count; i++)
            {
                _lessonList[i].gameObject.GetAddComponent<UIEventListener>().onClick = ListButtonOnClick;
                _lessonList[i].gameObject.GetAddComponent<UIEventListener>().onPress = ListButtonOnPress;
                _lessonList[i].scheduleButton.gameObject.GetAddComponent<UIEventListener>().onClick = ScheduleButtonOnClick;
                var iMove = _lessonList[i].gameObject.GetComponent<UIMoveItem>();
                iMove.Event.AddListener((int)MoveItemEvent.ITEM_ON_DRAG, MenuIconOnDrag);
                iMove.Event.AddListener((int)MoveItemEvent.ITEM_ON_DROP, MenuIconOnDrop);
                iMove.Event.AddListener((int)MoveItemEvent.ITEM_ON_MOVE, MenuIconOnMove);
                var longPress = _lessonList[i].gameObject.GetAddComponent<UILongPress>();
                longPress.duration = _longPressDuration;
                longPress.Event.AddListener((int)UILongPressEvent.LONG_PRESS, ListButtonOnLongPress);
            }
            
            // Row colors and slot atlases come from the first row, so with no rows the stored
            // colors stay default and the slots keep their own atlases.
            if (_lessonList.Count != 0)
            {
                var iButton = _lessonList[0].gameObject.GetComponent<UIButton>();
                _menuBtnColor[0] = iButton.defaultColor;
                _menuBtnColor[1] = iButton.pressed;

                for (int i = 0; i < _scheduleSprite.Length; i++)
                {
                    _scheduleSprite[i].atlas = _lessonList[0].icon.atlas;
                    _frameSprite[i].atlas    = _lessonList[0].frame.atlas;
                }
            }

            _tweens = new Dictionary<int, UIPlayTween>();
            foreach (var tween in gameObject.GetComponentsInChildren<UIPlayTween>())
            {
                // Only the first UIPlayTween of each group is kept and played; later ones in the
                // same group get no finished callback from here.
                if (_tweens.ContainsKey(tween.tweenGroup)) continue;
                tween.resetOnPlay          = true;
                _tweens[tween.tweenGroup]  = tween;
                // The delegate names its handler by string, so renaming OnPlayTweenGroupFinished
                // would unlink it without a compile error; the group number is passed as its
                // single parameter.
                var del                    = new EventDelegate(this, "OnPlayTweenGroupFinished");
                del.parameters[0]          = new EventDelegate.Parameter(tween.tweenGroup);
                EventDelegate.Add(tween.onFinished, del);
            }
            
            // Positions are captured here, before any placement moves the icons, because they are
            // the tween targets.
            for (int i = 0; i < _scheduleSprite.Length; i++)
            {
                _scheduleSprite[i].gameObject.GetAddComponent<UIEventListener>().onPress = ScheduleOnDrag;
                _scheduleSprite[i].gameObject.GetAddComponent<UIEventListener>().onClick = ScheduleOnClick;
                _oriSchedulePos[i] = _scheduleSprite[i].transform.localPosition;
            }

            for (int i = 0; i < _scheduleSprite.Length; i++)
            {
                _scheduleSprite[i].spriteName = "none";
                _frameSprite[i].spriteName    = "none";
                _scheduleSprite[i].gameObject.SetActive(false);
            }
            
            for (int i = 0; i < _attributeName.Length; i++)
            {
                _attributeName[i].text   = string.Empty;
                _attributeResult[i].text = string.Empty;
                _attributeDiff[i].text   = string.Empty;
            }

            _tweenGemLabel  = _ownMoney[0].gameObject.GetComponent<TweenColor>();
            _tweenGoldLabel = _ownMoney[1].gameObject.GetComponent<TweenColor>();
            // Rebuilds the result panel each time its slide tween ends.
            EventDelegate.Add(_resultTween.onFinished, RefleshResultUI);

            _scheduleToggle[0].gameObject.GetAddComponent<UJUIEventListener>().onClick = SchdeuleToggleOnclick;
            _scheduleToggle[1].gameObject.GetAddComponent<UJUIEventListener>().onClick = SchdeuleToggleOnclick;

        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
            // optionCanBeNone is raised briefly so a tab whose startsActive is false can be
            // switched off, then lowered again; each tab returns to its starting state on every
            // enable.
            for (int i = 0; i < _pageButton.Length; i++)
            {
                var iToggle = _pageButton[i].GetComponent<UIToggle>();
                iToggle.optionCanBeNone = true;
                iToggle.value = iToggle.startsActive;
                iToggle.optionCanBeNone = false;
            }
    
            _lessonInfoUI.SetActive(false);
            _lessonDesc.text = string.Empty;
            _curSelectItem   = -1;
            UpdateListButtonColor();
            // Reopening the panel always starts on the attribute view rather than the result
            // preview.
            SwitchToAttributeUI();

        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        /// <summary>
        /// On pause, removes any drag clone left under the drag root and turns off every slot
        /// highlight, so a drag cut off by the pause leaves nothing behind.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                // clear the schedule drag
                if (_dragDropRoot != null)
                {
                    NGUITools.DestroyChildren(_dragDropRoot.gameObject.transform);
                }
                // clear the light
                SetGuideLight(-1);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Sets the design data.
        /// </summary>
        /// <param name="attrTable">Attr table.</param>
        /// <param name="dateTable">Date table.</param>
        /// <param name="iconTable">Icon table.</param>
        /// <param name="lessonTable">Lesson table.</param>
        /// <param name="scheduleTable">Schedule table.</param>
        public void SetDesignData(ValueDesignTable attrTable, DateDesignTable dateTable, IconDesignTable iconTable, LessonDesignTable lessonTable, ScheduleDesignTable scheduleTable, SysMsgDesignTable sysMsgTable, ItemDesignTable itemTable)
        {
            // All seven tables are stored; DesignDataLoaded checks only the first five, while
            // SetTab and SetLessonInfoTip also read the sys message and item tables.
            _attrTable = attrTable;
            _dateTable = dateTable;
            _iconTable = iconTable;
            _lessonTable = lessonTable;
            _scheduleTable = scheduleTable;
            _sysMsgTable   = sysMsgTable;
            _itemTable     = itemTable;
        }

        /// <summary>
        /// Sets the game day.
        /// </summary>
        /// <param name="gameDay">Game day.</param>
        public void SetGameDay(int gameDay)
        {
            // Slot state is discarded only when the day actually changes; calling again with the
            // same day keeps the choices in progress, and InitScheduleUI leaves slots that are
            // already filled in place.
            if (_gameDay != gameDay)
            {
                // reset the ui
                for (int i = 0; i < _scheduleSprite.Length; i++)
                {
                    _scheduleSprite[i].spriteName = "none";
                    _frameSprite[i].spriteName    = "none";
                    _scheduleSprite[i].gameObject.SetActive(false);
                }

                // The new arrays leave every _schedule entry null until InitScheduleUI fills them,
                // so SetScheduleData must follow before anything reads the slots.
                _schedule     = new ScheduleItem[13];
                _dayScheduled = new bool[12];
                _dayLocked    = new bool[12];
            }
            


            _gameDay = gameDay;
        }

        /// <summary>
        /// Sets the player data.
        /// </summary>
        /// <param name="playerSchedule">Player schedule.</param>
        /// <param name="money">Money.</param>
        public void SetPlayerData(PlayerSchedule playerSchedule, long money)
        {
            _playerSchedule   = playerSchedule;
            // Only stores the gem count; the labels are written by SetMoney, and gold is not
            // touched here.
            _ownGem           = money;
        }

        /// <summary>
        /// Sets the money.
        /// </summary>
        /// <param name="gem">Gem.</param>
        /// <param name="gold">Gold.</param>
        public void SetMoney(long gem, long gold)
        {
            // The labels change at once, but the red shortage state and the OK button only follow
            // on the next UpdateTotalCost.
            _ownGem                 = gem;
            _ownGold                = gold;

            _ownMoney[0].text       = _ownGem.ToString();
            _ownMoney[1].text       = _ownGold.ToString();
        }

        /// <summary>
        /// Sets the attribute.
        /// </summary>
        /// <param name="attrs">Attrs.</param>
        public void SetAttribute(BasicAttrs attrs)
        {
            _basicAttrs = attrs;
        }

        /// <summary>
        /// Sets the schedule data.
        /// </summary>
        /// <param name="scheduleData">Schedule data.</param>
        public void SetScheduleData(ScheduleData scheduleData)
        {
            // Call last, after SetDesignData, SetGameDay, SetPlayerData, SetAttribute and
            // SetMoney: InitScheduleUI returns early without the tables, and it reads the player
            // schedule, attributes and money. The free plan tab is always the first one shown.
            _scheduleData = scheduleData;
            InitScheduleUI();
            SetTab((int)Schedule.ChargeType.PLAN_FOR_FREE);
            if (showTutorial)
            {
                _homeButton.isEnabled        = false;
                _plusGemButton.isEnabled     = false;
                _plusGoldButton.isEnabled    = false;
                _scheduleToggle[0].gameObject.GetComponent<UIButton>().isEnabled = false;
                _scheduleToggle[1].gameObject.GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                _homeButton.isEnabled        = true;
                _plusGemButton.isEnabled     = true;
                _plusGoldButton.isEnabled    = true;
                _scheduleToggle[0].gameObject.GetComponent<UIButton>().isEnabled = true;
                _scheduleToggle[1].gameObject.GetComponent<UIButton>().isEnabled = true;
            }
        }

        /// <summary>
        /// Changes the schedule.
        /// </summary>
        /// <param name="dayId">Day identifier.</param>
        /// <param name="scheduleId">Schedule identifier.</param>
        public void ChangeSchedule(int dayId, int scheduleId)
        {
        }

        /// <summary>
        /// Sets the empty schedule.
        /// </summary>
        /// <param name="scheduleId">Schedule identifier.</param>
        public void SetEmptySchedule(int scheduleId)
        {
            // Fills every slot the player left open with the given lesson, marked as scheduled but
            // not locked, so it can still be cleared; the fixed last slot lies outside
            // _dayScheduled and is not touched.
            for (int i = 0; i < _dayScheduled.Length; i++)
            {
                if (!_dayScheduled[i])
                {
                    _dayScheduled[i] = true;
                    _schedule[i] = _scheduleData.GetScheduleItem(scheduleId);
                }
            }
            UpdateScheduleUI();
            UpdateDayPointer();
            UpdateTotalCost();
        }

        /// <summary>
        /// Determines whether this instance has empty schedule.
        /// </summary>
        /// <returns><c>true</c> if this instance has empty schedule; otherwise, <c>false</c>.</returns>
        public bool HasEmptySchedule()
        {
            // Only the twelve plannable slots are checked; the fixed last slot never counts as
            // open.
            for (int i = 0; i < _dayScheduled.Length; i++)
            {
                if (!_dayScheduled[i])
                {
                    return true;
                }
            }
            return false;
        }

        public ScheduleItem[] GetSchedule()
        {
            // Returns the panel's own array, not a copy, so changes made by the caller show up in
            // later totals and events.
            return _schedule;
        }

        /// <summary>
        /// Sets the schedule toggle.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="toggle">If set to <c>true</c> toggle.</param>
        public void SetScheduleToggle(int index, bool toggle)
        {
            _scheduleToggle[index].value = toggle;
        }

        /// <summary>
        /// Gets the schedule toggle.
        /// </summary>
        /// <returns><c>true</c>, if schedule toggle was gotten, <c>false</c> otherwise.</returns>
        /// <param name="index">Index.</param>
        public bool GetScheduleToggle(int index)
        {
            return _scheduleToggle[index].value;
        }

        /// <summary>
        /// Sets the schedule item count.
        /// </summary>
        /// <param name="advanceNum">Advance number.</param>
        /// <param name="premiumNum">Premium number.</param>
        public void SetScheduleItemNum(int advanceNum, int premiumNum)
        {
            // Labels are written only when at least two exist; index 0 gets the first count and
            // index 1 the second, each in parentheses.
            if (_scheduleItemNumLabel != null)
            {
                if (_scheduleItemNumLabel.Length > 1)
                {
                    _scheduleItemNumLabel[0].text = string.Format("({0})", advanceNum);
                    _scheduleItemNumLabel[1].text = string.Format("({0})", premiumNum);
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Determines if the design data is loaded.
        /// </summary>
        /// <returns><c>true</c> if is design data loaded; otherwise, <c>false</c>.</returns>
        private bool DesignDataLoaded()
        {
            // Each table is tested through its conversion to bool; the sys message and item tables
            // are not part of this check.
            return (_attrTable && _dateTable && _iconTable && _lessonTable && _scheduleTable);
        }



        /// <summary>
        /// Plays the tween group.
        /// </summary>
        /// <param name="group">Group.</param>
        /// <param name="forward">If set to <c>true</c> forward.</param>
        public void PlayTweenGroup(PanelScheduleTweenGroup group, bool forward)
        {
            // The enum value is the tweenGroup number collected in OnPanelAwake; an unknown group
            // only logs a warning and leaves isTweenPlaying unchanged.
            int key = (int) group;
            if (_tweens.ContainsKey(key))
            {
                isTweenPlaying = true;
                _tweens[key].Play(forward);
            }
            else
            {
                Log.Warn("No 'UIPlayTween' component to play tween group {0}", key);
            }
        }

        /// <summary>
        /// Raises the play tween group finished event.
        /// </summary>
        /// <param name="group">Group.</param>
        void OnPlayTweenGroupFinished(int group)
        {
            // Called through the string-named delegate built in OnPanelAwake; the group number is
            // passed on so listeners can tell which group ended.
            isTweenPlaying = false;
            Event.Dispatch(PanelScheduleEventType.PLAY_TWEEN_FINISHED, new PanelScheduleEvent(group));
        }

        private void SwitchToAttributeUI()
        {
            // The two views swap by sliding 855 units along x; only one of them sits at the origin
            // at a time.
            _attrUI.transform.localPosition   = new Vector3(0F, -24F, 0F);
            _resultUI.transform.localPosition = new Vector3(855F, -24f, 0F);
        }

        private void SwitchToResultUI()
        {
            _attrUI.transform.localPosition   = new Vector3(-855F, -24f, 0F);
            _resultUI.transform.localPosition = new Vector3(0F, -24F, 0F);
        }

        /// <summary>
        /// 初始化行程
        /// </summary>
        private void InitScheduleUI()
        {
            // Does nothing until both the schedule data and the five checked tables are present.
            if(_scheduleData == null)
                return;
            
            if (!DesignDataLoaded())
            {
                return;
            }
            
            // Walks all thirteen slots. For each date, a fixed schedule from the date table wins,
            // then the player's saved choice for that date, then the forced schedule id. Example:
            // with _gameDay 5, slot 0 looks up date 6 and slot 12 date 18.
            for (int i = 0; i < _schedule.Length; i++)
            {
                var iDateData = _dateTable.GetDesignData(_gameDay + i + 1);
                var iScheduleId = 0;
                if (iDateData != null && iDateData.fixedSchedule != 0)
                {
                    iScheduleId = iDateData.fixedSchedule;
                }
                else if (_playerSchedule[_gameDay + i + 1] != 0)
                {
                    iScheduleId = _playerSchedule[_gameDay + i + 1];
                }
                else if (_playerSchedule.ForcedScheduleId != 0)
                {
                    iScheduleId = _playerSchedule.ForcedScheduleId;
                }

                // Any id found locks slots 0 to 11; the last slot ignores it and always takes the
                // rest lesson.
                if (iScheduleId != 0 && i + 1 != _schedule.Length)
                {
                    _dayLocked[i] = true;
                    _dayScheduled[i] = true;
                    _schedule[i] = _scheduleData.GetScheduleItem(iScheduleId);
                }
                else if (i + 1 == _schedule.Length)
                {
                    _schedule[i] = _scheduleData.GetScheduleItem(_sundayLessonID);
                }
                else if (_schedule[i] == null)
                {
                    // Looks 13 dates back for a remembered choice at the same slot position.
                    // Example: _gameDay 14, slot 0 gives 14 + 0 + 1 - 13 = 2. A remembered lesson
                    // that is still available is placed as scheduled but unlocked; otherwise the
                    // slot gets the default lesson and stays open.
                    int iDay = _gameDay + i + 1 - 13;
                    ScheduleItem iScheduleItem = null;
                    int iId = 0;
                    if (_playerSchedule.scheduleTemp.ContainsKey(iDay))
                    {
                        iId = _playerSchedule.scheduleTemp[iDay];
                        if (_scheduleData.IsAvailable(iId))
                            iScheduleItem = _scheduleData.GetScheduleItem(iId);
                    }
                    if (iScheduleItem != null)
                    {
                        _dayScheduled[i] = true;
                        _schedule[i] = iScheduleItem;
                    }
                    else
                    {
                        _schedule[i]     = _scheduleData.GetScheduleItem(_defaultLessonID);
                    }
                }
            }
            // Attributes are drawn before the totals because UpdateTotalCost then redraws the
            // fatigue bar with the planned end value.
            InitAttributeUI();
            UpdateScheduleUI();
            UpdateDayPointer();
            UpdateTotalCost();
        }

        private void UpdateScheduleUI()
        {
            // Redraws every slot from state alone: scheduled slots show their lesson's icon, with
            // the X mark only when unlocked, and open slots are blanked.
            for (int i = 0; i < _scheduleSprite.Length; i++)
            {
                if (_schedule[i] != null && _dayScheduled[i])
                {
                    int iIconId = _scheduleData.GetScheduleItem(_schedule[i].scheduleId).iconId;
                    _scheduleSprite[i].gameObject.SetActive(true);
                    var iCtrl = _scheduleSprite[i].gameObject.GetAddComponent<AssignAtlasCtrl>();
                    iCtrl.SetIconAtlasById(iIconId);

                    if (_dayLocked[i])
                    {
                        _cancelMark[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        _cancelMark[i].gameObject.SetActive(true);
                    }
                    
                }
                else
                {
                    _scheduleSprite[i].spriteName = "none";
                    _frameSprite[i].spriteName    = "none";
                    _scheduleSprite[i].gameObject.SetActive(false);
                }
                
                // The level frame is set from the slot's lesson whether or not the slot is
                // scheduled, so an open slot gets the default lesson's frame.
                IconDesignData iFrame = null;
                if (_schedule[i].data != null && _schedule[i].data.levelIcon != 0)
                {
                    iFrame = _iconTable.GetDesignData(_schedule[i].data.levelIcon);
                }
                
                if (iFrame != null)
                {
                    _frameSprite[i].spriteName = iFrame.iconName;
                  _frameSprite[i].MakePixelPerfect();
                }
                else
                {
                    _frameSprite[i].spriteName = "none";
                }
            }
        }

        /// <summary>
        /// Initializes the attribute UI.
        /// </summary>
        private void InitAttributeUI()
        {
            // Label i is paired with BasicAttrType i + 1, so the enum order must match the label
            // order; fatigue is drawn by SetFatigueBar instead of its own label here.
            for (int i = 0; i < _attributes.Length; i++)
            {
                BasicAttrType iAttrType = (BasicAttrType)(i + 1);
                if (iAttrType == BasicAttrType.Fatigue)
                {
                    SetFatigueBar(_basicAttrs[iAttrType]);
                }
                else
                {
                    _attributes[i].text = _basicAttrs[iAttrType].ToString();
                }
            }
        }

        /// <summary>
        /// Sets the fatigue bar.
        /// </summary>
        /// <param name="value">Value.</param>
        private void SetFatigueBar(int value)
        {
            // The value is clamped to 0..100 and mapped linearly onto the bar. Example: 50 gives
            // 50 / 100 * (626 - 24) + 24 = 325; 0 gives 24 and 100 gives 626.
            float currValue   = Mathf.Clamp(value, 0, 100);
            float maxValue    = 100F;
            _attributes[12].text = currValue.ToString();
            if (currValue > maxValue)
            {
                _fatigueSprite.width = _maxBarWidth;
            }
            else if (currValue < 0.0f)
            {
                _fatigueSprite.width = _minBarWidth;
            }
            else
            {
                _fatigueSprite.width = (int)(currValue / maxValue * (_maxBarWidth - _minBarWidth) + _minBarWidth);
            }
        }

        /// <summary>
        /// Adds the lesson item.
        /// </summary>
        private void AddLessonItem()
        {
            // Makes a new row under the menu grid with the same click, press, schedule button,
            // drag and long-press wiring that OnPanelAwake gives the prefab rows, and appends it
            // so its index matches the next lesson in _curList.
            GameObject iGameObj  = Instantiate(_lessonItem) as GameObject;
            LessonItem iLessItem = iGameObj.gameObject.GetComponent<LessonItem>();
            iGameObj.gameObject.transform.parent   = _menuGrid.transform;
            iGameObj.transform.localScale          = Vector3.one;
            iGameObj.gameObject.GetAddComponent<UIEventListener>().onClick = ListButtonOnClick;
            iGameObj.gameObject.GetAddComponent<UIEventListener>().onPress = ListButtonOnPress;
            iLessItem.scheduleButton.gameObject.GetAddComponent<UIEventListener>().onClick = ScheduleButtonOnClick;
            var iMove = iGameObj.gameObject.GetComponent<UIMoveItem>();
            iMove.Event.AddListener((int)MoveItemEvent.ITEM_ON_DRAG, MenuIconOnDrag);
            iMove.Event.AddListener((int)MoveItemEvent.ITEM_ON_DROP, MenuIconOnDrop);
            iMove.Event.AddListener((int)MoveItemEvent.ITEM_ON_MOVE, MenuIconOnMove);
            _lessonList.Add(iLessItem);
            var iLongPress = iGameObj.gameObject.GetAddComponent<UILongPress>();
            iLongPress.duration = _longPressDuration;
            iLongPress.Event.AddListener((int)UILongPressEvent.LONG_PRESS, ListButtonOnLongPress);
        }

        /// <summary>
        /// Updates the lesson cost.
        /// </summary>
        private void UpdateLessonCost()
        {
            // Decides for each listed lesson whether it can still be placed, counting the slots
            // that already hold it. Rows disabled here can neither be dragged nor sent by their
            // schedule button.
            for (int i = 0; i < _curList.Count; i++)
            {
                var iMove  = _lessonList[i].gameObject.GetComponent<UIMoveItem>();
                if (_curList[i].itemId != 0 && _curList[i].itemId != 1)
                {
                    int iOwnItem    = _scheduleData.GetOwnItem(_curList[i].itemId);
                    int iScheduled  = GetScheduleCount(_curList[i].scheduleId);
                    // Example: 10 owned, cost 3, two placed gives 4 left; at 0 or less, or below
                    // one lesson's cost, the row cannot be dragged or added.
                    int iResult     = iOwnItem - iScheduled * _curList[i].itemCost;
                    if (iResult <= 0 || iResult < _curList[i].itemCost)
                    {
                        // The count shown is never below 0.
                        iResult = Mathf.Max(iResult, 0);
                        iMove.enabled = false;
                        _lessonList[i].scheduleButton.isEnabled = false;
                        _lessonList[i].SetIconActive(false);
                    }
                    else
                    {
                        iMove.enabled = true;
                        _lessonList[i].scheduleButton.isEnabled = true;
                        _lessonList[i].SetIconActive(true);
                    }
                    _lessonList[i].costLabel.text = iResult.ToString();
                }
                else
                {
                    // 工作內建判斷
                    ScheduleDesignData iData = _scheduleTable.GetDesignData(_curList[i].scheduleId);
                    // Work lessons are limited by how many times the player schedule allows the
                    // job, minus the slots already holding it. Example: 3 allowed and 3 placed
                    // leaves 0, so the row is disabled; this branch does not rewrite the cost
                    // label.
                    if (iData.type == ScheduleType.WORKPUBLISH)
                    {
                        int iOwnItem = _playerSchedule.GetJobScheduleCanDoTimes(_curList[i].scheduleId);
                        int iScheduled = GetScheduleCount(_curList[i].scheduleId);
                        int iResult = iOwnItem - iScheduled;
                        if (iResult <= 0)
                        {
                            iMove.enabled = false;
                            _lessonList[i].scheduleButton.isEnabled = false;
                            _lessonList[i].SetIconActive(false);
                        }
                        else
                        {
                            iMove.enabled = true;
                            _lessonList[i].scheduleButton.isEnabled = true;
                            _lessonList[i].SetIconActive(true);
                        }
                    }
                    else
                    {
                        // Lessons with item id 0 or 1 that are not work stay placeable here;
                        // running short of money only disables OK in UpdateTotalCost.
                        iMove.enabled = true;
                        _lessonList[i].scheduleButton.isEnabled = true;
                        _lessonList[i].SetIconActive(true);
                    }
                }

            }
        }

        /// <summary>
        /// Sets the tab.
        /// </summary>
        /// <param name="planType">Plan type.</param>
        private void SetTab(int planType)
        {
            if (!DesignDataLoaded()) {
                return;
            }
            
            if(_scheduleData == null)
                return;
                
            // Every row is hidden first and only rows up to the new list's length are shown again,
            // so rows left over from a longer tab stay hidden.
            for (int i = 0; i < _lessonList.Count; i++)
            {
                _lessonList[i].gameObject.SetActive(false);
            }
            _curList = _scheduleData.GetScheduleListByType(planType);

            for (int i = 0; i < _curList.Count; i++)
            {
                // In the tutorial id 22 is skipped but its index is still consumed, so its row
                // stays hidden and row indices stay aligned with _curList.
                if (showTutorial && _curList[i].scheduleId == 22)
                    continue;
                
                IconDesignData iIcon = _iconTable.GetDesignData(_curList[i].iconId);
                IconDesignData iFrame = null;
                
                if (_curList[i].data != null && _curList[i].data.levelIcon != 0)
                {
                    iFrame = _iconTable.GetDesignData(_curList[i].data.levelIcon);
                }

                // Creates rows on demand until row i exists.
                while (_lessonList.Count < i + 1)
                {
                    AddLessonItem();
                }

                var iMove  = _lessonList[i].gameObject.GetComponent<UIMoveItem>();
                iMove.enabled = true;
                _lessonList[i].gameObject.SetActive(true);
                _lessonList[i].SetIconActive(true);
                // The lesson's sort value sets the row's y before the grid repositions the rows.
                _lessonList[i].transform.localPosition  = new Vector3(0, -_curList[i].sort, 0);
                _lessonList[i].nameLabel.text           = _curList[i].name;
                _lessonList[i].costIcon.gameObject.SetActive(true);

                var iAssignAtlasCtrl = _lessonList[i].icon.gameObject.GetAddComponent<AssignAtlasCtrl>();
                iAssignAtlasCtrl.SetIconAtlasById(_curList[i].iconId);
                var iAssignAtlasCtrl2 = _lessonList[i].costIcon.gameObject.GetAddComponent<AssignAtlasCtrl>();
                // Item id 0 is shown as item 2. Items 1 and 2 use the item's icon id directly on
                // the plain background; any other item takes its sprite name from the icon table,
                // drawn from the lesson icon's atlas, on the advanced background.
                var iItemId = _curList[i].itemId == 0 ? 2 : _curList[i].itemId;
                var iItemData = _itemTable.GetDesignData(iItemId);
                if (iItemId == 2 || iItemId == 1)
                {
                    iAssignAtlasCtrl2.SetIconAtlasById(iItemData.icon);
                    _lessonList[i].SetAdvancedBackground(false);
                }
                else
                {
                    var iIconData = _iconTable.GetDesignData(iItemData.icon);
                    iAssignAtlasCtrl2.SetAtlas(GuiPathDefine.ICONROOT, iIcon.atlasName, iIconData.iconName);
                    _lessonList[i].SetAdvancedBackground(true);
                }

                // Cost text: the money earned if any; for id 22 a system message with the cost
                // icon hidden; the item cost for item 1; otherwise the money cost. Both costs get
                // a leading minus.
                if (_curList[i].moneyGet != 0)
                {
                    _lessonList[i].costLabel.text = _curList[i].moneyGet.ToString();
                }
                else if (_curList[i].scheduleId == 22)
                {
                    var iText = _sysMsgTable.GetDesignData(223).text;
                    _lessonList[i].costLabel.text = iText;
                    _lessonList[i].costIcon.gameObject.SetActive(false);
                }
                else if (_curList[i].itemId == 1)
                {
                    _lessonList[i].costLabel.text = string.Format("-{0}", _curList[i].itemCost.ToString());
                }
                else
                {
                    _lessonList[i].costLabel.text = string.Format("-{0}", _curList[i].moneyCost.ToString());
                }

                
                if (iFrame != null)
                {
                    _lessonList[i].frame.spriteName = iFrame.iconName;
                    _lessonList[i].frame.MakePixelPerfect();
                }
                else
                {
                    _lessonList[i].frame.spriteName = "none";
                }
            }
            
            // The scroll view is the grid's parent; it is reset before the grid lays the rows out
            // again.
            UICustomScrollView iScroll = _menuGrid.gameObject.transform.parent.GetComponent<UICustomScrollView>();
            iScroll.ResetPosition();
            _menuGrid.Reposition();
            UpdateListButtonColor();
            // Runs after the rows are filled so availability reflects the slots already placed.
            UpdateLessonCost();
        }

        /// <summary>
        /// Updates the result.
        /// </summary>
        /// <param name="scheduleItem">Scheduleitem.</param>
        private void UpdateResult(ScheduleItem scheduleItem)
        {
            // With a lesson, previews the current value plus that lesson's own range. With null,
            // previews the current value plus the summed ranges of all scheduled slots from
            // _tempMinAttrs and _tempMaxAttrs, so UpdateTotalCost must run first after any slot
            // change.
            SwitchToResultUI();
            int iCounter = 0;

            foreach (BasicAttrType attrType in System.Enum.GetValues(typeof(BasicAttrType)))
            {
                int iCurrAttr = _basicAttrs[attrType];
                int iMinAttrAdd = _tempMinAttrs.ContainsKey((int)attrType) ? _tempMinAttrs[(int)attrType] : 0;
                int iMaxAttrAdd = _tempMaxAttrs.ContainsKey((int)attrType) ? _tempMaxAttrs[(int)attrType] : 0;
                int iSelectMinAttrAdd = 0;
                int iSelectMaxAttrAdd = 0;
                // If a lesson lists the same attribute in two entries, the later entry replaces
                // the earlier one rather than adding to it.
                for (int i = 0; i < attrUpNum; i++)
                {
                    if (scheduleItem == null || scheduleItem.data == null)
                    {
                        break;
                    }
                    int iAttr = scheduleItem.data.GetAttribute(i + 1);
                    if (iAttr == (int)attrType)
                    {
                        iSelectMinAttrAdd = scheduleItem.data.GetMin(i + 1);
                        iSelectMaxAttrAdd = scheduleItem.data.GetMax(i + 1);
                    }
                }

                // Stops once every preview row is used; the remaining attributes are not shown.
                if (iCounter + 1 > _attributeName.Length)
                {
                    break;
                }

                // Example: current 50, summed gains 6 to 10 and no lesson given shows "56 ~ 60"
                // and "(6 ~ 10)". Results are clamped to 0..9999; the differences are not.
                int iResultMinAttr = scheduleItem == null ? iCurrAttr + iMinAttrAdd + iSelectMinAttrAdd : iCurrAttr + iSelectMinAttrAdd;
                int iResultMaxAttr = scheduleItem == null ? iCurrAttr + iMaxAttrAdd + iSelectMaxAttrAdd : iCurrAttr + iSelectMaxAttrAdd;

                int iDiffMin = scheduleItem == null ? iMinAttrAdd + iSelectMinAttrAdd : iSelectMinAttrAdd;
                int iDiffMax = scheduleItem == null ? iMaxAttrAdd + iSelectMaxAttrAdd : iSelectMaxAttrAdd;

                iResultMinAttr = iResultMinAttr < 0 ? 0 : iResultMinAttr;
                iResultMinAttr = iResultMinAttr > 9999 ? 9999 : iResultMinAttr;
                iResultMaxAttr = iResultMaxAttr < 0 ? 0 : iResultMaxAttr;
                iResultMaxAttr = iResultMaxAttr > 9999 ? 9999 : iResultMaxAttr;

                // Only attributes that would change get a row; the difference is red when its
                // minimum is negative and green otherwise.
                if (iDiffMin != 0 || iDiffMax != 0)
                {
                    _attributeName[iCounter].transform.parent.gameObject.SetActive(true);
                    _attributeName[iCounter].text = _attrTable.GetDesignData((int)attrType).name;
                    _attributeResult[iCounter].text = string.Format("{0} ~ {1}", iResultMinAttr, iResultMaxAttr);
                    _attributeDiff[iCounter].text = string.Format("({0} ~ {1})", iDiffMin, iDiffMax);
                    _attributeDiff[iCounter].color = iDiffMin < 0 ? _colorDown : _colorUp;
                    iCounter++;
                }
            }
            for (int i = iCounter; i < _attributeName.Length; i++)
            {
                _attributeName[i].transform.parent.gameObject.SetActive(false);
                _attributeName[i].text = string.Empty;
                _attributeResult[i].text = string.Empty;
                _attributeDiff[i].text = string.Empty;
            }

            // The grid inside the result scroll view is laid out after the rows are shown or
            // hidden, and the panel is then toggled to redraw.
            UICustomGrid iGrid = _attrInfoScrollView.gameObject.GetComponentInChildren<UICustomGrid>();
            _attrInfoScrollView.ResetPosition();
            iGrid.Reposition();
            RefleshResultUI();
        }

        /// <summary>
        /// Sets the lesson info tip.
        /// </summary>
        /// <param name="scheduleItem">Schedule item.</param>
        private void SetLessonInfoTip(ScheduleItem scheduleItem)
        {
            // Builds the text of the long-press popup; the English default formats apply only when
            // no sys message table is set.
            if (!DesignDataLoaded())
            {
                return;
            }
            
            _lessonName.text   = scheduleItem.name;
            _lessonDesc.text   = scheduleItem.info;
            _lessonPlus.text   = string.Empty;
            _lessonMinus.text  = string.Empty;
            _lessonTimes.text  = string.Empty;

            string iTwo = "{0}, {1}";
            string iPlus = "Plus: {0}";
            string iMinus = "Minus: {0}";
            string iLevel = string.Empty;
            if (_sysMsgTable != null)
            {
                iTwo   = (_sysMsgTable.GetDesignData(222)).text;
                iPlus  = (_sysMsgTable.GetDesignData(220)).text;
                iMinus = (_sysMsgTable.GetDesignData(221)).text;
                iLevel = (_sysMsgTable.GetDesignData(224)).text;
            }
            // Level text is shown only for type 1 lessons that still need more runs to level up.
            if (scheduleItem.type == 1 && scheduleItem.timesToLevelUp > 0)
            {
                _lessonTimes.text = string.Format(iLevel, scheduleItem.timesToLevelUp);
            }
            
            for (int i = 0; i < attrUpNum; i++)
            {
                if (scheduleItem.data != null && scheduleItem.data.GetAttribute(i + 1) != 0)
                {
                    int ivalue = scheduleItem.data.GetAttribute(i + 1);

                    int iMin = scheduleItem.data.GetMin(i + 1);
                    int iMax = scheduleItem.data.GetMax(i + 1);
					string iStr = string.Empty;
					// Negative ranges go to the minus line as positive amounts. Example: min -5
					// and max -2 show "name 2~5". Each later entry is joined to its line through
					// the two-part format.
					if (iMin < 0)
					{
						iStr = string.Format("{0} {1}~{2}", _attrTable.GetDesignData(ivalue).name, -iMax, -iMin);
						if (_lessonMinus.text == string.Empty)
						{
							_lessonMinus.text = iStr;
						}
						else
						{
							_lessonMinus.text = string.Format(iTwo, _lessonMinus.text, iStr);
                        }
					}
					else
					{
						iStr = string.Format("{0} {1}~{2}", _attrTable.GetDesignData(ivalue).name, iMin, iMax);
						if (_lessonPlus.text == string.Empty)
						{
							_lessonPlus.text = iStr;
						}
						else
						{
							_lessonPlus.text = string.Format(iTwo, _lessonPlus.text, iStr);
                        }
					}

                }
            }
            // Each line is wrapped in its heading format only if it received at least one entry.
            if (_lessonPlus.text != string.Empty)
            {
                _lessonPlus.text = string.Format(iPlus, _lessonPlus.text);
            }

            if (_lessonMinus.text != string.Empty)
            {
                _lessonMinus.text = string.Format(iMinus, _lessonMinus.text);
            }
        }

        /// <summary>
        /// Updates the list button color.
        /// </summary>
        private void UpdateListButtonColor()
        {
            for (int i = 0; i < _lessonList.Count; i++)
            {
                var iButton = _lessonList[i].gameObject.GetComponent<UIButton>();
                // Disabled rows keep their current look.
                if (!iButton.isEnabled) 
                    continue;
                // The selected row's normal color becomes the pressed color so it stays marked
                // after release; the state is reapplied at once.
                if (i == _curSelectItem)
                {
                    iButton.defaultColor = _menuBtnColor[1];
                    iButton.SetState(UIButtonColor.State.Normal, true);
                }
                else
                {
                    iButton.defaultColor = _menuBtnColor[0];
                    iButton.SetState(UIButtonColor.State.Normal, true);
                }
            }
        }

        /// <summary>
        /// Clears the schedule.
        /// </summary>
        /// <param name="idx">Index.</param>
        private void ClearSchedule(int idx)
        {
            // -1 and locked slots are ignored. The slot returns to the default lesson in the open
            // state, then the usual chain runs; UpdateTotalCost comes before UpdateResult(null) so
            // the preview uses the rebuilt sums.
            if (idx != -1)
            {
                if (_dayLocked[idx])
                {
                    return;
                }
                _frameSprite[idx].spriteName        = "none";
                _scheduleSprite[idx].spriteName     = "none";
                _scheduleSprite[idx].gameObject.SetActive(false);
                _dayScheduled[idx]                  = false;
                _schedule[idx]                      = _scheduleData.GetScheduleItem(_defaultLessonID);
                UpdateDayPointer();
                UpdateTotalCost(); 
                UpdateLessonCost();
                UpdateResult(null);
            }
        }

        /// <summary>
        /// Sets the guide light.
        /// </summary>
        /// <param name="idx">Index.</param>
        private void SetGuideLight(int idx)
        {
            // Lights only slot idx; -1, or any value outside 0..11, turns every highlight off.
            for (int i = 0; i < _frameSprite.Length; i++)
            {
                if (i == idx)
                {
                    _lightSprite[i].gameObject.SetActive(true);
                }
                else
                {
                    _lightSprite[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Updates the day pointer.
        /// </summary>
        private void UpdateDayPointer()
        {
            // Example: slots 0 to 2 scheduled and slot 3 open gives 3; with all twelve scheduled
            // it stays 12, which ScheduleButtonOnClick treats as full.
            _dayPointer = 12;
            for (int i = 0; i < _scheduleSprite.Length; i++)
            {
                if(!_dayScheduled[i])
                {
                    _dayPointer = i;
					break;
				}
            }
        }

        /// <summary>
        /// Updates the total Cost.
        /// </summary>
        private void UpdateTotalCost()
        {
            int iTotalSpirit = 0;
            int iTotalCost = 0;
            int iHealthyPoint = _basicAttrs[BasicAttrType.Fatigue];
            bool iIsEnable = true;
            _tempMinAttrs = new Dictionary<int, int>();
            _tempMaxAttrs = new Dictionary<int, int>();
            // Stops before the fixed last slot. Money cost and item 1 spirit cost are added for
            // every slot, open ones included, while fatigue and attribute sums come only from
            // scheduled slots.
            for (int i = 0; i < _schedule.Length - 1; i++)
            {
                iTotalCost = iTotalCost + _schedule[i].moneyCost;
                if (_schedule[i].itemId == 1)
                {
                    iTotalSpirit = iTotalSpirit + _schedule[i].itemCost;
                }
                if (_dayScheduled[i])
                {
                    // 疲勞計算要位於這邊
                    // 因為不同課程有不同的疲勞消耗
                    iHealthyPoint = iHealthyPoint + _schedule[i].fatigue;
                    // Fatigue is clamped after each day, so order matters. Example: starting at
                    // 90, +15 then -20 gives 100 then 80, not 85.
                    iHealthyPoint = iHealthyPoint < 0 ? 0 : iHealthyPoint;
                    iHealthyPoint = iHealthyPoint > 100 ? 100 : iHealthyPoint;
                    for (int j = 0; j < attrUpNum; j++)
                    {
                        if (_schedule[i].data != null && _schedule[i].data.GetAttribute(j + 1) != 0)
                        {
                            int iAttrId = _schedule[i].data.GetAttribute(j + 1);
                            int iMin = _schedule[i].data.GetMin(j + 1);
                            int iMax = _schedule[i].data.GetMax(j + 1);

                            // Sums per attribute id across all slots and all entries of each
                            // lesson.
                            if (_tempMinAttrs.ContainsKey(iAttrId))
                            {
                                _tempMinAttrs[iAttrId] += iMin;
                            }
                            else
                            {
                                _tempMinAttrs[iAttrId] = iMin;
                            }

                            if (_tempMaxAttrs.ContainsKey(iAttrId))
                            {
                                _tempMaxAttrs[iAttrId] += iMax;
                            }
                            else
                            {
                                _tempMaxAttrs[iAttrId] = iMax;
                            }
                        }
                    }
                }
            }

            // The bar shows the fatigue reached at the end of the planned days.
            SetFatigueBar(iHealthyPoint);
            _totalCost[0].text  = string.Format("-{0}", iTotalSpirit.ToString());
            _totalCost[1].text  = string.Format("-{0}", iTotalCost.ToString());
            
            // A shortage turns the owned label red and starts its color tween; either shortage
            // disables OK.
            if (iTotalSpirit > _ownGem)
            {
                _tweenGemLabel.enabled = true;
                _ownMoney[0].color    = Color.red;
                iIsEnable            &= false;
            }
            else
            {
                _tweenGemLabel.enabled = false;
                _ownMoney[0].color    = Color.white;
            }

            if (iTotalCost > _ownGold)
            {
                _tweenGoldLabel.enabled = true;
                _ownMoney[1].color    = Color.red;
                iIsEnable            &= false;
            }
            else
            {
                _tweenGoldLabel.enabled = false;
                _ownMoney[1].color    = Color.white;
            }

            if (iIsEnable)
            {
                _okButton.isEnabled      = true;
            }
            else
            {
                _okButton.isEnabled      = false;
            }

        }

        /// <summary>
        /// Gets the schedule count.
        /// </summary>
        /// <returns>The schedule count.</returns>
        /// <param name="scheduleId">Schedule identifier.</param>
        private int GetScheduleCount(int scheduleId)
        {   
            // Counts slots 0 to 11 holding the lesson, open ones included, since they still hold
            // the default lesson.
            int iResult = 0;
            for (int i = 0; i < _schedule.Length - 1; i++)
            {
                if (_schedule[i].scheduleId == scheduleId)
                {
                    iResult = iResult + 1;
                }
            }
            return iResult;
        }

        /// <summary>
        /// 工作要特別找到可以填的位置
        /// </summary>
        /// <returns>The job schedule can put index.</returns>
        /// <param name="index">Index.</param>
        /// <param name="scheduleId">Schedule identifier.</param>
        private int GetJobScheduleCanPutIndex(int index, int scheduleId)
        {
            // -1 comes back unchanged. Non-work lessons keep the given slot, even one that is
            // already scheduled. Work lessons scan forward from the given slot to slot 11 for the
            // first slot that is neither locked nor scheduled and whose date passes the work
            // rules, and return -1 when none does.
            if (index < 0)
            {
                return index;
            }
            ScheduleDesignData iData = _scheduleTable.GetDesignData(scheduleId);
            if (iData.type != ScheduleType.WORKPUBLISH)
            {
                return index;
            }
            // Example: index 9 checks slots 9, 10 and 11.
            int iLooptimes = 12 - index;
            for (int i = 1; i <= iLooptimes; i++)
            {
                // 已排程
                if (_dayLocked[index + i - 1])
                {
                    continue;
                }
                // 有意義的排程
                if (_dayScheduled[index + i - 1])
                {
                    continue;
                }
                // 工作內建判斷
                int iGameDay = _playerSchedule.Day + index + i;
                // Slot s = index + i - 1 is checked against date _playerSchedule.Day + s + 1, the
                // same offset InitScheduleUI uses with _gameDay. Example: Day 10 and slot 3 give
                // date 14.
                DateDesignData iDateData = _dateTable.GetDesignData(iGameDay);
                bool iIsAvailable = false;
                // Zero in a work rule means no restriction; the day must pass the day rule and,
                // when any weekday is set, match one of the set weekdays.
                if (iData.workInDay == 0 || iData.workInDay == iDateData.lesson)
                {
                    iIsAvailable = true;
                }
                bool iAnyWeekday = iData.workInWeekday1 != 0 || iData.workInWeekday2 != 0 || iData.workInWeekday3 != 0;
                bool iWeekdayMatch = (iData.workInWeekday1 != 0 && iData.workInWeekday1 == iDateData.week)
                    || (iData.workInWeekday2 != 0 && iData.workInWeekday2 == iDateData.week)
                    || (iData.workInWeekday3 != 0 && iData.workInWeekday3 == iDateData.week);
                if (iAnyWeekday && !iWeekdayMatch)
                {
                    iIsAvailable = false;
                }
                // 填滿位置
                if (iIsAvailable)
                {
                    // Converts the step count back to the slot index.
                    index = index + i - 1;
                    return index;
                }
            }
            return -1;
        }
        #endregion

        #region event handler

        /// <summary>
        /// Tabs the on click.
        /// </summary>
        /// <param name="tab">Tab.</param>
        private void TabOnClick(GameObject tab)
        {
            // Tabs are matched by name, tab i opening plan type i + 1; the selection and lesson
            // text are then cleared and the preview returns to the whole schedule.
            for (int i = 0; i < _pageButton.Length; i++)
            {
                if (tab.name == _pageButton[i].name)
                {
                    SetTab(i+1);
                }
            }
            _lessonDesc.text    = string.Empty;
            _curSelectItem      = -1;
            UpdateListButtonColor();
            UpdateResult(null);
        }

        /// <summary>
        /// Schedules the button on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void ScheduleButtonOnClick(GameObject go)
        {
            // Does nothing when no slot is open.
            if (_dayPointer >= _scheduleSprite.Length)
            {
                return;
            }
            int iId = -1;
            for (int i = 0; i < _lessonList.Count; i++)
            {
                if (go == _lessonList[i].scheduleButton.gameObject)
                {
                    iId = i;
                    break;
                }
            }
            // Places into the first open slot, or for a work lesson the first open slot whose date
            // allows the job.
            int iIndex = _dayPointer;
            iIndex = GetJobScheduleCanPutIndex(iIndex, _curList[iId].scheduleId);

            // Locked slots are never overwritten, whatever index is found.
            if (iIndex != -1 && !_dayLocked[iIndex])
            {
                _dayScheduled[iIndex]         = true;
                _schedule[iIndex]             = _curList[iId];
                _frameSprite[iIndex].atlas    = _lessonList[iId].frame.atlas;
                _frameSprite[iIndex].spriteName = _lessonList[iId].frame.spriteName;
                _scheduleSprite[iIndex].atlas = _lessonList[iId].icon.atlas;
                _scheduleSprite[iIndex].spriteName = _lessonList[iId].icon.spriteName;
                _frameSprite[iIndex].MakePixelPerfect();

                _cancelMark[iIndex].gameObject.SetActive(true);
                _scheduleSprite[iIndex].gameObject.SetActive(true);
                // The icon starts at the button's world position and tweens back to its stored
                // slot position, giving the fly-in effect.
                _scheduleSprite[iIndex].transform.position = go.transform.position;
                _iconTween[iIndex].from = _scheduleSprite[iIndex].transform.localPosition;
                _iconTween[iIndex].to = _oriSchedulePos[iIndex];
                _iconTween[iIndex].ResetToBeginning();
                _iconTween[iIndex].PlayForward();
                UpdateDayPointer();
                // Same order as ClearSchedule: totals before lesson availability and the preview.
                UpdateTotalCost();
                UpdateLessonCost();
                UpdateResult(null);
                if (_scheduleSound != null)
                    _scheduleSound.Play();
            }
            
            SetGuideLight(-1);
        }

        /// <summary>
        /// Lists the button on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void ListButtonOnClick(GameObject go)
        {
            int iId = -1;
            for (int i = 0; i < _lessonList.Count; i++)
            {
                if (go ==  _lessonList[i].gameObject)
                {
                    iId = i;
                    break;
                }
            }
            _curSelectItem = iId;
            // Previews the clicked lesson alone and marks its row as selected.
            UpdateResult(_curList[iId]);
            UpdateListButtonColor();
        }

        /// <summary>
		/// Lists the buttons on press.
		/// </summary>
		/// <param name="go">Go.</param>
		/// <param name="state">If set to <c>true</c> press.</param>
		private void ListButtonOnPress(GameObject go, bool state)
		{
            int iId = -1;
            for (int i = 0; i < _lessonList.Count; i++)
            {
                if (go ==  _lessonList[i].gameObject)
                {
                    iId = i;
                    break;
                }
            }
            _curSelectItem = iId;
            // Only release does anything beyond recording the row: it closes the info popup a long
            // press may have opened.
            if (!state)
            {
                _lessonInfoUI.SetActive(false);
            }
		}

        private void ListButtonOnLongPress(UILongPressEvent e)
        {
            GameObject iGameObj = e.target;
            if (iGameObj == null)
            {
                return;
            }
            int iId = -1;
            for (int i = 0; i < _lessonList.Count; i++)
            {
                if (iGameObj ==  _lessonList[i].gameObject)
                {
                    iId = i;
                    break;
                }
            }
            if (iId != -1)
            {
                UpdateResult(_curList[iId]);
                // The popup keeps its x and z, takes the row's world y, and is then held at local
                // y -180 or higher so it stays on the panel.
                float iY = iGameObj.transform.position.y;
                Vector3 iEndPos = new Vector3(_lessonInfoUI.transform.position.x, iY, _lessonInfoUI.transform.position.z);
                _lessonInfoUI.SetActive(true);
                _lessonInfoUI.transform.position = new Vector3(iEndPos.x, iEndPos.y, iEndPos.z);
                if (_lessonInfoUI.transform.localPosition.y < -180.0f)
                {
                    Vector3 iTempVec = _lessonInfoUI.transform.localPosition;
                    _lessonInfoUI.transform.localPosition = new Vector3(iTempVec.x, -180.0f, iTempVec.z);
                }                
                SetLessonInfoTip(_curList[iId]);
            }
        }

        /// <summary>
        /// Schedules the on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void ScheduleOnClick(GameObject go)
        {
            int iIndex = -1;
            for (int i = 0; i < _scheduleSprite.Length; i++)
            {
                // Slots are matched by GameObject name, so slot names must be unique; with
                // duplicates the last match is used.
                if (go.name == _scheduleSprite[i].name)
                {
                    iIndex = i;
                }
            }
            if (iIndex != -1 )
            {
                if (_dayLocked[iIndex])
                {
                    return;
                }
                // A tap clears only unlocked slots that are scheduled.
                if (_dayScheduled[iIndex])
                {
                    ClearSchedule(iIndex);
                }
            }
        }

        /// <summary>
        ///  Schedules the on drag for dragging schedule.
        /// </summary>
        /// <param name="Icon">Icon.</param>
        /// <param name="Pressing">If set to <c>true</c> pressing.</param>
        private void ScheduleOnDrag(GameObject Icon, bool Pressing)
        {
        }
        #endregion

        #region doTween Method
        private void RefleshResultUI()
        {
            // Turning the object off and on again makes the result panel and its children
            // re-enable and redraw.
            _resultUI.SetActive(false);
            _resultUI.SetActive(true);
        }
        #endregion

        /// <summary>
        /// 所有的button事件接口
        /// </summary>
        #region buttonEvent
        private void SchdeuleToggleOnclick(GameObject go)
        {
            // Sends 0 for the first toggle and 1 for the second; the listener decides what
            // follows.
            if (go == _scheduleToggle[0].gameObject)
            {
                Event.Dispatch(PanelScheduleEventType.SCHEDULE_TOGGLE_ON_CLICK, new PanelScheduleEvent(0));
            }

            if (go == _scheduleToggle[1].gameObject)
            {
                Event.Dispatch(PanelScheduleEventType.SCHEDULE_TOGGLE_ON_CLICK, new PanelScheduleEvent(1));
            }
        }

        /// <summary>
		/// Clears the button on click.
		/// </summary>
		/// <param name="go">Go.</param>
		private void ClearButtonOnClick(GameObject go)
        {
            // Clears every unlocked slot one at a time; each call reruns the full update chain.
            for (int i = 0; i < _scheduleSprite.Length; i++)
            {
                if (!_dayLocked[i])
                {
                    ClearSchedule(i);
                }
            }

            _curSelectItem = -1;
            UpdateListButtonColor();
            UpdateResult(null);
        }

        /// <summary>
        /// Okls the button on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void OkButtonOnClick(GameObject go)
        {
            // Sends the live thirteen-entry array, fixed last slot included.
            Event.Dispatch(PanelScheduleEventType.OK_ON_CLICK, new PanelScheduleEvent(_schedule));
        }

        /// <summary>
        /// Homes the button on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void HomeButtonOnClick(GameObject go)
        {
            Event.Dispatch(PanelScheduleEventType.HOME_ON_CLICK, new PanelScheduleEvent());
        }

        /// <summary>
        /// Menu icons on drag.
        /// </summary>
        /// <param name="evt">Event.</param>
        private void MenuIconOnDrag(MoveItemEvent evt)
        {
            // Only active rows can match. The index found becomes _curSelectItem, which
            // MenuIconOnDrop later reads to know which lesson is dropped.
            int iCounter = -1;
            for (int i = 0; i < _lessonList.Count; i++)
            {
                if (_lessonList[i].gameObject.activeSelf && _lessonList[i].gameObject == evt.source)
                {
                    iCounter = i;
                }
            }
            if (iCounter != -1)
            {
                UpdateResult(_curList[iCounter]);
            }
            _lessonInfoUI.SetActive(false);
            _curSelectItem = iCounter;
            UpdateListButtonColor();
        }

        /// <summary>
        /// Menu icons on move.
        /// </summary>
        /// <param name="evt">Event.</param>
        private void MenuIconOnMove(MoveItemEvent evt)
        {
            // A slot is hit when the clone's center lies within half the highlight sprite's world
            // size on both axes; among hits the smallest horizontal distance wins, and locked
            // slots are skipped. With no hit, the next open slot is lit instead.
            float iMinPos = float.PositiveInfinity;
            int iDay = -1;
            for (int i = 0; i < _lightSprite.Length; i++)
            {
                if (_dayLocked[i])
                {
                    continue;
                }
                float dx = Mathf.Abs(evt.clone.transform.position.x - _lightSprite[i].transform.position.x);
                float dy = Mathf.Abs(evt.clone.transform.position.y - _lightSprite[i].transform.position.y);
                // Example: width 100 with lossyScale.x 0.0025 gives 0.125 world units either side
                // of the center.
                float width = _lightSprite[i].width * _lightSprite[i].transform.lossyScale.x / 2.0f;
                float height = _lightSprite[i].height * _lightSprite[i].transform.lossyScale.y / 2.0f;
                if (dx < width && dy < height && dx < iMinPos)
                {
                    iMinPos = dx;
                    // 命中區間
                    iDay = i;
                }
            }

            if (iDay != -1)
            {
                SetGuideLight(iDay);
                return;
            }
            // When _dayPointer is 12, SetGuideLight finds no match and no slot lights.
            SetGuideLight(_dayPointer);
        }

        /// <summary>
        /// Menu icons on drop.
        /// </summary>
        /// <param name="evt">Event.</param>
        private void MenuIconOnDrop(MoveItemEvent evt)
        {
            int iIndex = -1;
            // The selection made at drag start is the index into _curList.
            int iScheduleId = _curSelectItem;
            var iSch    = evt.clone.gameObject.GetComponent<UISprite>();
            // The clone's first child carries the frame sprite copied into the slot.
            var iSchBg  = evt.clone.transform.GetChild(0).gameObject.GetComponent<UISprite>();
            // Picks the lit, unlocked slot; if several were lit the highest index wins. With none
            // lit, falls back to the next open slot when one exists.
            for (int i = 0; i < _lightSprite.Length; i++)
            {
                if (_lightSprite[i].gameObject.activeSelf && !_dayLocked[i])
                {
                    iIndex = i;
                }
            }

            if (iIndex == -1 && _dayPointer < 12)
            {
                iIndex = _dayPointer;
            }
            iIndex = GetJobScheduleCanPutIndex(iIndex, _curList[iScheduleId].scheduleId);
            if (iIndex != -1 && !_dayLocked[iIndex])
            {
                _dayScheduled[iIndex]         = true;
                _schedule[iIndex]             = _curList[iScheduleId];
                _frameSprite[iIndex].atlas    = iSchBg.atlas;
                _frameSprite[iIndex].spriteName = iSchBg.spriteName;
                _scheduleSprite[iIndex].atlas = iSch.atlas;
                _scheduleSprite[iIndex].spriteName = iSch.spriteName;
                _frameSprite[iIndex].MakePixelPerfect();

                _cancelMark[iIndex].gameObject.SetActive(true);
                _scheduleSprite[iIndex].gameObject.SetActive(true);
                // The icon starts where it was dropped and tweens into its slot.
                _scheduleSprite[iIndex].transform.position  = evt.clone.transform.position;
                _iconTween[iIndex].from = _scheduleSprite[iIndex].transform.localPosition;
                _iconTween[iIndex].to   = _oriSchedulePos[iIndex];
                _iconTween[iIndex].ResetToBeginning();
                _iconTween[iIndex].PlayForward();
                UpdateDayPointer();
                UpdateTotalCost();
                UpdateLessonCost();
                
                if (_scheduleSound != null)
                    _scheduleSound.Play();
            }

            // Selection, preview and highlight are reset whether or not the drop placed anything.
            _curSelectItem     = -1;
            UpdateListButtonColor();
            UpdateResult(null);
            SetGuideLight(-1);
        }

        /// <summary>
        /// Pluss the gem on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void PlusGemOnClick(GameObject go)
        {
            Event.Dispatch(PanelScheduleEventType.PLUS_GEM_ON_CLICK, new PanelScheduleEvent());
        }

        /// <summary>
        /// Pluss the gold on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void PlusGoldOnClick(GameObject go)
        {
            Event.Dispatch(PanelScheduleEventType.PLUS_GOLD_ON_CLICK, new PanelScheduleEvent());
        }

        /// <summary>
        /// Results the on click.
        /// </summary>
        /// <param name="go">Go.</param>
        private void ResultOnClick(GameObject go)
        {
            // Shows the preview for the whole schedule.
            UpdateResult(null);
        }
        #endregion
    }
}
