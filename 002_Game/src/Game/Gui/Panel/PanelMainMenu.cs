/*
 * Runs the main menu screen: a circular scroll of menu buttons, a pop-up system menu, a diary
 * window with four pages (assist mission, daily missions, main event hint, character event hint),
 * a dialogue bubble, mail and activity buttons, and a chat marquee. Outside code feeds it design
 * tables, status flags and mission or event data through the Set methods. It reports user actions
 * back only through the Event dispatcher, mostly as event id 1 with a page name string, or as bare
 * numbered events. OnPanelAwake wires every click handler and collects the UIPlayTween components
 * by tween group once, so PlayTweenGroup can only reach tweens that exist at that moment. The
 * diary remembers its last page in _diaryPage, which also indexes the page toggles and notice
 * markers. The data setters only store values, and the labels are filled when a diary page is
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using TitanUtil;

using Game.Core.Gui.Panel;
using Game.Core.Extension;
using Game.Core.Event;
using Game.Core.Gui.Component;
using Game.Form.Row;
using Game.Form.Table;
using Game.Chatroom;
using Game.Gui.Component;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Relies on its serialized references being assigned in the scene; apart from _scrollView in
    /// OnPanelAwake and the activity button and texture there, the handlers use them without null
    /// checks.
    /// </summary>
    public class PanelMainMenu : PanelBase
    {
        #region Constant Field
        /// <summary>
        /// Diary page index, the same as _diaryPage and the _diaryPageNotices order.
        /// </summary>
        public enum DiaryButtonNotice
        {
            /// <summary>
            /// Pass these values as the index to SetDiaryBtnNotice; the same numbers are the
            /// _diaryPage values set by the four page openers and the positions in _diaryPageBtns.
            /// </summary>
            Assist = 0,
            Daily = 1,
            MainEvent = 2,
            CharEvent = 3,
        }

        /// <summary>
        /// System menu button index, the same as the _sysBtns order.
        /// </summary>
        public enum SystemButtonNotice
        {
            /// <summary>
            /// These values line up with the cases in SysMenuBtnOnClick (0 friend, 1 mailbox, 4
            /// achievement) and are used as the index for SetSysBtnNotice.
            /// </summary>
            Friend = 0,
            Mail = 1,
            Achievement = 4,
        }
        #endregion Constant Field

        #region Static Field
        #endregion Static Field

        #region Public Property
        /// <summary>
        /// Carries every user action of this panel; listeners tell actions apart by the numeric id
        /// given to Dispatch. It is created in OnPanelAwake and set to null in OnPanelDestroy, so
        /// handlers may only dispatch between those two calls.
        /// </summary>
        public EventDispatcher<PanelStartMenuEvent> Event { get; private set; }
        #endregion Public Property

        #region Override
        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelStartMenuEvent>();

            // Each time the circular grid repositions, ShowButtonLabel picks the visible menu
            // label again.
            if (_scrollView)
                _scrollView.grid.onReposition = ShowButtonLabel;

            for (int i = 0; i < _menuBtns.Length; ++i)
            {
                _menuBtns[i].gameObject.GetAddComponent<UJUIEventListener>().onClick = MenuButtonOnClick;
                // _btnLabels is filled in the same order as _menuBtns, so index i in one list
                // matches index i in the other.
                _btnLabels.Add(_menuBtns[i].GetComponentInChildren<UILabel>());
            }

            for (int i = 0; i < _sysBtns.Length; ++i)
            {
                // Every system button shares one handler, which finds the clicked button's
                // position in _sysBtns to choose the page.
                _sysBtns[i].gameObject.GetAddComponent<UIEventListener>().onClick = SysMenuBtnOnClick;
            }

            for(int i = 0; i < _diaryPageBtns.Length; ++i)
            {
                // Every diary page button shares one handler, which finds the clicked button's
                // position in _diaryPageBtns to choose the page.
                _diaryPageBtns[i].gameObject.GetAddComponent<UJUIEventListener>().onClick = DiaryPageButtonOnClick;
            }


            _chatButton.gameObject.GetAddComponent<UIEventListener>().onClick = ChatOnClick;
            _closeSysMenuBtn.gameObject.GetAddComponent<UIEventListener>().onClick = CloseBtnOnClick;
            _clickArea.gameObject.GetAddComponent<UIEventListener>().onClick = ModelOnClick;
            _plusGemButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = PlusGemButtonOnClick;
            _mailNoticeButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = MailNoticeOnClick;
            // These buttons use NGUI's onClick delegate lists rather than UIEventListener, so
            // their handlers take no GameObject argument.
            _diaryBtn.onClick.Add(new EventDelegate(DiaryButtonOnClick));
            _jobBtn.onClick.Add(new EventDelegate(JobButtonOnClick));
            _eventHintUI.closeBtn.onClick.Add(new EventDelegate(EventHintCloseOnClick));
            _eventHintUI.revertBtn.onClick.Add(new EventDelegate(RevertOnClick));
            _eventHintUI.scheduleBtn.onClick.Add(new EventDelegate(ScheduleOnClick));
            // The assist mission page's schedule button shares ScheduleOnClick with the event hint
            // page's schedule button.
            _assistMissionUI.scheduleBtn.onClick.Add(new EventDelegate(ScheduleOnClick));

            // 初始化菜单选择Tween设定
            _tweens = new Dictionary<int, UIPlayTween>();
            // Passing true also collects tweens on inactive children, so tweens under hidden parts
            // of the panel are registered too.
            var tweens = gameObject.GetComponentsInChildren<UIPlayTween>(true);
            for (int i = 0, imax = tweens.Length; i < imax; ++i)
            {
                var tween = tweens[i];

                // 如果设置了相同的Tween Group才报警示
                if (_tweens.ContainsKey(tween.tweenGroup))
                {
                    // The first tween found for a group keeps the slot; a later duplicate gets no
                    // finished callback and can never be played through PlayTweenGroup.
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }

                // resetOnPlay makes the tween start from its beginning each time PlayTweenGroup
                // plays it.
                tween.resetOnPlay = true;
                _tweens[tween.tweenGroup] = tween;

                // The callback is bound by method name, so renaming OnPlayTweenGroupFinished
                // detaches it without a compile error. The one parameter slot carries this tween's
                // group id; for example, a tween with group 3 later calls
                // OnPlayTweenGroupFinished(3).
                var eventDelegate = new EventDelegate(this, "OnPlayTweenGroupFinished");
                eventDelegate.parameters[0] = new EventDelegate.Parameter(tween.tweenGroup);
                EventDelegate.Add(tween.onFinished, eventDelegate);
            }

            // set daily mission scrollview
            _dailyMissionPage.SetActive(true);
            // The daily page is switched on before its grid hooks are set and switched off again
            // further down, so the panel ends this method with every diary page hidden.
            _dailyMissionGrid.onDragChangeItem = DailyMissionDragChangeItem;
            _dailyMissionGrid.hideInactive = true;

            // Only the diary button is shown; the job and arena buttons start hidden, and nothing
            // in this class turns them on again.
            _diaryBtn.gameObject.SetActive(true);
            _jobBtn.gameObject.SetActive(false);
            _arenaBtn.gameObject.SetActive(false);
            // Page 0 is the assist mission page, so the first diary opening lands there.
            _diaryPage = 0;
            _assistMissionPage.SetActive(false);
            _dailyMissionPage.SetActive(false);
            _eventHintPage.SetActive(false);
            _diaryNotice.SetActive(false);
            // All page notice markers start off; SetDiaryBtnNotice turns them on.
            for(int i =0; i < _diaryPageNotices.Length; ++i)
            {
                _diaryPageNotices[i].SetActive(false);
            }

            // The activity button is optional in the scene and is only wired when assigned.
            if(_activityBtn != null)
            {
                _activityBtn.gameObject.GetAddComponent<UIEventListener>().onClick = ActivityOnClick;
            }

            if(_activityBtnTexture != null)
            {
                // The texture controller is kept so that SetActivyBtnActive can load the banner
                // into it.
                _activityBtnTextureCtrl = _activityBtnTexture.gameObject.GetAddComponent<AssignTextureCtrl>();
            }

        }

        protected override void OnPanelStart()
        {
            // Both the system menu and the diary window start closed. ActiveSysMenu or menu entry
            // 5 opens the first, and DiaryButtonOnClick opens the second.
            _sysMenuUIRoot.SetActive(false);
            _eventHintUIRoot.SetActive(false);
        }

        protected override void OnPanelEnable()
        {
            // Each enable re-runs the label choice. If the system menu is still active, its
            // entering tween is played again. The dialogue bubble stays hidden until SetDialogue
            // shows it.
            ShowButtonLabel();

            if (_sysMenuUIRoot.activeSelf)
                PlayTweenGroup(PanelMainMenuTweenGroup.SysEntering, true);

            _dialogueRoot.SetActive(false);
        }

        protected override void OnPanelDisable()
        {

        }

        protected override void OnPanelUpdate()
        {

        }

        protected override void OnPanelDestroy()
        {
            // From here on Event is null, so no click, coroutine or tween callback may dispatch.
            Event = null;
        }

        #endregion Override


        #region Open Method
        #region Set Method
        /// <summary>
        /// Stores the tables used later to look up event, attribute, mission and item rows. They
        /// must be set before a diary page or daily item is built, because those lookups read them
        /// without null checks; only the two reward-name helpers check.
        /// </summary>
        public void SetDesignTable(ValueDesignTable valueTable, EventDesignTable eventTable, MissionDesignTable missionTable, ItemDesignTable itemTable)
        {
            _valueTable = valueTable;
            _eventTable = eventTable;
            _missionTable = missionTable;
            _itemTable = itemTable;
        }

        /// <summary>
        /// A finaleCount of 0 or 1 leaves _isOverOneRound false, which hides the character event
        /// page button and ignores notices for index 3; a count of 2 or more makes it true.
        /// </summary>
        public void SetStatus(bool isTutorial, int finaleCount)
        {
            _isTutorial = isTutorial;
            _isOverOneRound = (finaleCount > 1) ? true : false;
        }

        // 设定事件细节
        public void SetEventData(EventHintDesignData mainEventData, EventHintDesignData charEventData)
        {
            // A null entry makes the matching diary page do nothing when it is opened.
            _mainEventData = mainEventData;
            _charEventData = charEventData;
        }

        /// <summary>
        /// Sets the hint page headers; the defaults "Main Event" and "Character Event" apply until
        /// this is called.
        /// </summary>
        public void SetEventTitle(string mainEventTitle, string charEventTitle)
        {
            _mainEventTitle = mainEventTitle;
            _charEventTitle = charEventTitle;
        }

        /// <summary>
        /// An empty string makes that page fall back to the time text in the event's design data.
        /// </summary>
        public void SetEventTime(string mainEventTime, string charEventTime)
        {
            _mainEventTime = mainEventTime;
            _charEventTime = charEventTime;
        }

        /// <summary>
        /// An empty string makes that page fall back to the design data's condition text, shown in
        /// _hintColor instead of white.
        /// </summary>
        public void SetEventCond1(string mainEventCond, string charEventCond)
        {
            _mainEventCond1 = mainEventCond;
            _charEventCond1 = charEventCond;
        }

        /// <summary>
        /// Writes straight to the label; for example, 3 becomes "(3)".
        /// </summary>
        public void SetRevertItemNum(int n)
        {
            _eventHintUI.itemNumLabel.text = String.Format("({0})", n);
        }

        /// <summary>
        /// Only stores the values; the assist page labels are rebuilt from them the next time that
        /// page opens.
        /// </summary>
        public void SetAssistMissionData(Game.Play.Mission.MissionInfo assistMission, string assistMissionTime)
        {
            _assistMissionData = assistMission;
            _assistMissionTime = assistMissionTime;
        }

        /// <summary>
        /// The list reference itself is kept, not a copy. The drag callback reads it again later,
        /// and ResetDailyPage rebuilds the items from it.
        /// </summary>
        public void SetDailyMissionData(List<Game.Play.Mission.MissionInfo> dailyMission)
        {
            _dailyMissionData = dailyMission;
        }

        /// <summary>
        /// When active, the banner is requested from the asset bundle host joined with the static
        /// path, with the atlas flag set to true. When inactive, the button is only hidden and its
        /// texture is left as it is.
        /// </summary>
        public void SetActivyBtnActive(bool active, string banner = "")
        {
            _activityBtn.gameObject.SetActive(active);
            if (active) {
                string path = Game.Core.Common.FilePath.StaticPath;
                bool isIncludeAtlas = false;
                isIncludeAtlas = true;
                path = Game.Core.Asset.AssetBundlePath.Host + Game.Core.Common.FilePath.StaticPath;
                _activityBtnTextureCtrl.SetTexture(path, banner, string.Empty, isIncludeAtlas);
            }
        }

        #endregion

        #region Get Method
        /// <summary>
        /// Returns the same value as GetSysMenuActive; activeSelf ignores whether the parents are
        /// active.
        /// </summary>
        public bool IsActiveSysMenu
        {
            get { return _sysMenuUIRoot.gameObject.activeSelf; }
        }
        #endregion

        #region Act Method
        /// <summary>
        /// Closing goes through CloseBtnOnClick, so it only plays the leaving tween and dispatches
        /// event 19; the root is not deactivated here.
        /// </summary>
        public void ActiveSysMenu(bool active)
        {
            if (active)
            {
                _sysMenuUIRoot.SetActive(true);
                PlayTweenGroup(PanelMainMenuTweenGroup.SysEntering, true);
            }
            else
            {
                CloseBtnOnClick(null);
            }
        }

        public void ActiveScrollView(bool active)
        {
            _scrollView.enabled = active;
        }

        /// <summary>
        /// isEnabled on an NGUI button also blocks its clicks, so RevertOnClick does not fire while
        /// this is false; ActiveScheduleButton does the same for the schedule button.
        /// </summary>
        public void ActiveRevertButton(bool active)
        {
            _eventHintUI.revertBtn.isEnabled = active;
        }

        public void ActiveScheduleButton(bool active)
        {
            _eventHintUI.scheduleBtn.isEnabled = active;
        }

        public bool GetSysMenuActive()
        {
            return _sysMenuUIRoot.gameObject.activeSelf;
        }
        #endregion
        #endregion Open Method

        #region Public Method

        #region Set Method
        /// <summary>
        /// The text is assigned in every case; a null or empty string hides the bubble, and
        /// anything else shows it.
        /// </summary>
        public void SetDialogue(string dialogue)
        {
            _dialogue.text = dialogue;
            if(dialogue == string.Empty || dialogue == null)
            {
                _dialogueRoot.SetActive(false);
            }
            else
            {
                _dialogueRoot.SetActive(true);
            }
        }

        /// <summary>
        /// The index follows DiaryButtonNotice, and before a second round index 3 is ignored,
        /// matching the hidden character event button. The summary marker _diaryNotice stays on
        /// while any page marker is on. Turning one marker off scans all of them, so clearing index
        /// 0 while index 2 is still on keeps _diaryNotice visible.
        /// </summary>
        public void SetDiaryBtnNotice(int index, bool notice)
        {
            if(_isOverOneRound == false && index == 3)
            {
                return;
            }
            _diaryPageNotices[index].SetActive(notice);
            
            if(notice)
            {
                _diaryNotice.SetActive(true);
            }
            else
            {
                for(int i =0; i < _diaryPageNotices.Length; ++i)
                {
                    if(_diaryPageNotices[i].gameObject.activeSelf)
                    {
                        _diaryNotice.SetActive(true);
                        return;
                    }
                    
                }
                _diaryNotice.SetActive(false);
            }

        }

        /// <summary>
        /// _menuBtns holds the menu twice, so a notice is set on both copies. With 12 buttons,
        /// uiArrayCount is 6, and index 2 sets sprites 2 and 8. The index must be below half the
        /// button count.
        /// </summary>
        public void SetMenuBtnNotice(int index, bool notice)
        {
            int uiArrayCount = (_menuBtns.Length) / 2;

            _menuNoticeSprites[index].gameObject.SetActive(notice);
            _menuNoticeSprites[index + uiArrayCount].gameObject.SetActive(notice);
        }

        /// <summary>
        /// The system menu opens from menu entry 5, so that entry's notice mirrors the system
        /// notices. It turns on when any notice is set and turns off only after a full scan finds
        /// none active.
        /// </summary>
        public void SetSysBtnNotice(int index, bool notice)
        {
            _sysNoticeSprites[index].gameObject.SetActive(notice);
            if (notice)
            {
                SetMenuBtnNotice(5, true);
            }
            else
            {
                for (int i = 0; i < _sysNoticeSprites.Length; ++i)
                {
                    if (_sysNoticeSprites[i].gameObject.activeSelf)
                    {
                        SetMenuBtnNotice(5, true);
                        return;
                    }
                }

                SetMenuBtnNotice(5, false);
            }
        }

        /// <summary>
        /// A count of 0 or less hides the button; the count label is only updated while the button
        /// is shown.
        /// </summary>
        public void SetMailNotice(int mailCount)
        {
            if(mailCount > 0)
            {
                _mailNoticeButton.gameObject.SetActive(true);
                _mailCountLabel.text = mailCount.ToString();
            }
            else
            {
                _mailNoticeButton.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Only groups registered in OnPanelAwake can play; any other group logs a warning and does
        /// nothing. When forward is false, the tween plays in reverse.
        /// </summary>
        public void PlayTweenGroup(PanelMainMenuTweenGroup group, bool forward)
        {
            var groupID = (int)group;
            if (_tweens.ContainsKey(groupID))
            {
                _tweens[groupID].Play(forward);
            }
            else
            {
                Log.Warn("No 'UIPlayTween' component to play tween group {0}", groupID);
            }
        }

        /// <summary>
        /// Rebuilds the daily items from the stored list and resets the scroll position when there
        /// is data.
        /// </summary>
        public void ResetDailyPage()
        {
            DailyMissionPage();
        }
        #endregion

        #region Get Method
        #endregion

        #region Act Method
        #endregion
        #endregion Public Method

        #region Event Function
        /// <summary>
        /// Called by name from each registered tween's onFinished with that tween's group. It
        /// refreshes the menu labels and dispatches event 2 carrying the group id.
        /// </summary>
        private void OnPlayTweenGroupFinished(int group)
        {
            ShowButtonLabel();

            Event.Dispatch(2, new PanelStartMenuEvent(group));
        }

        // 在指定按鈕前方显示按鈕文字
        private void ShowButtonLabel()
        {
            // With a center-on-child helper, only the label of the currently centered button is
            // shown; if nothing is centered, every label keeps its current state.
            if (_scrollView.centerOnChild != null)
            {
                var centerObj = _scrollView.centerOnChild.GetCenterObject();
                if (centerObj != null)
                {
                    for (int i = 0; i < _menuBtns.Length; ++i)
                    {
                        if (centerObj == _menuBtns[i].gameObject)
                        {
                            _btnLabels[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            _btnLabels[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // Without that helper, the grid's angle offset gives the front index, wrapped into
                // range. With 12 buttons, an offset of 14.7 becomes 14 % 12 = 2. An offset of -1
                // stays -1, because C#'s % keeps the sign, and then becomes -1 + 12 = 11.
                var index = (int)_scrollView.grid.IndexAngleOffset % _menuBtns.Length;
                if (index < 0)
                    index += _menuBtns.Length;

                for (int i = 0; i < _menuBtns.Length; ++i)
                {
                    // Stops at the first missing label and leaves the later labels as they are.
                    if (!_btnLabels[i])
                        return;

                    if (i == index)
                    {
                        _btnLabels[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _btnLabels[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        

        private void SetEventTimeLabel(string time)
        {
            _eventHintUI.timeLabel.text = time;
        }

        private void SetEventHintCond1(string cond)
        {
            _eventHintUI.cond1Label.text = cond;
        }

        /// <summary>
        /// Fills the hint page's title, second condition and trigger labels from the hint row; the
        /// first condition label is set separately by the caller. A null row leaves the page
        /// unchanged.
        /// </summary>
        private void SetEventHintUI(EventHintDesignData data, string title)
        {
            if (data == null)
                return;

            // When the row's event id has no entry in _eventTable, a warning is logged and the
            // same four labels are still filled before returning.
            var eventData = _eventTable.GetDesignData(data.eventId);
            if (eventData == null)
            {
                Log.Warn("Event data doesn't exist. event id : {0}", data.eventId);
                _eventHintUI.titleLabel.text = title;
                _eventHintUI.cond2Label.text = data.cond2;
                _eventHintUI.trigger1Label.text = data.trigger1;
                _eventHintUI.trigger2Label.text = data.trigger2;

                return;
            }

            string cond1String = string.Empty;
            if (eventData.cAttr1 != 0)
            {
                cond1String = String.Format("{0}", _valueTable.GetDesignData(eventData.cAttr1).name);
                if (eventData.cAttrCmp1 == 1)
                {
                    cond1String = String.Format("{0} {1} {2}", cond1String, ">", eventData.cAttrVal1);
                }
                else if (eventData.cAttrCmp1 == 2)
                {
                    cond1String = String.Format("{0} {1} {2}", cond1String, "<", eventData.cAttrVal1);
                }
            }
            if (eventData.cAttr2 != 0)
            {
                cond1String = String.Format("{0} , {1}", cond1String, _valueTable.GetDesignData(eventData.cAttr2).name);
                if (eventData.cAttrCmp2 == 1)
                {
                    cond1String = String.Format("{0} {1} {2}", cond1String, ">", eventData.cAttrVal2);
                }
                else if (eventData.cAttrCmp2 == 2)
                {
                    cond1String = String.Format("{0} {1} {2}", cond1String, "<", eventData.cAttrVal2);
                }

            }
            if (eventData.cAttr3 != 0)
            {
                cond1String = String.Format("{0} , {1}", cond1String, _valueTable.GetDesignData(eventData.cAttr3).name);
                if (eventData.cAttrCmp3 == 1)
                {
                    cond1String = String.Format("{0} {1} {2}", cond1String, ">", eventData.cAttrVal3);
                }
                else if (eventData.cAttrCmp3 == 2)
                {
                    cond1String = String.Format("{0} {1} {2}", cond1String, "<", eventData.cAttrVal3);
                }
            }
            if(cond1String == string.Empty)
            {
                cond1String = data.cond1;
            }

            _eventHintUI.titleLabel.text = title;
            _eventHintUI.cond2Label.text = data.cond2;

            _eventHintUI.trigger1Label.text = data.trigger1;

            _eventHintUI.trigger2Label.text = data.trigger2;
        }



        /// <summary>
        /// Forwards incoming chat messages to the scrolling marquee.
        /// </summary>
        public void PlayChatMessage(List<ChatMessage> list)
        {
            _chatMarquee.ReceiveMessage(list);
        }
        #endregion Event Function

        #region Event onClick Function

        /// <summary>
        /// The loop does not break, so the last matching button wins, and a click from an unknown
        /// object is ignored. The index is folded onto the first half because both copies mean the
        /// same entry; with 12 buttons, index 9 becomes 3 (dressing_room).
        /// </summary>
        private void MenuButtonOnClick(GameObject go)
        {
            var uiArrayCount = (_menuBtns.Length) / 2;
            int idx = -1;
            for (int i = 0; i < _menuBtns.Length; ++i)
            {
                if (_menuBtns[i].gameObject == go)
                {
                    idx = i;
                }
            }

            if (idx == -1)
                return;


            
            idx = idx % uiArrayCount;
            StartCoroutine(FireMenuClickEvent(idx));
        }

        /// <summary>
        /// Waits 0.2 seconds of scaled game time before acting. Unity stops a behaviour's
        /// coroutines when its GameObject is deactivated, so the click is dropped if the panel is
        /// hidden during the wait. Entries 0 to 4 request a page by name with event 1; entry 5
        /// opens the system menu here and reports it with event 18.
        /// </summary>
        IEnumerator FireMenuClickEvent(int index)
        {
            yield return new UnityEngine.WaitForSeconds(0.2f);
            switch (index)
            {
                case 0:
                    Event.Dispatch(1, new PanelStartMenuEvent("schedule"));
                    break;
                case 1:
                    Event.Dispatch(1, new PanelStartMenuEvent("char_info"));
                    break;
                case 2:
                    Event.Dispatch(1, new PanelStartMenuEvent("backpack"));
                    break;
                case 3:
                    Event.Dispatch(1, new PanelStartMenuEvent("dressing_room"));
                    break;
                case 4:
                    Event.Dispatch(1, new PanelStartMenuEvent("mall"));
                    break;
                case 5:
                    _sysMenuUIRoot.SetActive(true);
                    PlayTweenGroup(PanelMainMenuTweenGroup.SysEntering, true);
                    Event.Dispatch(18, new PanelStartMenuEvent());
                    break;
            }
        }

        /// <summary>
        /// The position in _sysBtns selects the page. Indices 0 to 9 request a named page with
        /// event 1, and 10 sends event 22 with no name. A click that matches no button leaves idx
        /// at -1 and falls through every case.
        /// </summary>
        private void SysMenuBtnOnClick(GameObject go)
        {
            int idx = -1;
            for (int i = 0; i < _sysBtns.Length; ++i)
            {
                if (_sysBtns[i].gameObject == go)
                {
                    idx = i;
                }
            }

            switch (idx)
            {
                case 0:
                    Event.Dispatch(1, new PanelStartMenuEvent("friend"));
                    break;
                case 1:
                    Event.Dispatch(1, new PanelStartMenuEvent("mailbox"));
                    break;
                case 2:
                    Event.Dispatch(1, new PanelStartMenuEvent("redeem_code"));
                    break;
                case 3:
                    Event.Dispatch(1, new PanelStartMenuEvent("char_cards"));
                    break;
                case 4:
                    Event.Dispatch(1, new PanelStartMenuEvent("achievement"));
                    break;
                case 5:
                    Event.Dispatch(1, new PanelStartMenuEvent("volume"));
                    break;
                case 6:
                    Event.Dispatch(1, new PanelStartMenuEvent("billing"));
                    break;
                case 7:
                    Event.Dispatch(1, new PanelStartMenuEvent("album"));
                    break;
                case 8:
                    Event.Dispatch(1, new PanelStartMenuEvent("vip"));
                    break;
                case 9:
                    Event.Dispatch(1, new PanelStartMenuEvent("commercial"));
                    break;
                case 10:
                    Event.Dispatch(22, new PanelStartMenuEvent());
                    break;
            }
        }

        private void ChatOnClick(GameObject go)
        {
            Event.Dispatch(1, new PanelStartMenuEvent("chatroom"));
        }

        private void DiaryPageButtonOnClick(GameObject go)
        {
            // Unlike the other button lookups, this loop stops at the first match.
            int idx = -1;
            for(int i = 0; i < _diaryPageBtns.Length; ++i)
            {
                if(_diaryPageBtns[i].gameObject == go)
                {
                    idx = i;
                    break;
                }
            }

            if(idx == -1)
            {
                return;
            }

            switch (idx)
            {
                case 0:
                    AssistMissionBtnOnClick();
                    break;
                case 1:
                    DailyMissionBtnOnClick();
                    break;

                case 2:
                    MainEventBtnOnClick();
                    break;
                case 3:
                    CharEventBtnOnClick();
                    break;
            }
            
        }

        /// <summary>
        /// Plays the system menu's leaving tween and reports event 19. It does not deactivate
        /// _sysMenuUIRoot, so IsActiveSysMenu still returns true right after this call.
        /// </summary>
        private void CloseBtnOnClick(GameObject go)
        {
            PlayTweenGroup(PanelMainMenuTweenGroup.SysLeaving, true);
            Event.Dispatch(19, new PanelStartMenuEvent());
        }

        /// <summary>
        /// Clicks on _clickArea are reported as event 20 with no payload.
        /// </summary>
        private void ModelOnClick(GameObject go)
        {
            Event.Dispatch(20, new PanelStartMenuEvent());
        }

        private void PlusGemButtonOnClick(GameObject go)
        {
            Event.Dispatch(1, new PanelStartMenuEvent("billing"));
        }
        private void MailNoticeOnClick(GameObject go)
        {
            Event.Dispatch(1, new PanelStartMenuEvent("mailbox"));
        }

        /// <summary>
        /// The DailyMoveTo handlers are attached to each daily item's go button by
        /// SetDailyMissionData, according to the mission's condition type.
        /// </summary>
        private void DailyMoveToScheduleOnClick(GameObject go)
        {
            ScheduleOnClick();
        }

        /// <summary>
        /// Leaving for another page closes every diary page and then the diary root itself.
        /// </summary>
        private void DailyMoveToMallOnClick(GameObject go)
        {
            Event.Dispatch(1, new PanelStartMenuEvent("mall"));
            CloseAllPanelEventHintPages();
            _eventHintUIRoot.SetActive(false);
        }

        private void DailyMoveToBackPackOnClick(GameObject go)
        {
            Event.Dispatch(1, new PanelStartMenuEvent("backpack"));
            CloseAllPanelEventHintPages();
            _eventHintUIRoot.SetActive(false);
        }

        private void DailyMoveToAssistMissionOnClick(GameObject go)
        {
            AssistMissionBtnOnClick();
        }

        private void DailyMoveToMainEventOnClick(GameObject go)
        {
            MainEventBtnOnClick();
        }

        /// <summary>
        /// Claims the assist mission reward with event 9 and closes the diary; this handler is
        /// attached only while the mission status is 1.
        /// </summary>
        private void AssistMissionRewardOnClick(GameObject go)
        {
            Event.Dispatch(9, new PanelStartMenuEvent());
            CloseAllPanelEventHintPages();
            _eventHintUIRoot.SetActive(false);
        }

        /// <summary>
        /// Reads the mission id from the DailyMissionItem on the clicked button's parent, so the
        /// reward button must be a direct child of that item. The id is sent with event 16.
        /// </summary>
        private void DailyMissionRewardOnClick(GameObject go)
        {
            var dailyMission = go.transform.parent.gameObject.GetComponent<DailyMissionItem>();
            int id = dailyMission.MissionID;

            Event.Dispatch(16, new PanelStartMenuEvent(id));
        }

        /// <summary>
        /// Attached to the assist reward button when the mission status is 3; it requests the poke
        /// page and closes the diary.
        /// </summary>
        private void PokeOnClick(GameObject go)
        {
            Event.Dispatch(1, new PanelStartMenuEvent("poke"));
            CloseAllPanelEventHintPages();
            _eventHintUIRoot.SetActive(false);
        }

        /// <summary>
        /// Each page opener follows the same order: hide all pages, show its own page, fill it,
        /// record _diaryPage, sync the toggles, then dispatch its own event id (7 here).
        /// SetUIToggleActive must run after _diaryPage is updated.
        /// </summary>
        private void AssistMissionBtnOnClick()
        {
            CloseAllPanelEventHintPages();
            _assistMissionPage.SetActive(true);
            AssistMissionPage();
            _diaryPage = 0;
            SetUIToggleActive();
            Event.Dispatch(7, new PanelStartMenuEvent());
        }

        /// <summary>
        /// Same order with event 8; the daily items are rebuilt every time this page opens.
        /// </summary>
        private void DailyMissionBtnOnClick()
        {
            CloseAllPanelEventHintPages();
            _dailyMissionPage.SetActive(true);
            DailyMissionPage();
            _diaryPage = 1;
            SetUIToggleActive();
            Event.Dispatch(8, new PanelStartMenuEvent());
        }

        /// <summary>
        /// Returns before touching anything when no main event data was set, so the pages stay as
        /// they were. Time and condition strings from the setters win over the design defaults. A
        /// null string counts as set, because only the empty string is tested.
        /// </summary>
        private void MainEventBtnOnClick()
        {
            if (_mainEventData == null)
                return;

            SetEventHintUI(_mainEventData, _mainEventTitle);

            if (_mainEventTime != string.Empty)
            {
                SetEventTimeLabel(_mainEventTime);
            }
            else
            {
                SetEventTimeLabel(_mainEventData.time);
            }

            if (_mainEventCond1 != string.Empty)
            {
                SetEventHintCond1(_mainEventCond1);
                // White marks a condition supplied through SetEventCond1; the design-data fallback
                // uses _hintColor.
                _eventHintUI.cond1Label.color = Color.white;
            }
            else
            {
                SetEventHintCond1(_mainEventData.cond1);
                _eventHintUI.cond1Label.color = _hintColor;
            }

            

            // The labels are filled before the page is made visible, and event 3 is sent before
            // _diaryPage changes to 2.
            CloseAllPanelEventHintPages();
            _eventHintPage.SetActive(true);

            Event.Dispatch(3, new PanelStartMenuEvent());
            _diaryPage = 2;
            SetUIToggleActive();
        }

        /// <summary>
        /// Mirrors MainEventBtnOnClick for the character event, using event 5 and recording page 3.
        /// </summary>
        private void CharEventBtnOnClick()
        {
            if (_charEventData == null)
                return;

            SetEventHintUI(_charEventData, _charEventTitle);
            if (_charEventTime != string.Empty)
            {
                SetEventTimeLabel(_charEventTime);
            }
            else
            {
                SetEventTimeLabel(_charEventData.time);
            }

            if (_charEventCond1 != string.Empty)
            {
                SetEventHintCond1(_charEventCond1);
                _eventHintUI.cond1Label.color = Color.white;
            }
            else
            {
                SetEventHintCond1(_charEventData.cond1);
                _eventHintUI.cond1Label.color = _hintColor;
            }

            CloseAllPanelEventHintPages();
            _eventHintPage.SetActive(true);
            Event.Dispatch(5, new PanelStartMenuEvent());
            _diaryPage = 3;
            SetUIToggleActive();
        }

        /// <summary>
        /// Closes every page and the diary root, then reports event 4. _diaryPage is kept, so the
        /// next DiaryButtonOnClick reopens the same page.
        /// </summary>
        private void EventHintCloseOnClick()
        {
            CloseAllPanelEventHintPages();
            _eventHintUIRoot.SetActive(false);

            Event.Dispatch(4, new PanelStartMenuEvent());
        }

        /// <summary>
        /// Only reports event 6; ActiveRevertButton can disable this button.
        /// </summary>
        private void RevertOnClick()
        {
            Event.Dispatch(6, new PanelStartMenuEvent());
        }

        /// <summary>
        /// Requests the schedule page with event 1 and closes the diary.
        /// </summary>
        private void ScheduleOnClick()
        {
            Event.Dispatch(1, new PanelStartMenuEvent("schedule"));
            CloseAllPanelEventHintPages();
            _eventHintUIRoot.SetActive(false);
        }

        /// <summary>
        /// Shows the diary root, applies the tutorial and round limits to the page buttons, reopens
        /// the page recorded in _diaryPage, and then sends event 17. If that page is an event page
        /// whose data is null, its opener returns early and this call switches no page on.
        /// </summary>
        private void DiaryButtonOnClick()
        {
            _eventHintUIRoot.SetActive(true);
            SetDiaryButtonStatus();
            if(_diaryPage == 0)
            {
                AssistMissionBtnOnClick();
            }
            else if(_diaryPage == 1)
            {
                DailyMissionBtnOnClick();
            }
            else if (_diaryPage == 2)
            {
                MainEventBtnOnClick();
            }
            else if (_diaryPage == 3)
            {
                CharEventBtnOnClick();
            }

            Event.Dispatch(17, new PanelStartMenuEvent());
        }

        /// <summary>
        /// During the tutorial, the daily missions button (index 1) is disabled, its collider is
        /// turned off and its first child sprite drops to half alpha; nothing in this class
        /// restores it. Before a second round, the character event button (index 3) is hidden.
        /// </summary>
        private void SetDiaryButtonStatus()
        {
            if(_isTutorial)
            {
                _diaryPageBtns[1].enabled = false;
                _diaryPageBtns[1].GetComponent<BoxCollider>().enabled = false;
                var child = _diaryPageBtns[1].transform.GetChild(0);
                var obj = child.gameObject;
                obj.GetComponent<UISprite>().alpha = 0.5f;
            }
            if(_isOverOneRound == true)
            {

            }
            else
            {
                _diaryPageBtns[3].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Requests the job page by name with event 1.
        /// </summary>
        private void JobButtonOnClick()
        {
            
            Event.Dispatch(1, new PanelStartMenuEvent("job"));
        }

        /// <summary>
        /// Event 21 is dispatched without a payload object.
        /// </summary>
        private void ActivityOnClick(GameObject go)
        {
            Event.Dispatch(21);
        }
        #endregion Event onClick Function
        #region Private Method
        /// <summary>
        /// Returns without touching the labels when there is no mission or its id is 0, leaving the
        /// previous contents. Otherwise it fills the description, objective, reward text, progress,
        /// deadline and buttons from the mission row and the stored info.
        /// </summary>
        private void AssistMissionPage()
        {
            if (_assistMissionData == null || _assistMissionData.id == 0)
            {
                return;
            }
            int status = _assistMissionData.status;
            MissionDesignData missionData = _missionTable.GetDesignData(_assistMissionData.id);

            _assistMissionUI.descLabel.text = missionData.storyDesc;
            _assistMissionUI.objLabel.text = missionData.objDesc;

            int exp = missionData.exp;
            int sysID = 0;    //for change sysMsg
            // Defaults to the label's current text, which is used when no branch below picks a
            // message.
            object[] sysMsgObj = { _assistMissionUI.rewardLabel.text };
            //Reward type
            int type = missionData.RewardList[0].type;
            // Only the first reward entry is read, so RewardList must not be empty. v1 names what
            // is given, and v2, where used, is the amount.
            int v1 = missionData.RewardList[0].v1;
            int v2 = missionData.RewardList[0].v2;

            // The message id pairs the reward type with whether exp is positive. Each type has one
            // id for exp 0 or less, and another id that takes exp as the first argument. For
            // example, an item reward with exp 50 uses 2104 with {50, itemName, v2}.
            if (type == (int)MissionRewardButtonType.Item)
            {
                string itemName = GetRewardItemName(v1);
                if (exp <= 0)
                {
                    sysID = 2100;     //BtnType.Item && exp <= 0
                    sysMsgObj = new object[] { itemName, v2 };
                }
                else
                {
                    sysID = 2104;    // BtnType.Item && exp >  0
                    sysMsgObj = new object[] { exp, itemName, v2 };
                }
            }
            else if (type == (int)MissionRewardButtonType.Attribute)
            {
                string attrName = GetRewardAttributeName(v1);
                if (exp <= 0)
                {
                    sysID = 2101;     //BtnType.Attribute && exp <= 0
                    sysMsgObj = new object[] { attrName, v2 };
                }
                else
                {
                    sysID = 2105;    // BtnType.Attribute && exp >  0
                    sysMsgObj = new object[] { exp, attrName, v2 };
                }
            }
            else if (type == (int)MissionRewardButtonType.Decoration)
            {
                if (exp <= 0)
                {
                    sysID = 2102;      //BtnType.Decoration && exp <= 0
                    sysMsgObj = new object[] { v1 };
                }
                else
                {
                    sysID = 2106;    // BtnType.Decoration && exp >  0
                    sysMsgObj = new object[] { exp, v1 };
                }
            }
            else if (type == (int)MissionRewardButtonType.Background)
            {
                if (exp <= 0)
                {
                    sysID = 2103;      //BtnType.Background && exp <= 0
                    sysMsgObj = new object[] { v1 };
                }
                else
                {
                    sysID = 2107;    // BtnType.Background && exp >  0
                    sysMsgObj = new object[] { exp, v1 };
                }
            }
            else
            {
                // For any other type with exp 0 or less, sysID stays 0 and the label's current
                // text is passed on, so ChangeUILabelText clears the string first.
                if (exp > 0)
                {
                    sysID = 2108;    //BtnType.Exp &&  exp >  0
                    sysMsgObj = new object[] { exp };
                }
            }

            ChangeUILabelText(_assistMissionUI.rewardLabel, sysID, sysMsgObj);

            int prog = _assistMissionData.prog;
            int goal = _assistMissionData.goal;
            _assistMissionUI.achieveLabel.text = String.Format("({0}/{1})", prog, goal);
            _assistMissionUI.deadlineLabel.text = _assistMissionTime;

            // Status 0 shows the schedule button; status 1 or 3 shows the reward button and the
            // complete marker. Any other status hides both.
            var scheduleStatus = status == 0 ? true : false;
            _assistMissionUI.scheduleBtn.gameObject.SetActive(scheduleStatus);

            var rewardStatus = (status == 1 || status == 3) ? true : false;
            _assistMissionUI.rewardBtn.gameObject.SetActive(rewardStatus);
            _assistMissionUI.complete.gameObject.SetActive(rewardStatus);

            // The reward handler is swapped by status: 1 claims the reward and 3 goes to the poke
            // page. Other statuses keep the last handler attached while the button is hidden.
            var listener = _assistMissionUI.rewardBtn.gameObject.GetAddComponent<UIEventListener>();
            if(status == 1)
            {
                listener.onClick = AssistMissionRewardOnClick;
            }
            else if(status == 3)
            {
                listener.onClick = PokeOnClick;

            }

        }

        private void DailyMissionPage()
        {

            // Fills the pooled items in order and hides the surplus. With 5 items and 3 missions,
            // items 0 to 2 are filled and shown, and items 3 and 4 are hidden. A null or empty
            // list hides them all.
            for (int i = 0; i < _dailyMissionScrollViewItem.Length; ++i)
            {
                if (_dailyMissionData == null || _dailyMissionData.Count == 0 || _dailyMissionData.Count - 1 < i)
                {
                    _dailyMissionScrollViewItem[i].gameObject.SetActive(false);
                    continue;
                }
                SetDailyMissionData(_dailyMissionData[i], _dailyMissionScrollViewItem[i].GetComponent<DailyMissionItem>());
                _dailyMissionScrollViewItem[i].gameObject.SetActive(true);
            }

            // The grid layout and scroll position are reset only when there is at least one
            // mission.
            if (_dailyMissionData != null && _dailyMissionData.Count != 0)
            {
                _dailyMissionGrid.Reposition();
                _dailyMissionScrollView.ResetPosition();
            }

        }

        /// <summary>
        /// Assigned as the grid's drag callback for filling an item at list position idx. It
        /// returns false for a position outside the stored list, and true after filling the item.
        /// It reads _dailyMissionData directly, so the list must have been set.
        /// </summary>
        private bool DailyMissionDragChangeItem(int idx, UICustomScrollViewItem item)
        {
            if (idx < 0 || idx >= _dailyMissionData.Count)
                return false;

            SetDailyMissionData(_dailyMissionData[idx], item.GetComponent<DailyMissionItem>());
            return true;
        }

        /// <summary>
        /// Binds one mission to one item: the id, the objective text, progress with message 2116,
        /// and the first reward's item and count. Items can be refilled, so every listener is
        /// reassigned or cleared on each call. The one exception is status 0 with an unlisted
        /// condition type, which keeps the earlier go handler.
        /// </summary>
        private void SetDailyMissionData(Game.Play.Mission.MissionInfo missionInfo, DailyMissionItem dailyItem)
        {
            int missionID = missionInfo.id;
            dailyItem.SetMissionID(missionID);
            MissionDesignData emData = _missionTable.GetDesignData(missionID);
            dailyItem.SetTitle(emData.objDesc);
            dailyItem.SetAchieve(2116, missionInfo.prog, missionInfo.goal);

            int itemID = emData.RewardList[0].v1;
            int itemNum = emData.RewardList[0].v2;
            ItemDesignData itemID_itemDesignData = _itemTable.GetDesignData(itemID);
            dailyItem.SetItemData(itemID_itemDesignData, itemNum);

            var goButtonListener = dailyItem.GoButton.gameObject.GetAddComponent<UIEventListener>();
            if(missionInfo.status == 0)
            {
                int caseType = emData.Case.type;
                switch(caseType)
                {
                    case (int)MissionConditionFunc.ConsumEnergy:
                    case (int)MissionConditionFunc.MatchCondition:
                    case (int)MissionConditionFunc.PlayAdvanced:
                        goButtonListener.onClick = DailyMoveToScheduleOnClick;
                        break;
                    case (int)MissionConditionFunc.PurchaseItem:
                    case (int)MissionConditionFunc.GetEnvelope:
                    case (int)MissionConditionFunc.GetGem:
                        goButtonListener.onClick = DailyMoveToMallOnClick;
                        break;
                    case (int)MissionConditionFunc.AchieveDecoration:
                        goButtonListener.onClick = DailyMoveToBackPackOnClick;
                        break;
                    case (int)MissionConditionFunc.WatchStory:
                        goButtonListener.onClick = DailyMoveToMainEventOnClick;
                        break;
                    case (int)MissionConditionFunc.FinishAssistMission:
                        goButtonListener.onClick = DailyMoveToAssistMissionOnClick;
                        break;
                    case (int)MissionConditionFunc.ReadMail:
                        // ReadMail leaves the go button visible but with no handler.
                        goButtonListener.onClick = null;
                        break;
                    default:
                        break;

                }
                dailyItem.GoButton.gameObject.SetActive(true);
            }
            else
            {
                goButtonListener.onClick = null;
                dailyItem.GoButton.gameObject.SetActive(false);
            }

            var rewardButtonListener = dailyItem.RewardButton.gameObject.GetAddComponent<UIEventListener>();
            // The reward button appears only for status 1, the go button only for status 0, and
            // status 3 marks the item as rewarded.
            if(missionInfo.status == 1)
            {
                rewardButtonListener.onClick = DailyMissionRewardOnClick;
                dailyItem.RewardButton.gameObject.SetActive(true);
            }
            else
            {
                rewardButtonListener.onClick = null;
                dailyItem.RewardButton.gameObject.SetActive(false);
            }

            var isRewarded = (missionInfo.status == 3) ? true : false;
            dailyItem.SetRewarded(isRewarded);
        }

        /// <summary>
        /// Hides the three page objects but not _eventHintUIRoot; callers that leave the diary hide
        /// the root themselves.
        /// </summary>
        private void CloseAllPanelEventHintPages()
        {
            _assistMissionPage.SetActive(false);
            _eventHintPage.SetActive(false);
            _dailyMissionPage.SetActive(false);
        }

        /// <summary>
        /// Every toggle is cleared before the current one is set, so only the current page's toggle
        /// ends up on. _diaryPage must be a valid index into _diaryPageBtns, and each of those
        /// buttons needs a UIToggle.
        /// </summary>
        private void SetUIToggleActive()
        {
            for(int i = 0; i < _diaryPageBtns.Length; ++i)
            {
                _diaryPageBtns[i].GetComponent<UIToggle>().Set(false);
            }
            _diaryPageBtns[_diaryPage].GetComponent<UIToggle>().Set(true);
        }

        private void CloseDiaryButton()
        {

        }

        /// <summary>
        /// Returns null when the table is missing or lacks the id; that null then goes into the
        /// message arguments as it is.
        /// </summary>
        private string GetRewardItemName(int itemID)
        {
            if (_itemTable == null || !_itemTable.IsIDExist(itemID))
            {
                return null;
            }
            return _itemTable.GetDesignData(itemID).name;
        }

        /// <summary>
        /// Same rule as GetRewardItemName, applied to the attribute table.
        /// </summary>
        private string GetRewardAttributeName(int attrType)
        {
            if (_valueTable == null || !_valueTable.IsIDExist(attrType))
            {
                return null;
            }
            return _valueTable.GetDesignData(attrType).name;
        }

        /// <summary>
        /// Shows a message id with arguments through the label's UILabelString, adding that
        /// component if needed. An id of 0 clears the stored text first. A null argument array is
        /// replaced with the label's current text.
        /// </summary>
        private void ChangeUILabelText(UILabel uiLabel, int sysMsgID, object[] sysMsgObjs)
        {
            var uiLabelString = uiLabel.gameObject.GetAddComponent<UILabelString>();
            if (uiLabelString == null)
                return;

            if (sysMsgID == 0)
            {
                uiLabelString.ClearText();
            }

            if (sysMsgObjs == null)
            {
                sysMsgObjs = new object[] { uiLabel.text };
            }

            uiLabelString.SetNewIdAndChangeText(sysMsgID, sysMsgObjs);

        }
        #endregion Private Method


        #region Private Field
        /// <summary>
        /// Holds the circular menu twice. MenuButtonOnClick and SetMenuBtnNotice treat the first
        /// and second halves as the same entries, so each half must follow the order of
        /// FireMenuClickEvent's cases 0 to 5.
        /// </summary>
        [SerializeField]
        private UIButton[] _menuBtns;

        /// <summary>
        /// Parallel to _menuBtns; SetMenuBtnNotice writes both index and index plus half the button
        /// count.
        /// </summary>
        [SerializeField]
        private UISprite[] _menuNoticeSprites;

        /// <summary>
        /// Its grid's reposition callback and its center-on-child helper decide which entry in
        /// _btnLabels is visible.
        /// </summary>
        [SerializeField]
        private UIScrollViewCircle _scrollView;

        [SerializeField]
        private GameObject _sysMenuUIRoot;

        /// <summary>
        /// The order must match the cases in SysMenuBtnOnClick and the SystemButtonNotice values.
        /// </summary>
        [SerializeField]
        private UIButton[] _sysBtns;

        /// <summary>
        /// While any sprite here is active, menu entry 5's notice stays on.
        /// </summary>
        [SerializeField]
        private UISprite[] _sysNoticeSprites;

        [SerializeField]
        private UIButton _closeSysMenuBtn;

        /// <summary>
        /// Clicks on this area go to ModelOnClick, which sends event 20.
        /// </summary>
        [SerializeField]
        GameObject _clickArea;

        [SerializeField]
        private GameObject _dialogueRoot;
        [SerializeField]
        private UILabel _dialogue;

        [SerializeField]
        private UIButton _diaryBtn;

        [SerializeField]
        private UIButton _jobBtn;

        [SerializeField]
        private UIButton _arenaBtn;

        /// <summary>
        /// Summary marker on the diary button, kept on while any _diaryPageNotices entry is on.
        /// </summary>
        [SerializeField]
        private GameObject _diaryNotice;

        [SerializeField]
        private GameObject _jobNotice;

        [SerializeField]
        private GameObject _arenaNotice;

        /// <summary>
        /// Root of the diary window that holds the three page objects.
        /// </summary>
        [SerializeField]
        private GameObject _eventHintUIRoot;

        [SerializeField]
        private EventHintUI _eventHintUI;

        [SerializeField]
        private UIButton _plusGemButton;

        [SerializeField]
        private UIButton _mailNoticeButton;
        [SerializeField]
        private UILabel _mailCountLabel;

        [SerializeField]
        private UIButton _chatButton;
        [SerializeField]
        private CRUIMarquee _chatMarquee;

        /// <summary>
        /// Indexed by _diaryPage and DiaryButtonNotice. The button at index 1 also needs a
        /// BoxCollider and a UISprite on its first child for the tutorial lock.
        /// </summary>
        [SerializeField]
        private UIButton[] _diaryPageBtns;

        /// <summary>
        /// Parallel to _diaryPageBtns and indexed by DiaryButtonNotice.
        /// </summary>
        [SerializeField]
        private GameObject[] _diaryPageNotices;

        [SerializeField]
        private GameObject _assistMissionPage;

        [SerializeField]
        private GameObject _dailyMissionPage;
            
        [SerializeField]
        private GameObject _eventHintPage;

        [SerializeField]
        private AssistMissionUI _assistMissionUI;

        [SerializeField]
        private UICustomScrollView _dailyMissionScrollView;

        /// <summary>
        /// Each entry needs a DailyMissionItem component. When the pool is smaller than the mission
        /// list, later positions are filled only through the drag callback.
        /// </summary>
        [SerializeField]
        private UICustomScrollViewItem[] _dailyMissionScrollViewItem;

        [SerializeField]
        private UICustomGrid _dailyMissionGrid;

        [SerializeField]
        private UIButton _activityBtn;

        [SerializeField]
        private UITexture _activityBtnTexture;
        #endregion Private Field

        #region Internal Field
        bool _isTutorial;
        /// <summary>
        /// True after more than one finale; it gates the character event page and its notice.
        /// </summary>
        bool _isOverOneRound;
        /// <summary>
        /// The last opened diary page: 0 assist, 1 daily, 2 main event, 3 character event.
        /// DiaryButtonOnClick reopens it.
        /// </summary>
        int _diaryPage;
        string _mainEventTitle = "Main Event";
        string _charEventTitle = "Character Event";
        /// <summary>
        /// An empty string here and in the next three fields means the design data's own text is
        /// used.
        /// </summary>
        string _mainEventTime = string.Empty;
        string _charEventTime = string.Empty;
        string _mainEventCond1 = string.Empty;
        string _charEventCond1 = string.Empty;
        string _assistMissionTime = string.Empty;
        /// <summary>
        /// RGB 39, 71, 226 scaled to 0..1, about 0.15, 0.28, 0.89; this is the colour for fallback
        /// condition text.
        /// </summary>
        Color _hintColor = new Color(39f / 255f, 71f / 255f, 226f / 255f);
        /// <summary>
        /// Maps each tween group id to its UIPlayTween and is filled once in OnPanelAwake.
        /// </summary>
        private Dictionary<int, UIPlayTween> _tweens;
        //ui label
        private List<UILabel> _btnLabels = new List<UILabel>();
        //table
        private EventHintDesignData _mainEventData;
        private EventHintDesignData _charEventData;
        /// <summary>
        /// A null value or an id of 0 means there is no assist mission to show.
        /// </summary>
        private Game.Play.Mission.MissionInfo _assistMissionData;
        private List<Game.Play.Mission.MissionInfo> _dailyMissionData;
        private ValueDesignTable _valueTable;
        private EventDesignTable _eventTable;
        private MissionDesignTable _missionTable;
        private ItemDesignTable _itemTable;
        private AssignTextureCtrl _activityBtnTextureCtrl;
        #endregion Internal Field

        #region Nested Types
        #endregion Nested Types
    }
}
