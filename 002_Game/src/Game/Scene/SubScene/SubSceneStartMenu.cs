/*
 * Drives the start menu of the home scene: it loads the main menu, weekly statistic and login
 * bonus panels, keeps them in step with player data, and decides which one the player sees first.
 * OnSceneEnabled subscribes to events on the Player singletons and SceneGlobal and sends mission
 * and login bonus requests. LoadAssets then loads any panel whose field is still null and calls
 * OnPanelLoaded, which runs InitPanelMain and CheckUIStep. Leaving the menu always goes the same
 * way: a SubSceneStartMenuEvent is dispatched on Event and IsDone is set. OnSceneDisabled removes
 * the subscriptions made in OnSceneEnabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Game.Chatroom;
using Game.Common;
using Game.Conf;
using Game.Core.Async;
using Game.Core.Billing;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Gui.Panel;
using Game.Interaction;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.Backpack;
using Game.Play.Billing;
using Game.Play.Chat;
using Game.Play.CommonInfo;
using Game.Play.Currency;
using Game.Play.Friend;
using Game.Play.Mail;
using Game.Play.Mission;
using Game.Play.Schedule;
using Game.Play.TokenSystem;
using Game.Scene.Global;
using Game.Shop;

using TitanUtil;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// Uses SceneBase's Progress, IsDone and SceneName. Outside code learns where the player goes
    /// next only through Event, so every exit path dispatches an event before it sets IsDone.
    /// </summary>
    public class SubSceneStartMenu : SceneBase
    {
        /// <summary>
        /// Null until InitPanelMain fetches it from PanelManager. OnSceneEnabled checks this field
        /// to tell a first enable from a later one, and LoadAssets checks it to decide whether the
        /// panel must be loaded.
        /// </summary>
        private PanelMainMenu           _panelMain          = null;
        /// <summary>
        /// Set only by InitPanelLoginBonus, which CheckUIStep calls when a bonus is pending. It
        /// stays null until that happens.
        /// </summary>
        private PanelLoginBonus         _panelLoginBonus    = null;
        /// <summary>
        /// Set only by InitPanelWeeklyStatistic. OnSceneGlobalKeyEscDown ignores Esc while this
        /// panel is active.
        /// </summary>
        private PanelWeeklyStatistic    _panelWeeklyStatistic = null;
        /// <summary>
        /// Found among the main panel's children. Every Set* handler that paints level, exp,
        /// currency or quota returns early while this is null.
        /// </summary>
        private LevelInfoBar            _levelInfoBar       = null;
        /// <summary>
        /// Found among the main panel's children in InitPanelMain. SetDay is a no-op until then.
        /// </summary>
        private UICalendar              _uiCalendar        = null;
        /// <summary>
        /// The last dialogue line given to SetNormalDialogue or SetWeeklyDialogue. It is kept so a
        /// panel created or shown later can replay it: InitPanelWeeklyStatistic and the fallback
        /// branch of CheckUIStep both read it.
        /// </summary>
        private string      _dialogue;
        /// <summary>
        /// Set by RevertOnClick or LastWeekOnClick when the confirmation is shown, and read later
        /// by Revert when the player confirms. True means the player held at least one item 10100
        /// at prompt time, so the revert is paid with that item instead of the system cost.
        /// </summary>
        private bool        _useItem = false;
        /// <summary>
        /// Set by InitPanelWeeklyStatistic when the rank went up, and consumed once by OkOnClick to
        /// decide whether a rank-up story id is dispatched.
        /// </summary>
        private bool        _rankUp = false;
        /// <summary>
        /// Ensures the assist and daily mission info requests go out once per enable. Both
        /// OnSceneEnabled and OnPanelLoaded can send them.
        /// </summary>
        private bool        _sendMissionReq = false;
        /// <summary>
        /// Blocks further daily reward clicks after one request is sent. Only DailyMissionRewarded
        /// clears it.
        /// </summary>
        private bool        _isWaitingDailyReply = false;
        /// <summary>
        /// Cached once from DateDesignTable. It caps assist mission deadlines and marks the day on
        /// which "schedule" offers the finale instead.
        /// </summary>
        private int         _finalDay = 0;
        /// <summary>
        /// The orientation saved by ReportOnClick. ChangeScreenOrientation(false) restores it after
        /// the report page closes.
        /// </summary>
        private ScreenOrientation   _screenOrientation;

        /// <summary>
        /// The outward channel of this sub-scene. It carries menu targets, story ids for the assist
        /// and rank-up flows, and statistic-closed and new-mail notices. It is created in
        /// OnSceneAwake and set to null in OnSceneDestroy, so it must not be dispatched after
        /// destruction.
        /// </summary>
        public EventDispatcher<SubSceneStartMenuEvent> Event { get; private set; }

        /// <summary>
        /// When true, the next CheckUIStep shows the weekly statistic panel before anything else
        /// and clears the flag. OnSceneDisabled also clears it.
        /// </summary>
        public bool         openWeeklyStatistic = false;
        /// <summary>
        /// Allows one SendGetAssistReward request from CheckUIStep. OnSceneStart sets it, and the
        /// request clears it.
        /// </summary>
        public bool         showAssistReward;
        /// <summary>
        /// Parent transform handed to PanelManager.LoadPanel for all three panels.
        /// </summary>
        public Transform    _centerAnchor = null;

        /// <summary>
        /// Taken from the current SceneHome on each enable. It is the source of MODEL_TALK events
        /// and the target of ModelOnClick.
        /// </summary>
        private HomeCharCtrl _homeCharCtrl = null;

        protected override void OnSceneAwake()
        {
            // Created here, before any enable, because handlers wired later dispatch on it without
            // a null check.
            Event = new EventDispatcher<SubSceneStartMenuEvent>();
            SceneName = "start_menu";

            // Final day id, read once. GetAssistMissionDeadlineString and MenuOnClick compare
            // against it on every call.
            _finalDay = SingletonBase<DesignTableManager>.Instance.
                        GetDesignTable<DateDesignTable>().
                        GetFinalDayId();
        }

        protected override void OnSceneStart()
        {
            // Re-arms the single assist reward request for this run of the scene.
            showAssistReward = true;
        }

        protected override void OnSceneUpdate()
        {
        }

        /// <summary>
        /// Runs on every enable. It subscribes to data events and kicks off panel loading. The
        /// panels themselves are wired later, in InitPanelMain and InitEventHintUI, after loading
        /// finishes.
        /// </summary>
        protected override void OnSceneEnabled()
        {
            // Reset so that each enable requests mission info again, through one of the two paths
            // below.
            _sendMissionReq = false;

            // Loads the panels as a coroutine. OnPanelLoaded runs when loading finishes and builds
            // the UI.
            StartCoroutine(LoadAssets());

            // Each AddListener from here down has a matching RemoveListener in OnSceneDisabled. A
            // new subscription added here needs its removal added there too, or handlers pile up
            // across enables.
            PlayerCommonInfo pciInfo = SingletonBase<Player>.Instance.PlayerCommonInfo;
            pciInfo.Event.AddListener(CommonInfoEvent.LEVEL_ON_CHANGE, SetLevel);
            pciInfo.Event.AddListener(CommonInfoEvent.EXP_ON_CHANGE, SetExp);

            PlayerCurrency pcInfo = SingletonBase<Player>.Instance.PlayerCurrency;
            pcInfo.Event.AddListener(CurrencyEventType.BALANCE_CHANGED, SetCurrency);

            PlayerSchedule ps = SingletonBase<Player>.Instance.PlayerSchedule;
            ps.Event.AddListener(ScheduleEvent.UPDATE_QUOTA, SetQuota);
            ps.Event.AddListener(ScheduleEvent.DAY_ON_CHANGE, SetDay);

            PlayerMail pm = SingletonBase<Player>.Instance.PlayerMail;
            pm.Event.AddListener(MailEventType.CHANGE_MAIL_COUNT, SetMailNotice);

            PlayerFriend pf = SingletonBase<Player>.Instance.PlayerFriend;
            pf.Event.AddListener(FriendEventType.SYSTEM_MENU_NOTICE, SetFriendNotice);

            PlayerMission pMission = SingletonBase<Player>.Instance.PlayerMission;
            pMission.Event.AddListener(MissionEventType.ASSIST_INFO, 
                                        SetAssistMission);
            pMission.Event.AddListener(MissionEventType.DAILY_INFO, 
                                        SetDailyMission);
            pMission.Event.AddListener(MissionEventType.ASSIST_REWARD, 
                                        AssistMissionRewarded);
            pMission.Event.AddListener(MissionEventType.DAILY_REWARD, 
                                        DailyMissionRewarded);

            PlayerChat pc = SingletonBase<Player>.Instance.PlayerChat;
            pc.Event.AddListener(ChatEventType.NEW_CHAT_MESSAGE, 
                                        NewChatMessage);

            PlayerTokenSystem pts = SingletonBase<Player>.Instance.PlayerTokenSystem;
            pts.Event.AddListener(Game.Play.TokenSystem.TokenSystemEventType.GET_EXCHANGE_DATA, 
                                        TokenSystemEvent);
            pts.Event.AddListener(Game.Play.TokenSystem.TokenSystemEventType.REMOVE_EXCHANGE_DATA, 
                                        TokenSystemEvent);

            SingletonBase<SceneGlobal>.Instance.Event.
                    AddListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, 
                    OnSceneGlobalKeyEscDown);

            SingletonBase<SceneGlobal>.Instance.Event.
                    AddListener((int)SceneGlobalEventType.ON_SET_ACHV_NOTICE, 
                    SetAchievementNotice);

            // The cast requires the current scene to be a SceneHome; otherwise sceneHome is null
            // and the next line throws.
            SceneHome sceneHome = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
            _homeCharCtrl = sceneHome.GetHomeCharCtrl();
            // Checked first so that ModelTalk is never registered twice on the character
            // controller.
            if (!_homeCharCtrl.Event.HasListener(HomeCharEventType.MODEL_TALK, ModelTalk))
            {
                _homeCharCtrl.Event.AddListener(HomeCharEventType.MODEL_TALK, ModelTalk);
            }

            // On a later enable the main panel already exists, so the mission info is requested
            // here. On the first enable the panel is still null, and OnPanelLoaded sends the
            // requests instead. Either way the flag stops the second path from sending duplicates.
            if (_panelMain != null)
            {
                if (!_sendMissionReq)
                {
                    AsyncOpBase req = SingletonBase<Player>.Instance.
                                         PlayerMission.SendAssistInfoReq();
                    StartCoroutine(WaitRpcReq(req));

                    AsyncOpBase req2 = SingletonBase<Player>.Instance.
                                         PlayerMission.SendDailyInfoReq();
                    StartCoroutine(WaitRpcReq(req2));

                    _sendMissionReq = true;
                }
            }

            // The login bonus is requested only outside the tutorial and while the login bonus
            // object's required flag is false.
            if (!SingletonBase<SceneGlobal>.Instance.IsInTutorial() &&
                !SingletonBase<Player>.Instance.PLayerLoginBonus.required)
            {
                AsyncOpBase req = SingletonBase<Player>.Instance.
                                     PLayerLoginBonus.SendLoginBonusReq();
                StartCoroutine(WaitRpcReq(req));
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in OnSceneEnabled and the panel listeners added by
        /// InitPanelMain and InitEventHintUI. It then hides the main panel so the next enable
        /// starts from a hidden panel.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            if(_panelMain)
            {
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.MENU_ON_CLICK, MenuOnClick);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.REPORT_ON_CLICK, ReportOnClick);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.REVERT_ON_CLICK, RevertOnClick);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.DIARY_ON_OPEN, DiaryOnOpen);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.MAIN_EVENT_HINT_ON_OPEN, 
                    MainEventHintOnOpen);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.CHAR_EVENT_HINT_ON_OPEN, 
                    CharEventHintOnOpen);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.ASSIST_MISSION_ON_CLICK, 
                    AssistMissionOnClick);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.ASSIST_REWARD_ON_CLICK, 
                    AssistMissionRewardOnClick);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.DAILY_REWARD_ON_CLICK, 
                    DailyMissionRewardOnClick);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.MAIN_EVENT_HINT_ON_CLOSE, 
                    MainEventHintOnClose);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.SYSTEM_MENU_ON_OPEN, 
                    SystemMenuOnOpen);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.SYSTEM_MENU_ON_CLOSE, 
                    SystemMenuOnClose);
                _panelMain.Event.RemoveListener(
                    PanelStartMenuEventType.ACTIVITY_ON_CLICK, 
                    ActivityOnClick);

                // Hidden rather than destroyed, so the panel and its field survive until the next
                // enable.
                _panelMain.gameObject.SetActive(false);
            }

            PlayerCommonInfo pciInfo = SingletonBase<Player>.Instance.PlayerCommonInfo;
            pciInfo.Event.RemoveListener(CommonInfoEvent.LEVEL_ON_CHANGE, SetLevel);
            pciInfo.Event.RemoveListener(CommonInfoEvent.EXP_ON_CHANGE, SetExp);

            PlayerCurrency pcInfo = SingletonBase<Player>.Instance.PlayerCurrency;
            pcInfo.Event.RemoveListener(CurrencyEventType.BALANCE_CHANGED, SetCurrency);

            PlayerSchedule ps = SingletonBase<Player>.Instance.PlayerSchedule;
            ps.Event.RemoveListener(ScheduleEvent.UPDATE_QUOTA, SetQuota);
            ps.Event.RemoveListener(ScheduleEvent.DAY_ON_CHANGE, SetDay);

            PlayerMail pm = SingletonBase<Player>.Instance.PlayerMail;
            pm.Event.RemoveListener(MailEventType.CHANGE_MAIL_COUNT, SetMailNotice);

            PlayerFriend pf = SingletonBase<Player>.Instance.PlayerFriend;
            pf.Event.RemoveListener(FriendEventType.SYSTEM_MENU_NOTICE, 
                                     SetFriendNotice);
            PlayerMission pMission = SingletonBase<Player>.Instance.PlayerMission;
            pMission.Event.RemoveListener(MissionEventType.ASSIST_INFO, 
                                           SetAssistMission);
            pMission.Event.RemoveListener(MissionEventType.DAILY_INFO, 
                                           SetDailyMission);
            pMission.Event.RemoveListener(MissionEventType.ASSIST_REWARD, 
                                           AssistMissionRewarded);
            pMission.Event.RemoveListener(MissionEventType.DAILY_REWARD, 
                                           DailyMissionRewarded);


            PlayerChat pc = SingletonBase<Player>.Instance.PlayerChat;
            pc.Event.RemoveListener(ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);

            PlayerTokenSystem pts = SingletonBase<Player>.Instance.PlayerTokenSystem;
            pts.Event.RemoveListener(Game.Play.TokenSystem.TokenSystemEventType.GET_EXCHANGE_DATA, TokenSystemEvent);
            pts.Event.RemoveListener(Game.Play.TokenSystem.TokenSystemEventType.REMOVE_EXCHANGE_DATA, 
                                        TokenSystemEvent);

            SingletonBase<SceneGlobal>.Instance.Event.
                    RemoveListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, 
                    OnSceneGlobalKeyEscDown);

            SingletonBase<SceneGlobal>.Instance.Event.
                    RemoveListener((int)SceneGlobalEventType.ON_SET_ACHV_NOTICE, 
                    SetAchievementNotice);

            // A pending weekly statistic is dropped when the sub-scene is disabled.
            openWeeklyStatistic = false;

            // Null before the first enable, because the controller is only fetched in
            // OnSceneEnabled.
            if (_homeCharCtrl != null)
            {
                _homeCharCtrl.Event.RemoveListener(HomeCharEventType.MODEL_TALK, ModelTalk);
            }
        }

        protected override void OnSceneDestroy()
        {
            // During application shutdown the references are left as they are and nothing else is
            // touched.
            if (GameRuntime.IsShuttingDown)
                return;

            _panelMain = null;
            Event = null;
        }

        protected override void OnSceneSwitched()
        {
        }

        private void OnApplicationPause(bool pauseStatus)
        {
        }

        /// <summary>
        /// Picks the first panel to show, in fixed priority. The weekly statistic comes first, then
        /// a pending login bonus, then a new assist mission that has a story id. The first two
        /// return at once, and so does the assist branch when it dispatches. Example: with
        /// openWeeklyStatistic false, hasBonus true and HasNewAssist true, only the login bonus is
        /// shown, and the assist is handled on a later call. OkOnClick calls this again after the
        /// statistic closes, so the chain continues down the list.
        /// </summary>
        private void CheckUIStep()
        {
            if (openWeeklyStatistic == true)
            {
                if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(
                            TutorialStep.WeeklyStatistic);
                }

                // The flag is cleared before the panel is shown, so OkOnClick's later call to this
                // method moves on to the next step.
                openWeeklyStatistic = false;
                InitPanelWeeklyStatistic();
                SingletonBase<PanelManager>.Instance.SwitchPanel("panel_weekly_statistic");
                // Played after SwitchPanel, so the tween runs on the panel that is now showing.
                _panelWeeklyStatistic.PlayTweenGroup(
                                                PanelWeeklyStatisticTweenGroup.Entering, 
                                                true);
                return;
            }
            else if (SingletonBase<Player>.Instance.PLayerLoginBonus.hasBonus)
            {
                // Cleared first so the bonus panel appears only once per bonus.
                SingletonBase<Player>.Instance.PLayerLoginBonus.hasBonus = false;
                InitPanelLoginBonus();
                SingletonBase<PanelManager>.Instance.SwitchPanel("panel_login_bonus");
                _panelLoginBonus.InitUI();
                return;
            }
            else if (SingletonBase<Player>.Instance.PlayerMission.HasNewAssist == true) 
            {
                // Cleared before the lookup, so a mission with no row or no story id is skipped
                // for good rather than retried.
                SingletonBase<Player>.Instance.PlayerMission.HasNewAssist = false;
                int id = SingletonBase<Player>.Instance.PlayerMission.NewAssist;

                MissionDesignTable mdt = SingletonBase<DesignTableManager>.Instance.
                                        GetDesignTable<MissionDesignTable>();
                MissionDesignData mdd = mdt.GetDesignData(id);
                if (mdd != null)
                {
                    // avgBegin 0 means there is no story to play. In that case the code falls
                    // through to the assist reward request and panel_main below, and the stored
                    // dialogue is not restored.
                    if (mdd.avgBegin != 0)
                    {
                        // Hands the story id to the outer scene and returns without showing
                        // panel_main.
                        Event.Dispatch(SubSceneStartMenuEventType.ASSIST_MISSION, 
                                        new SubSceneStartMenuEvent(mdd.avgBegin));
                        return;
                    }
                }
            }
            else
            {
                // Reached only when there was no statistic, no bonus and no new assist. It replays
                // the last stored dialogue line into the main panel.
                _panelMain.SetDialogue(_dialogue);
            }

            // Sent at most once per start because showAssistReward is cleared here, and never
            // during the tutorial.
            if (!SingletonBase<SceneGlobal>.Instance.IsInTutorial() &&
                 showAssistReward)
            {
                showAssistReward = false;
                AsyncOpBase req = SingletonBase<Player>.Instance.
                                     PlayerFriend.SendGetAssistReward();
                StartCoroutine(WaitRpcReq(req));
            }

            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_main");
        }

        /// <summary>
        /// Runs once LoadAssets finishes. It shows panel_main before InitPanelMain so the panel is
        /// active while it is wired and painted. CheckUIStep may then switch to another panel.
        /// </summary>
        private void OnPanelLoaded()
        {
            // First-enable path for mission info. A later enable has already sent these requests
            // from OnSceneEnabled and set the flag.
            if (!_sendMissionReq)
            {
                AsyncOpBase req = SingletonBase<Player>.Instance.
                                     PlayerMission.SendAssistInfoReq();
                StartCoroutine(WaitRpcReq(req));

                AsyncOpBase req2 = SingletonBase<Player>.Instance.
                                     PlayerMission.SendDailyInfoReq();
                StartCoroutine(WaitRpcReq(req2));

                _sendMissionReq = true;
            }

            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_main");
            InitPanelMain();
            CheckUIStep();
        }

        /// <summary>
        /// Fetches the loaded main panel, gives it its design tables and listeners, and paints
        /// every status widget once.
        /// </summary>
        private void InitPanelMain()
        {
            // The "as" cast gives null if the panel is missing or of another type. Everything
            // below assumes it succeeded.
            _panelMain = SingletonBase<PanelManager>.Instance.GetPanel("panel_main") as PanelMainMenu;
            _panelMain.SetDesignTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>(),
                                      SingletonBase<DesignTableManager>.Instance.GetDesignTable<EventDesignTable>(),
                                      SingletonBase<DesignTableManager>.Instance.GetDesignTable<MissionDesignTable>(),
                                      SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>());
            // Tells the panel whether the tutorial is running and passes the finale count.
            _panelMain.SetStatus(SingletonBase<SceneGlobal>.Instance.IsInTutorial(), 
                                 SingletonBase<Player>.Instance.PlayerCommonInfo.FinaleCount);
            _panelMain.Event.AddListener(PanelStartMenuEventType.MENU_ON_CLICK, MenuOnClick);
            _panelMain.Event.AddListener(PanelStartMenuEventType.REPORT_ON_CLICK, 
                                        ReportOnClick);
            _panelMain.Event.AddListener(PanelStartMenuEventType.MODEL_ON_CLICK, 
                                         ModelOnClick);
            _panelMain.Event.AddListener(PanelStartMenuEventType.PLAY_TWEEN_FINISHED, 
                                        PlayTweenFinished);
            _panelMain.Event.AddListener(PanelStartMenuEventType.SYSTEM_MENU_ON_OPEN, 
                                        SystemMenuOnOpen);
            _panelMain.Event.AddListener(PanelStartMenuEventType.SYSTEM_MENU_ON_CLOSE, 
                                        SystemMenuOnClose);
            // Plays the entering tween right after the listeners are attached, so
            // PLAY_TWEEN_FINISHED for it reaches PlayTweenFinished.
            _panelMain.PlayTweenGroup(PanelMainMenuTweenGroup.Entering, true);

            _levelInfoBar = _panelMain.GetComponentInChildren<LevelInfoBar>();
            // Press handler for the level bar collider. While quota is disabled it does nothing.
            // Otherwise pressing shows the recover-quota tooltip text and releasing closes the
            // tooltip.
            _levelInfoBar.onPressCollider = (bool state) => {
                if (!SingletonBase<Player>.Instance.PlayerSchedule.EnableQuota)
                    return;
                if (state)
                {
                    SysMsgDesignTable sdt = SingletonBase<DesignTableManager>.Instance.
                                            GetDesignTable<SysMsgDesignTable>();
                    SysMsgDesignData sdd = sdt.GetDesignData((int)SysMsgID.RecoverQuotaString);
                    SingletonBase<SceneGlobal>.Instance.ShowToolTip(sdd.text);
                }
                else
                {
                    SingletonBase<SceneGlobal>.Instance.CloseToolTip();
                }
            };

            // The handlers are called directly with null to paint the current state once. Each
            // handler must therefore accept a null event. SetMailNotice relies on this to skip its
            // GOT_NEW_MAIL dispatch.
            TokenSystemEvent(null);

            SetLevel(null);
            SetExp(null);
            SetCurrency(null);
            SetQuota(null);
            SetMailNotice(null);
            SetFriendNotice(null);
            SetAchievementNotice(null);
            // Must run after the main panel is set. It adds the remaining panel listeners and
            // fills the event hint section.
            InitEventHintUI();

            SysMsgDesignTable sysTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
            DateDesignTable dateTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<DateDesignTable>();
            IconDesignTable iconTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>();
            // The calendar is shown from the player's current day. SetDay refreshes it later when
            // the day changes.
            _uiCalendar = _panelMain.GetComponentInChildren<UICalendar>();
            _uiCalendar.SetDesignTable(dateTable, iconTable, sysTable);
            _uiCalendar.SetCalendar(SingletonBase<Player>.Instance.PlayerSchedule.Day);
            _uiCalendar.SetClassSprite(104);

            // The count of item 10100 is the same number RevertOnClick and LastWeekOnClick check
            // to choose between the item and the system cost.
            int count = SingletonBase<Player>.Instance.PlayerBackpack.
                        GetItemCount(10100);
            _panelMain.SetRevertItemNum(count);
        }

        /// <summary>
        /// Fetches the weekly statistic panel, fills it with attributes, money, rank and revert
        /// item count, and attaches the OK and last-week listeners.
        /// </summary>
        private void InitPanelWeeklyStatistic()
        {
            _panelWeeklyStatistic = SingletonBase<PanelManager>.Instance.
                                        GetPanel("panel_weekly_statistic") as 
                                        PanelWeeklyStatistic;
            _panelWeeklyStatistic.SetPlayerData(
                                      SingletonBase<Player>.Instance.PlayerAttrs);
            _panelWeeklyStatistic.SetMoneyValue(SingletonBase<Player>.Instance.PlayerCommonInfo.MoneyRecord,
                                                SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold));
            _panelWeeklyStatistic.Event.AddListener(PanelWeeklyStatisticEventType.OK_ON_CLICK,
                                                    OkOnClick);
            _panelWeeklyStatistic.Event.AddListener(PanelWeeklyStatisticEventType.LAST_WEEK_ON_CLICK,
                                                    LastWeekOnClick);
            // Replays the last dialogue line, which ModelTalk stored while the main panel was not
            // showing.
            _panelWeeklyStatistic.SetDialogue(_dialogue);

            int rankAfter = SingletonBase<Player>.Instance.PlayerCommonInfo.Rank;
            int rankBefore = SingletonBase<Player>.Instance.PlayerCommonInfo.RankRecord;
            // A RankRecord of 0 means there is nothing to compare with, so no rank-up is flagged.
            // Example: RankRecord 3 and Rank 4 give SetRank(4, true) and set _rankUp. Rank 4 with
            // RankRecord 4 gives SetRank(4, false).
            if (rankBefore != 0 && rankAfter > rankBefore)
            {
                _panelWeeklyStatistic.SetRank(rankAfter, true);
                _rankUp = true;
            }
            else
            {
                _panelWeeklyStatistic.SetRank(rankAfter, false);
            }

            int count = SingletonBase<Player>.Instance.PlayerBackpack.
                        GetItemCount(10100);
            _panelWeeklyStatistic.SetRevertItemNum(count);
        }

        /// <summary>
        /// Fetches the login bonus panel and gives it the player's bonus data, the login bonus and
        /// item tables, and its close listener.
        /// </summary>
        private void InitPanelLoginBonus()
        {
            _panelLoginBonus = SingletonBase<PanelManager>.Instance.
                                        GetPanel("panel_login_bonus") as 
                                        PanelLoginBonus;
            _panelLoginBonus.SetPlayerData(SingletonBase<Player>.Instance.
                                            PLayerLoginBonus);
            _panelLoginBonus.SetDesignTable(SingletonBase<DesignTableManager>.Instance.
                                            GetDesignTable<LoginBonusDesignTable>(),
                                            SingletonBase<DesignTableManager>.Instance.
                                            GetDesignTable<ItemDesignTable>());
            _panelLoginBonus.Event.AddListener(PanelLoginBonusEventType.UI_ON_CLOSE, 
                                               LoginBonusUIOnClose);
        }

        /// <summary>
        /// Returns true when the equipment backpack is full. In that case the space prompt is
        /// opened and the exit is left to the callback. Returns false when there is room, and the
        /// caller then dispatches its own menu event.
        /// </summary>
        private bool CheckBackpackIsFull(string OkSceneName)
        {
            // GoBackpack exits to "backpack" and Ok exits to the scene originally asked for.
            // Cancel and any other result keep the player on the start menu with IsDone untouched.
            Action<SceneGlobalBackpack.EnsureSpaceResult, object[]> callback = 
            (status, args) => {
                if (status == SceneGlobalBackpack.EnsureSpaceResult.GoBackpack)
                {
                    Event.Dispatch(SubSceneStartMenuEventType.MENU_ON_CLICK,
                                    new SubSceneStartMenuEvent("backpack")); 
                    IsDone = true;
                }
                else if (status == SceneGlobalBackpack.EnsureSpaceResult.Ok)
                {
                    Event.Dispatch(SubSceneStartMenuEventType.MENU_ON_CLICK,
                                    new SubSceneStartMenuEvent(OkSceneName)); 
                    IsDone = true;
                }
                else if (status == SceneGlobalBackpack.EnsureSpaceResult.Cancel)
                {
                    // Do nothing
                }
                else
                {
                    // Do nothing
                }  
            };

            if (SingletonBase<Player>.Instance.PlayerBackpack.EquipmentIsFull())
            {
                SingletonBase<SceneGlobal>.Instance.Backpack.EnsureSpace(callback);
                return true;
            }

            return false;
        }

        private void EnterFinale()
        {
            // Used as the confirm callback of the finale message in MenuOnClick.
            SingletonBase<SceneManager>.Instance.SwitchScene("finale");
        }

        /// <summary>
        /// Adds the diary, hint, mission, reward and activity listeners, sets the buttons that
        /// depend on tutorial state, and fills the two event hint slots. Slot 1 is the main event
        /// hint and slot 2 is the character event hint, as the notice calls below pair them.
        /// </summary>
        private void InitEventHintUI()
        {
            SysMsgDesignTable sdt = SingletonBase<DesignTableManager>.Instance.
                                    GetDesignTable<SysMsgDesignTable>();
            EventDesignTable edt = SingletonBase<DesignTableManager>.Instance.
                                    GetDesignTable<EventDesignTable>();
            EventHintDesignTable ehdt = SingletonBase<DesignTableManager>.Instance.
                                    GetDesignTable<EventHintDesignTable>();
            _panelMain.Event.AddListener(PanelStartMenuEventType.DIARY_ON_OPEN, DiaryOnOpen);
            _panelMain.Event.AddListener(PanelStartMenuEventType.MAIN_EVENT_HINT_ON_OPEN, 
                                        MainEventHintOnOpen);
            _panelMain.Event.AddListener(PanelStartMenuEventType.CHAR_EVENT_HINT_ON_OPEN, 
                                        CharEventHintOnOpen);
            _panelMain.Event.AddListener(PanelStartMenuEventType.ASSIST_MISSION_ON_CLICK, 
                                        AssistMissionOnClick);
            _panelMain.Event.AddListener(PanelStartMenuEventType.ASSIST_REWARD_ON_CLICK, 
                                        AssistMissionRewardOnClick);
            _panelMain.Event.AddListener(PanelStartMenuEventType.DAILY_REWARD_ON_CLICK, 
                                        DailyMissionRewardOnClick);
            _panelMain.Event.AddListener(PanelStartMenuEventType.MAIN_EVENT_HINT_ON_CLOSE, 
                                        MainEventHintOnClose);
            _panelMain.Event.AddListener(PanelStartMenuEventType.ACTIVITY_ON_CLICK, 
                                        ActivityOnClick);
            // The event scroll view and the revert listener exist only outside the tutorial.
            // During the tutorial REVERT_ON_CLICK has no handler.
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                _panelMain.ActiveScrollView(false);
            }
            else
            {
                _panelMain.ActiveScrollView(true);
                _panelMain.Event.AddListener(PanelStartMenuEventType.REVERT_ON_CLICK, RevertOnClick);
            }

            _panelMain.ActiveRevertButton(SingletonBase<Player>.Instance.PlayerCommonInfo.RevertPermit);
            _panelMain.ActiveScheduleButton(!SingletonBase<SceneGlobal>.Instance.IsInTutorial());

            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.MainEvent, 
                                        SingletonBase<Player>.Instance.PlayerCommonInfo.GetEventHintNotice(1));
            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.CharEvent, 
                                        SingletonBase<Player>.Instance.PlayerCommonInfo.GetEventHintNotice(2));
            SysMsgDesignData sdd1 = sdt.GetDesignData((int)SysMsgID.MainEventTitle);
            SysMsgDesignData sdd2 = sdt.GetDesignData((int)SysMsgID.CharEventTitle);
            // Titles are set only when both text rows exist.
            if (sdd1 != null && sdd2 != null)
            {
                _panelMain.SetEventTitle(sdd1.text, sdd2.text);
            }

            int eh1 = SingletonBase<Player>.Instance.PlayerCommonInfo.GetEventHint(1);
            int eh2 = SingletonBase<Player>.Instance.PlayerCommonInfo.GetEventHint(2);
            // A hint id of 0 means the slot is empty, so no lookup is made and the panel gets null
            // for that slot.
            EventHintDesignData ehdd1 = eh1 != 0 ? ehdt.GetDesignData(eh1) : null;
            EventHintDesignData ehdd2 = eh2 != 0 ? ehdt.GetDesignData(eh2) : null;
            _panelMain.SetEventData(ehdd1, ehdd2);

            // Date range and conditions are filled only when both slots have hint data. With one
            // slot empty, both texts keep whatever the panel showed before.
            if (ehdd1 != null && ehdd2 != null)
            {
                EventDesignData edd1 = edt.GetDesignData(ehdd1.eventId);
                EventDesignData edd2 = edt.GetDesignData(ehdd2.eventId);
                _panelMain.SetEventTime(GetDatePeriodString(edd1), GetDatePeriodString(edd2));
                _panelMain.SetEventCond1(GetConditionString(edd1), GetConditionString(edd2));
            }
        }

        /// <summary>
        /// Builds the revert-to-last-week confirmation. Cost row 3 supplies the alternative price.
        /// When the player owns item 10100, the message names that item; otherwise it names the
        /// cost as amount and name, for example amount 50 gives "50 " followed by the cost item's
        /// name. The choice is kept in _useItem for Revert.
        /// </summary>
        private void RevertOnClick(PanelStartMenuEvent e)
        {
            // Does nothing unless the player currently has revert permission.
            if (SingletonBase<Player>.Instance.PlayerCommonInfo.RevertPermit == false)
                return;

            int count = SingletonBase<Player>.Instance.PlayerBackpack.
                        GetItemCount(10100);
            ItemDesignTable itemTable = SingletonBase<DesignTableManager>.Instance.
                        GetDesignTable<ItemDesignTable>();
            ItemDesignData itemData = itemTable.GetDesignData(10100);

            int revertCostId = 3;
            SystemCostDesignTable costTable = SingletonBase<DesignTableManager>.Instance.
                        GetDesignTable<SystemCostDesignTable>();
            SystemCostDesignData costData = costTable.GetDesignData(revertCostId);
            // The cost row's type is looked up as an item id here, only to get a display name.
            // Revert uses the same field as a CurrencyType.
            ItemDesignData costItemData = itemTable.
                        GetDesignData(costData.type);

            if (count > 0) {
                _useItem = true;
                SingletonBase<SceneGlobal>.Instance.
                                ShowNoticeMsg(SysMsgID.RevertToLastWeekNew,
                                              Revert,
                                              null, itemData.name, 
                                              costItemData.name);
            }
            else {
                _useItem = false;
                string costStr = string.Format("{0} {1}",
                                               costData.amount.ToString(),
                                               costItemData.name);
                SingletonBase<SceneGlobal>.Instance.
                                ShowNoticeMsg(SysMsgID.RevertToLastWeekNew,
                                              Revert,
                                              null, costStr, costItemData.name);
            }
        }

        /// <summary>
        /// During the tutorial, opening the diary advances to the event tip tutorial step.
        /// </summary>
        private void DiaryOnOpen(PanelStartMenuEvent e)
        {
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(
                                TutorialStep.EventTipShow);
            }
        }

        private void AssistMissionOnClick(PanelStartMenuEvent e)
        {
        }

        /// <summary>
        /// Opening a hint clears its notice both in player data and on the diary button, so the
        /// badge stays off after a refresh.
        /// </summary>
        private void MainEventHintOnOpen(PanelStartMenuEvent e)
        {
            SingletonBase<Player>.Instance.PlayerCommonInfo.SetEventHintNotice(1, false);
            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.MainEvent, 
                                                                false);
        }

        private void CharEventHintOnOpen(PanelStartMenuEvent e)
        {
            SingletonBase<Player>.Instance.PlayerCommonInfo.SetEventHintNotice(2, false);
            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.CharEvent, 
                                                                false);
        }

        /// <summary>
        /// During the tutorial, closing the main event hint advances to the event tip step.
        /// </summary>
        private void MainEventHintOnClose(PanelStartMenuEvent e)
        {
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(
                                TutorialStep.EventTip);
            }
        }

        private void SystemMenuOnOpen(PanelStartMenuEvent e)
        {
        }

        private void SystemMenuOnClose(PanelStartMenuEvent e)
        {
        }

        /// <summary>
        /// Opens the token shop from the current SceneHome. The shop hides the main panel once it
        /// has opened and switches back to panel_main when it is done. The callbacks are reassigned
        /// on each click.
        /// </summary>
        private void ActivityOnClick(PanelStartMenuEvent e)
        {
            SceneHome sceneHome = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
            ShopCtrl ctrlShop = sceneHome.GetShopCtrl();

            ctrlShop.openedCb = ()=>{
                _panelMain.gameObject.SetActive(false);
            };

            ctrlShop.doneCb = ()=>{
                SingletonBase<PanelManager>.Instance.
                         SwitchPanel("panel_main");
            };

            ctrlShop.OpenTokeShop();
        }

        /// <summary>
        /// The result comes back as an ASSIST_REWARD mission event, which AssistMissionRewarded
        /// turns into a scene exit.
        /// </summary>
        private void AssistMissionRewardOnClick(PanelStartMenuEvent e)
        {
            AsyncOpBase req = SingletonBase<Player>.Instance.
                                PlayerMission.SendAssistRewardReq();
            StartCoroutine(WaitRpcReq(req));
        }

        /// <summary>
        /// Sends one daily reward claim at a time. e.Value carries the mission index from the
        /// panel. Later clicks are ignored until DailyMissionRewarded clears the waiting flag.
        /// </summary>
        private void DailyMissionRewardOnClick(PanelStartMenuEvent e)
        {
            if (_isWaitingDailyReply)
                return;
            _isWaitingDailyReply = true;
            int missionIdx = (int)e.Value;
            AsyncOpBase req = SingletonBase<Player>.Instance.
                                PlayerMission.SendDailyRewardReq(missionIdx);
            StartCoroutine(WaitRpcReq(req));
        }

        /// <summary>
        /// After an assist reward the sub-scene always exits toward "poke".
        /// </summary>
        private void AssistMissionRewarded(MissionEvent e)
        {
            Event.Dispatch(SubSceneStartMenuEventType.MENU_ON_CLICK,
                            new SubSceneStartMenuEvent("poke")); 
            IsDone = true;
        }

        /// <summary>
        /// Repaints the daily mission list from fresh player data, resets the daily page, updates
        /// the daily badge, and only then accepts another claim.
        /// </summary>
        private void DailyMissionRewarded(MissionEvent e)
        {
            List<MissionInfo> dailyMission = 
                SingletonBase<Player>.Instance.PlayerMission.DailyMission;
            _panelMain.SetDailyMissionData(dailyMission);
            _panelMain.ResetDailyPage();

            bool dailyReward = SingletonBase<Player>.Instance.PlayerMission.HasDailyReward;
            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.Daily, dailyReward);
            _isWaitingDailyReply = false;
        }

        /// <summary>
        /// e.Value holds the new messages. They are dropped while the main panel is not loaded.
        /// </summary>
        private void NewChatMessage(ChatEvent e)
        {
            List<ChatMessage> messages = e.Value as List<ChatMessage>;
            if(_panelMain != null)
            {
                _panelMain.PlayChatMessage(messages);
            }
        }

        /// <summary>
        /// A line spoken by the home character goes to whichever panel is in use. If the main panel
        /// is active, the line is shown there and cleared after five seconds. Otherwise it is only
        /// stored for the weekly panel. Both paths update _dialogue.
        /// </summary>
        private void ModelTalk(HomeCharEvent e)
        {
            string dialogue = e.Value as string;

            if (_panelMain != null && _panelMain.gameObject.activeSelf)
            {
                SetNormalDialogue(dialogue);
                StartCoroutine(DisableDialogue());
            }
            else
            {
                SetWeeklyDialogue(dialogue);
            }
        }

        /// <summary>
        /// Shows the activity button with the banner of the currently enabled exchange row, or
        /// hides it when the token system is off. The event argument is not read, which is why
        /// InitPanelMain can call this with null.
        /// </summary>
        private void TokenSystemEvent(TokenSystemEvent e)
        {
            if (!SingletonBase<Player>.Instance.PlayerTokenSystem.IsEnable)
            {
                _panelMain.SetActivyBtnActive(false, string.Empty);
            }
            else
            {
                int enableId = SingletonBase<Player>.Instance.
                                PlayerTokenSystem.GetEnableExchangeID();
                TokenExchangeDesignTable tet = SingletonBase<DesignTableManager>.Instance.
                                GetDesignTable<TokenExchangeDesignTable>();
                TokenExchangeDesignData ted = tet.GetDesignData(enableId);
                _panelMain.SetActivyBtnActive(true, ted.banner);
            }
        }

        /// <summary>
        /// Waits five seconds of scaled time, then clears the dialogue on both panels and in
        /// _dialogue.
        /// </summary>
        private IEnumerator DisableDialogue()
        {
            yield return new WaitForSeconds(5f);
            SetNormalDialogue(string.Empty);
            SetWeeklyDialogue(string.Empty);
        }

        /// <summary>
        /// Formats an event's date range with the DateString text. A day id of 0 means that end is
        /// open. The week value is 1-based and picks the matching entry of WeekCharID's values, so
        /// week 1 uses the first value. If only the start exists, the result is the start text
        /// followed by " ~ ". If neither exists, the result is empty.
        /// </summary>
        private string GetDatePeriodString(EventDesignData data)
        {
            if (data == null)
                return string.Empty;

            DateDesignTable dateTable = SingletonBase<DesignTableManager>.Instance.
                                        GetDesignTable<DateDesignTable>();
            SysMsgDesignTable sysTable = SingletonBase<DesignTableManager>.Instance.
                                         GetDesignTable<SysMsgDesignTable>();
            DateDesignData ddd1 = data.dayBegin != 0 ? dateTable.GetDesignData(data.dayBegin) : null;
            DateDesignData ddd2 = data.dayEnd != 0 ? dateTable.GetDesignData(data.dayEnd) : null;
            string format = sysTable.GetDesignData((int)SysMsgID.DateString).text;
            string week1 = string.Empty;
            string week2 = string.Empty;
            if (ddd1 != null)
            {
                int sysId = (int)Enum.GetValues(typeof(WeekCharID)).GetValue(ddd1.week - 1);
                week1 = sysTable.GetDesignData(sysId).text;
            }
            if (ddd2 != null)
            {
                int sysId = (int)Enum.GetValues(typeof(WeekCharID)).GetValue(ddd2.week - 1);
                week2 = sysTable.GetDesignData(sysId).text;
            }
            string str1 = ddd1 != null ? string.Format(format, ddd1.month, ddd1.day, week1) : string.Empty;
            string str2 = ddd2 != null ? string.Format(format, ddd2.month, ddd2.day, week2) : string.Empty;

            string datePeriod = string.Empty;

            if (str1 != string.Empty || str2 != string.Empty)
                datePeriod = string.Format("{0} ~ {1}", str1, str2);

            return datePeriod;
        }

        /// <summary>
        /// Joins up to three attribute conditions with ", ". A condition whose attribute id is 0 is
        /// skipped. Example: with conditions 1 and 3 set and 2 empty, the result is "cond1, cond3".
        /// </summary>
        private string GetConditionString(EventDesignData data)
        {
            if (data == null)
                return string.Empty;

            string cond = string.Empty;

            if (data.cAttr1 != 0)
            {
                string str = GetAttributeString(data.cAttr1, data.cAttrCmp1, data.cAttrVal1);
                cond = cond == string.Empty ? str : string.Format("{0}, {1}", cond, str);
            }

            if (data.cAttr2 != 0)
            {
                string str = GetAttributeString(data.cAttr2, data.cAttrCmp2, data.cAttrVal2);
                cond = cond == string.Empty ? str : string.Format("{0}, {1}", cond, str);
            }

            if (data.cAttr3 != 0)
            {
                string str = GetAttributeString(data.cAttr3, data.cAttrCmp3, data.cAttrVal3);
                cond = cond == string.Empty ? str : string.Format("{0}, {1}", cond, str);
            }

            return cond;
        }

        /// <summary>
        /// Renders one condition as the attribute name, a comparison sign and the threshold,
        /// wrapped in a color tag. Red means the player's current basic attribute does not meet it
        /// yet; blue means it does. Example: GreatEqual with value 30 and a player attribute of 25
        /// gives the name followed by " &gt; 30", wrapped in the red tag. Any other comparison type
        /// returns the bare name without sign or color.
        /// </summary>
        private string GetAttributeString(int attrId, int cmp, int value)
        {
            if (attrId == 0)
                return string.Empty;

            ValueDesignTable vdt = SingletonBase<DesignTableManager>.Instance.
                                    GetDesignTable<ValueDesignTable>();
            string format = string.Empty;
            // Assumes the attribute id has a row in ValueDesignTable; a missing row makes this
            // line throw.
            format = string.Format("{0}", vdt.GetDesignData(attrId).name);
            if (cmp == (int)MissionCheckingCmpType.GreatEqual)
            {
                format = string.Format("{0} {1} {2}", format, ">", value);
                if (SingletonBase<Player>.Instance.PlayerAttrs.GetBasicAttr((BasicAttrType)attrId) < value)
                {
                    format = string.Format("[FF0000]{0}[-]", format);
                }
                else
                {
                    format = string.Format("[2747E2]{0}[-]", format);
                }
            }
            else if (cmp == (int)MissionCheckingCmpType.Less)
            {
                format = string.Format("{0} {1} {2}", format, "<", value);
                if (SingletonBase<Player>.Instance.PlayerAttrs.GetBasicAttr((BasicAttrType)attrId) >= value)
                {
                    format = string.Format("[FF0000]{0}[-]", format);
                }
                else
                {
                    format = string.Format("[2747E2]{0}[-]", format);
                }
            }

            return format;
        }

        /// <summary>
        /// Computes the day an assist mission ends and formats it with DateString. The end is start
        /// plus period times 13, capped at the final day. Example: start 40 and period 2 give 66;
        /// with a final day of 60 the deadline shown is day 60. Returns empty when there is no
        /// mission, no mission row, no date row or no format text.
        /// </summary>
        private string GetAssistMissionDeadlineString(MissionInfo mission)
        {
            string deadline = string.Empty;
            if (mission == null || mission.id == 0)
                return deadline;
            
            int start = mission.start;

            MissionDesignTable mt = SingletonBase<DesignTableManager>.Instance.
                                        GetDesignTable<MissionDesignTable>();
            MissionDesignData md = mt.GetDesignData(mission.id);
            if (md == null)
                return deadline;

            int durationMonth = md.Gameday.period;
            int end = start + (durationMonth * 13);
            if (end > _finalDay)
            {
                end = _finalDay;
            }

            DateDesignTable dt = SingletonBase<DesignTableManager>.Instance.
                                        GetDesignTable<DateDesignTable>();
            SysMsgDesignTable st = SingletonBase<DesignTableManager>.Instance.
                                   GetDesignTable<SysMsgDesignTable>();
            DateDesignData dd = dt.GetDesignData(end);
            SysMsgDesignData sdd = st.GetDesignData((int)SysMsgID.DateString);
            if (dd == null || sdd == null)
                return deadline;

            string week = string.Empty;
            // Like GetDatePeriodString, the 1-based week value indexes the values of WeekCharID.
            int sysId = (int)Enum.GetValues(typeof(WeekCharID)).GetValue(dd.week - 1);
            week = st.GetDesignData(sysId).text;

            deadline = string.Format(sdd.text, dd.month, dd.day, week);

            return deadline;
        }

        /// <summary>
        /// Handles Esc only while this object is active and neither the weekly statistic nor the
        /// login bonus panel is showing. An open system menu is closed. Otherwise the game is
        /// paused and the leave-game message is shown.
        /// </summary>
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (_panelWeeklyStatistic != null && _panelWeeklyStatistic.gameObject.activeSelf)
                return;
            if (_panelLoginBonus != null && _panelLoginBonus.gameObject.activeSelf)
                return;

            if (_panelMain.IsActiveSysMenu)
            {
                _panelMain.ActiveSysMenu(false);
                // Input is locked after closing the system menu. PlayTweenFinished unlocks it once
                // the SysLeaving tween ends.
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
            }
            else
            {
                // Time is frozen while the leave-game message is up. The delegate passed as the
                // second callback sets it back to 1.
                Time.timeScale = 0;

                SingletonBase<SceneGlobal>.Instance.InputKey.ShowLeaveGameMsg(null,
                    delegate () {
                        Time.timeScale = 1;
                    });
            }
        }

        /// <summary>
        /// e.Value is the index of the tween group that finished. Only the end of SysLeaving
        /// unlocks input, and only if it is still locked.
        /// </summary>
        private void PlayTweenFinished(PanelStartMenuEvent e)
        {
            int idx = (int)e.Value;
            if (idx == (int)PanelMainMenuTweenGroup.SysLeaving && 
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock)
            {
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }
        }

        /// <summary>
        /// Routes a menu button to a scene exit. "schedule" and "mall" may first stop for the
        /// finale confirmation or the backpack check. Every other value, and those two when no
        /// check stops them, is dispatched as is and ends the sub-scene.
        /// </summary>
        private void MenuOnClick(PanelStartMenuEvent e)
        {
            string menu = e.Value as string;
 
            if (menu == "schedule")
            {
                if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(
                            TutorialStep.ShowScheduleIcon);
                }

                // On the final day, "schedule" asks for the finale instead. It returns without
                // setting IsDone, so the start menu stays unless the player confirms and
                // EnterFinale switches scenes.
                if (menu == "schedule" && 
                    SingletonBase<Player>.Instance.PlayerSchedule.Day == _finalDay)
                {
                    SingletonBase<SceneGlobal>.Instance.
                                    ShowNoticeMsg(SysMsgID.ConfirmFinaleMsg,
                                                  EnterFinale,
                                                  null);
                    return;
                }

                if (CheckBackpackIsFull("schedule"))
                {
                    return;
                }
            }
            else if (menu == "mall")
            {
                // Clicking the mall during the tutorial ends the tutorial and records the click in
                // the shop data before the menu exit.
                if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
                {
                    SingletonBase<SceneGlobal>.Instance.CloseTutorial();
                    SingletonBase<Player>.Instance.
                        PlayerShop.TutorialClickMall = true;
                }

                if (CheckBackpackIsFull("mall"))
                {
                    return;
                }
            }

            Event.Dispatch(SubSceneStartMenuEventType.MENU_ON_CLICK,
                            new SubSceneStartMenuEvent(menu));
            IsDone = true;
        }

        private void ReportOnClick(PanelStartMenuEvent e)
        {
            // The orientation is saved before the coroutine forces portrait, so it can be restored
            // afterwards.
            _screenOrientation = Screen.orientation;
            StartCoroutine(RequestToMPReport());
        }

        /// <summary>
        /// Requests the report page URL for the default game server, account and billing platform,
        /// waiting one frame at a time until the request finishes. A timeout or an error shows a
        /// message and stops. On success the screen switches to portrait, the URL is opened through
        /// the plugin login call, and its callback restores the saved orientation.
        /// </summary>
        private IEnumerator RequestToMPReport()
        {
            ConfigSetup config = SingletonBase<ConfigManager>.Instance.
                                            GetConfig<ConfigSetup>();
            GameServer server = config.Runtime.GetGameServer(
                                            config.Runtime.ServerDefault);
            Player player = SingletonBase<Player>.Instance;
            PlayerBilling playerBilling = player.PlayerBilling;

            BillingPlatform billingPlatform = new BillingPlatform();

            BillingGetMPApiRequest req = 
                                playerBilling.SendWebGetMPReport(
                                                server.Id, 
                                                player.PlayerAcc.Acc, 
                                                (int)billingPlatform.Platform);

            while(!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.
                        ShowErrorMsg(SysMsgID.ConnectingTimeOut);
                yield break;
            }

            if (req.Error != null)
            {
                Log.Error(req.Error.ToString());
                SingletonBase<SceneGlobal>.Instance.
                        ShowErrorMsg(SysMsgID.NormalErrorDetail, null, req.Error.Message);
                yield break;
            }

            ChangeScreenOrientation(true);

            UJPlugin.Instance.Login_UJMPStore.toLogin(req.url, ()=>{
                ChangeScreenOrientation(false);
            });
        }
        
        /// <summary>
        /// true locks autorotation to the two portrait orientations and forces Portrait. false
        /// restores the saved orientation and allows only the two landscape orientations.
        /// </summary>
        private void ChangeScreenOrientation(bool active)
        {
            if (active == true)
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else
            {
                Screen.orientation = _screenOrientation;
            }

            Screen.autorotateToPortrait              = active;
            Screen.autorotateToPortraitUpsideDown    = active;
            Screen.autorotateToLandscapeLeft         = !active;
            Screen.autorotateToLandscapeRight        = !active;
        }

        private void ModelOnClick(PanelStartMenuEvent e)
        {
            // A click on the model enables touch on the home character controller.
            _homeCharCtrl.CanTouch = true;
        }

        /// <summary>
        /// Closes the weekly statistic. If a rank-up was flagged and the rank table has a story for
        /// this character and rank, its id is dispatched and the sub-scene ends. Otherwise the
        /// tutorial, if running, is closed, CLOSE_STATISTIC_UI is sent, and CheckUIStep runs again.
        /// openWeeklyStatistic is already false at that point, so that call goes on to the login
        /// bonus, the assist mission or the main panel.
        /// </summary>
        private void OkOnClick(PanelWeeklyStatisticEvent e)
        {
            _panelWeeklyStatistic.SetDialogue(string.Empty);

            if (_rankUp)
            {
                // Cleared before the lookup, so a missing story id does not re-trigger on the next
                // OK.
                _rankUp = false;
                RankDesignTable rdt = SingletonBase<DesignTableManager>.Instance.
                                GetDesignTable<RankDesignTable>();
                int charId = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;
                int rank = SingletonBase<Player>.Instance.PlayerCommonInfo.Rank;
                int avgId = rdt.GetRankUpAvgId(charId, rank);
                if (avgId != 0)
                {
                    Event.Dispatch(SubSceneStartMenuEventType.RANK_UP,
                                    new SubSceneStartMenuEvent(avgId));
                    IsDone = true;
                    return;
                }
            }

            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
            }

            Event.Dispatch(SubSceneStartMenuEventType.CLOSE_STATISTIC_UI,
                            new SubSceneStartMenuEvent()); 
            CheckUIStep();
        }

        /// <summary>
        /// Same confirmation as RevertOnClick, opened from the weekly statistic panel. Unlike
        /// RevertOnClick, it does not check RevertPermit.
        /// </summary>
        private void LastWeekOnClick(PanelWeeklyStatisticEvent e)
        {
            int count = SingletonBase<Player>.Instance.PlayerBackpack.
                        GetItemCount(10100);
            ItemDesignTable itemTable = SingletonBase<DesignTableManager>.Instance.
                        GetDesignTable<ItemDesignTable>();
            ItemDesignData itemData = itemTable.GetDesignData(10100);

            int revertCostId = 3;
            SystemCostDesignTable costTable = SingletonBase<DesignTableManager>.Instance.
                        GetDesignTable<SystemCostDesignTable>();
            SystemCostDesignData costData = costTable.GetDesignData(revertCostId);
            ItemDesignData costItemData = itemTable.
                        GetDesignData(costData.type);

            if (count > 0) {
                _useItem = true;
                SingletonBase<SceneGlobal>.Instance.
                                ShowNoticeMsg(SysMsgID.RevertToLastWeekNew,
                                              Revert,
                                              null, itemData.name, 
                                              costItemData.name);
            }
            else {
                _useItem = false;
                string costStr = string.Format("{0} {1}",
                                               costData.amount.ToString(),
                                               costItemData.name);
                SingletonBase<SceneGlobal>.Instance.
                                ShowNoticeMsg(SysMsgID.RevertToLastWeekNew,
                                              Revert,
                                              null, costStr, costItemData.name);
            }
        }

        /// <summary>
        /// Runs when the player confirms a revert. With the item, the request is sent at once.
        /// Without it, EnsureBalance checks cost row 3's currency and amount first, and the request
        /// is sent only when the callback reports enough balance.
        /// </summary>
        private void Revert()
        {
            if (_useItem)
            {
                AsyncOpBase req = SingletonBase<Player>.Instance.
                                    PlayerCommonInfo.SendRevertReq(true, _useItem);
                StartCoroutine(WaitRpcReq(req));
                SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
            }
            else
            {
                // Reads _useItem when the callback runs, so it uses the value set by the prompt
                // that opened this confirmation.
                Action<bool, object[]> callback = (enough, args) => {
                        if (enough)
                        {
                            AsyncOpBase req = SingletonBase<Player>.Instance.
                                            PlayerCommonInfo.SendRevertReq(true, _useItem);
                            StartCoroutine(WaitRpcReq(req));
                            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
                        }
                };

                int revertCostId = 3;
                SystemCostDesignTable costTable = SingletonBase<DesignTableManager>.Instance.
                            GetDesignTable<SystemCostDesignTable>();
                SystemCostDesignData costData = costTable.GetDesignData(revertCostId);
                SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance(
                                            (CurrencyType)costData.type,
                                             costData.amount, callback);
            }
        }

        /// <summary>
        /// Closing the login bonus always exits the sub-scene toward "commercial".
        /// </summary>
        private void LoginBonusUIOnClose(PanelLoginBonusEvent e)
        {
            Event.Dispatch(SubSceneStartMenuEventType.MENU_ON_CLICK,
                            new SubSceneStartMenuEvent("commercial")); 
                IsDone = true;
        }

        /// <summary>
        /// Repaints the level label from player data. The event argument is not read, so direct
        /// null calls work, and the call is a no-op before the level bar exists.
        /// </summary>
        private void SetLevel(CommonInfoEvent e)
        {
            if (_levelInfoBar == null)
            {
                return;
            }

            _levelInfoBar.UpdateLevelLabel(SingletonBase<Player>.Instance.PlayerCommonInfo.Level);
        }

        /// <summary>
        /// Exp is painted together with the current level, both read from player data rather than
        /// the event.
        /// </summary>
        private void SetExp(CommonInfoEvent e)
        {
            if (_levelInfoBar == null)
            {
                return;
            }

            _levelInfoBar.UpdateExpLabel(SingletonBase<Player>.Instance.PlayerCommonInfo.Level, SingletonBase<Player>.Instance.PlayerCommonInfo.Exp);
        }

        /// <summary>
        /// Any balance change repaints both gold and gem.
        /// </summary>
        private void SetCurrency(CurrencyEvent e)
        {
            if (_levelInfoBar == null)
            {
                return;
            }

            _levelInfoBar.UpdateGoldLabel(SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold));
            _levelInfoBar.UpdateGemLabel(SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gem));
        }

        /// <summary>
        /// Shows the quota hint text and number. With quota enabled, the number is the schedule
        /// quota. Otherwise it is the whole number of 13-day spans left before the final day.
        /// Example: final day 100 and current day 35 give 65 / 13 = 5.
        /// </summary>
        private void SetQuota(ScheduleEvent e)
        {
            if (_levelInfoBar == null)
            {
                return;
            }

            SysMsgDesignTable sdt = SingletonBase<DesignTableManager>.Instance.
                                    GetDesignTable<SysMsgDesignTable>();
            SysMsgDesignData sdd = sdt.GetDesignData
                                    (SingletonBase<Player>.Instance.PlayerSchedule.EnableQuota ? 
                                        (int)SysMsgID.ScheduleQuota : (int)SysMsgID.NoScheduleQuota);
            // A missing text row shows an empty hint instead of failing.
            _levelInfoBar.UpdateQuotaHintLabel(sdd != null ? sdd.text : string.Empty);

            if (SingletonBase<Player>.Instance.PlayerSchedule.EnableQuota)
            {
                _levelInfoBar.UpdateQuotaLabel(SingletonBase<Player>.Instance.PlayerSchedule.ScheduleQuota);
            }
            else
            {
                DateDesignTable dt = SingletonBase<DesignTableManager>.Instance.
                                    GetDesignTable<DateDesignTable>();
                int currentDay = SingletonBase<Player>.Instance.PlayerSchedule.Day;
                int toFinaleWeek = (dt.GetFinalDayId() - currentDay) / 13;
                _levelInfoBar.UpdateQuotaLabel(toFinaleWeek);
            }
        }

        /// <summary>
        /// Redraws the calendar for the new day. It is ignored until InitPanelMain has found the
        /// calendar.
        /// </summary>
        private void SetDay(ScheduleEvent e)
        {
            if (_uiCalendar == null)
            {
                return;
            }

            _uiCalendar.SetCalendar(SingletonBase<Player>.Instance.PlayerSchedule.Day);
            _uiCalendar.SetClassSprite(104);
        }
        
        private void SetMailNotice(MailEvent e)
        {
            // Only real mail events dispatch GOT_NEW_MAIL. The direct null call from InitPanelMain
            // does not.
            if (e != null)
            {
                Event.Dispatch(SubSceneStartMenuEventType.GOT_NEW_MAIL,
                                new SubSceneStartMenuEvent()); 
            }

            if (_panelMain == null)
            {
                return;
            }

            // The count is passed on whether or not it is zero. Only the system button badge
            // depends on it being positive.
            int count = SingletonBase<Player>.Instance.PlayerMail.MailCount;
            if (count > 0)
            {
                _panelMain.SetSysBtnNotice((int)PanelMainMenu.SystemButtonNotice.Mail, true);
                _panelMain.SetMailNotice(count);
            }
            else
            {
                _panelMain.SetSysBtnNotice((int)PanelMainMenu.SystemButtonNotice.Mail, false);
                _panelMain.SetMailNotice(count);
            }
        }

        /// <summary>
        /// The friend badge follows the player's HasInviteFl flag.
        /// </summary>
        private void SetFriendNotice(FriendEvent e)
        {
            if (_panelMain == null)
            {
                return;
            }

            if (SingletonBase<Player>.Instance.PlayerFriend.HasInviteFl)
            {
                _panelMain.SetSysBtnNotice((int)PanelMainMenu.SystemButtonNotice.Friend, true);
            }
            else
            {
                _panelMain.SetSysBtnNotice((int)PanelMainMenu.SystemButtonNotice.Friend, false);
            }
        }

        /// <summary>
        /// Until achievement data is ready, the badge is left as it is rather than turned off.
        /// </summary>
        private void SetAchievementNotice(SceneGlobalEvent evt)
        {
            if (_panelMain == null)
            {
                return;
            }

            if (!Player.Instance.PlayerAchievement.IsReady)
                return;

            if (SingletonBase<Player>.Instance.PlayerAchievement.HasUnrewarded())
            {
                _panelMain.SetSysBtnNotice((int)PanelMainMenu.SystemButtonNotice.Achievement, true);
            }
            else
            {
                _panelMain.SetSysBtnNotice((int)PanelMainMenu.SystemButtonNotice.Achievement, false);
            }
        }

        /// <summary>
        /// Repaints the assist mission card with its computed deadline and sets the assist badge
        /// when a reward or poke is pending. This handler, like SetDailyMission, does not check the
        /// main panel for null.
        /// </summary>
        private void SetAssistMission(MissionEvent e)
        {
            MissionInfo mission = SingletonBase<Player>.Instance.
                                        PlayerMission.AssistMission;
            string deadline = GetAssistMissionDeadlineString(mission);
            _panelMain.SetAssistMissionData(mission, deadline);

            bool assistReward = SingletonBase<Player>.Instance.PlayerMission.HasAssistRewardOrPoke;
            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.Assist, assistReward);
        }

        /// <summary>
        /// Repaints the daily missions and the daily badge. Unlike DailyMissionRewarded, it neither
        /// resets the page nor clears the waiting flag.
        /// </summary>
        private void SetDailyMission(MissionEvent e)
        {
            List<MissionInfo> dailyMission = 
                SingletonBase<Player>.Instance.PlayerMission.DailyMission;
            _panelMain.SetDailyMissionData(dailyMission);

            bool dailyReward = SingletonBase<Player>.Instance.PlayerMission.HasDailyReward;
            _panelMain.SetDiaryBtnNotice((int)PanelMainMenu.DiaryButtonNotice.Daily, dailyReward);

        }

        /// <summary>
        /// Stores the line even when the weekly panel does not exist yet, so
        /// InitPanelWeeklyStatistic can show it later.
        /// </summary>
        public void SetWeeklyDialogue(string dialogue)
        {
            if (_panelWeeklyStatistic != null)
            {
                _panelWeeklyStatistic.SetDialogue(dialogue);
            }
            _dialogue = dialogue;
        }

        /// <summary>
        /// Stores the line even before the main panel exists. CheckUIStep's fallback branch replays
        /// it.
        /// </summary>
        public void SetNormalDialogue(string dialogue)
        {
            if (_panelMain != null)
            {
                _panelMain.SetDialogue(dialogue);
            }
            _dialogue = dialogue;
        }

        /// <summary>
        /// Adds a load for each panel whose field is still null, runs them together, and copies the
        /// aggregator's progress into Progress on every frame. It then calls OnPanelLoaded. The
        /// weekly and login panel fields are set only when those panels are first shown, so until
        /// then they count as unloaded here.
        /// </summary>
        IEnumerator LoadAssets()
        {
            CoroutineAggregator aggregator = new CoroutineAggregator();
            if (_panelMain == null)
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.
                                        LoadPanel("panel_main", _centerAnchor), 0);
            if (_panelWeeklyStatistic == null)
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.
                                        LoadPanel("panel_weekly_statistic", 
                                        _centerAnchor), 0);
            if (_panelLoginBonus == null)
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.
                                        LoadPanel("panel_login_bonus", 
                                        _centerAnchor), 0);

            var q = aggregator.ExecuteAll();
            while (q.MoveNext())
            {
                Progress = aggregator.Progress;
                yield return null;
            }

            // Copied once more after the loop, so the final progress value is recorded even when
            // the loop body never ran.
            Progress = aggregator.Progress;

            OnPanelLoaded();
        }

        /// <summary>
        /// Waits for a request, one frame at a time. A null request is ignored. Only a timeout is
        /// acted on here, by calling SceneGlobal's timeout handler; any other result is left to the
        /// event listeners subscribed above.
        /// </summary>
        IEnumerator WaitRpcReq(AsyncOpBase req)
        {
            if (req == null)
            {
                yield break;
            }

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
    }
}
