/*
 * Runs the home screen. On start it loads the design tables and may send the player to the
 * "routine" scene. Otherwise it preloads subscenes, registers schedule and clothes listeners, and
 * runs LoadAssets, which sends RPCs, builds the character model and loads music side by side
 * before opening either the avg subscene or the start menu. Moves between subscenes go through
 * PreSwitchSubScene, chosen by OnSubSceneIsDone and by the _nextSubScene string that menu, mall,
 * schedule and VIP callbacks fill in. After the RPCs succeed, a one-second CountDown counts idle
 * time and has CheckCharShow pick character animations.
 */
using System;
using System.Collections;
using TitanUtil;
using UnityEngine;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Gui.Component;
using Game.Core.Model.Character;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Interaction;
using Game.Play;
using Game.Play.Clothes;
using Game.Play.Mission;
using Game.Play.Progress;
using Game.Play.Schedule;
using Game.Play.Statistic;
using Game.Scene.SubScene;
using Game.Shop;
using Game.ShareInfo;
using Game.Clothes;
using Game.vip;
using Game.Common;
using Game.Friend;

namespace Game.Scene
{
    /// <summary>
    /// 首頁
    /// </summary>
    public class SceneHome : SceneBase
    {
        /// <summary>
        /// 短待機秒數，會觸發心動(20)
        /// </summary>
        [SerializeField]
        private int _shortIdleSeconds = 20;
        /// <summary>
        /// 長待機秒數，會觸發不耐(180)
        /// </summary>
        [SerializeField]
        private int _longIdleSeconds = 180;
        /// <summary>
        /// 待下次動作時間
        /// </summary>
        [SerializeField]
        private int _intervalSeconds = 5;
        /// <summary>
        /// 中心的錨點
        /// </summary>
        [SerializeField]
        private UIAnchor _centerAnchor;
        /// <summary>
        /// 正常的人物座標點
        /// </summary>
        [SerializeField]
        private Transform _modelPos = null;
        /// <summary>
        /// 正中間的人物座標點(0)
        /// </summary>
        [SerializeField]
        private Transform _centerModelPos = null;
        /// <summary>
        /// 人物要往左移的目標點
        /// </summary>
        [SerializeField]
        private Transform _leftModelPos = null;
        /// <summary>
        /// Not read or written anywhere in this class; only the other model anchors are used as
        /// MoveModel targets.
        /// </summary>
        [SerializeField]
        private Transform _outModelPos = null;
        /// <summary>
        /// 背景圖(ID 369)
        /// </summary>
        [SerializeField]
        private GameObject _background;
        /// <summary>
        /// 會移動的目標背景圖
        /// </summary>
        [SerializeField]
        private GameObject _backgroundDeco;
        /// <summary>
        /// 晉升培訓 Panel
        /// </summary>
        [SerializeField]
        private PanelBreakThrough _clothesLvUpUI;
        /// <summary>
        /// 首頁人物操控
        /// </summary>
        [SerializeField]
        private HomeCharCtrl _homeCtrl;
        /// <summary>
        /// Ramp 專用，特殊人物讀取方式
        /// </summary>
        [SerializeField]
        private Camera _uiCamera;
        /// <summary>
        /// 待機移動背景的速度(0.01)
        /// </summary>
        [SerializeField]
        private float _bgMoveSpeed = 0.01f;
        /// <summary>
        /// Set only when LoadAudioBgm builds the clip successfully; PlayBgm returns without doing
        /// anything while it is null.
        /// </summary>
        private AudioCtrl _bgmCtrller;
        private AudioCtrl _voiceCtrller;
        /// <summary>
        /// The home character model. LoadCharAvg first assigns it, parented under _modelPos.
        /// ChangeClothes replaces it whenever the body model has to change, so other code should
        /// call GetCharCtrl again after a clothes change rather than keep an old reference.
        /// </summary>
        private CharCtrl _charCtrller;
        /// <summary>
        /// Added to each newly built model. PlayExpression uses it only while the current subscene
        /// is start_menu.
        /// </summary>
        private ReactionController _reactionCtrller;
        /// <summary>
        /// All eight design tables are fetched once by GetDesign at the start of OnSceneStart,
        /// before any lookup uses them.
        /// </summary>
        private SceneBgmDesignTable _sceneBgmTable;
        private BgmDesignTable _bgmTable;
        private CharacterDesignTable _charTable;
        private ClothDesignTable _clothesTable;
        private DateDesignTable _dateTable;
        private DialogueDesignTable _dialogueTable;
        private ExpressionDesignTable _expressionTable;
        private MissionDesignTable _missionTable;
        /// <summary>
        /// Set to true just before LoadAssets starts and cleared the next time OnSceneSwitched
        /// runs.
        /// </summary>
        private bool _loading = false;
        private PanelCharInfo _panelCharInfo;
        private PanelSchedule _panelSchedule;
        /// <summary>
        /// 人物移動的動畫控制
        /// </summary>
        private TweenPosition _modelTween;
        /// <summary>
        /// 靜待一分鐘中的報時動作
        /// </summary>
        private bool _isOnTimeShowDone = false;
        /// <summary>
        /// 有跑過教育訓練assist的流程
        /// </summary>
        private bool _isEndEdu = false;
        /// <summary>
        /// 是登入流程
        /// </summary>
        private bool _isLogin = false;
        /// <summary>
        /// 有新郵件
        /// </summary>
        private bool _gotMail = false;
        /// <summary>
        /// 是否要檢查人物動作
        /// </summary>
        private bool _checkCharShow = false;
        /// <summary>
        /// Set by RankUp and consumed once by WaitOpenAvgScene, which shows the rank-up notice
        /// after the avg transition has fully played.
        /// </summary>
        private bool _showRankUpNotice = false;
        /// <summary>
        /// 是否要移下一個子場景
        /// </summary>
        private string _nextSubScene = string.Empty;
        /// <summary>
        /// 待機時間
        /// </summary>
        private int _idleTime = 0;
        /// <summary>
        /// 切換待機動作時間
        /// </summary>
        private System.DateTime _nowTime;

        /// <summary>
        /// 角色動作
        /// </summary>
        private CharShowData _charShowData;

        /// <summary>
        /// 檢查是否有要秀的台詞
        /// </summary>
        private Dictionary<string, int> _interShowData;

        /// <summary>
        /// True only when the previous scene was "login" and the global tutorial is active.
        /// OnSceneSwitched reads it to send the tutorial log and start the first tutorial step.
        /// </summary>
        private bool _showTutorial = false;

        //Share info ctrl
        private ShareInfoCtrl _shareinfoCtrl = null;
        /// <summary>
        /// The three controller fields below and _shareinfoCtrl are created on first use by their
        /// Get methods; OnSceneDestroy destroys the shop, VIP and share-info components.
        /// </summary>
        private ShopCtrl _shopCtrl = null;
        private VipCtrl _vipCtrl = null;
        private ClothesLvUpCtrl _clothesLvUpCtrl = null;

        /// <summary>
        /// Set when arriving from "finale". EnterSceneStartMenu then opens char_cards for
        /// _charCardUid instead of starting the idle checks.
        /// </summary>
        private bool _returnFromFinale = false;
        /// <summary>
        /// 進入該Scene的參數
        /// </summary>
        private string _charCardUid = string.Empty;

        /// <summary>
        /// Atlas id passed to AssignAtlasCtrl when ReloadBackground restores the home background.
        /// </summary>
        private const int HOME_BG_ID = 369;

        /// <summary>
        /// Turns on the gyroscope that OnSceneUpdate reads to shift the background; OnSceneDestroy
        /// turns it off again.
        /// </summary>
        protected override void OnSceneAwake()
        {
            //Enable gyroscope
            Input.gyro.enabled = true;

            // The tween is on _modelPos itself, so MoveModel slides the anchor the character is
            // parented to, and the character moves with it.
            _modelTween = _modelPos.gameObject.GetComponent<TweenPosition>();
        }

        /// <summary>
        /// 取得各Table
        /// </summary>
        protected override void OnSceneStart()
        {
            // Must run first, because _dateTable is read a few lines below.
            GetDesign();
            int nowDay = Player.Instance.PlayerSchedule.Day;
            int scheduledDay = Player.Instance.PlayerSchedule.ScheduledDay;

            // The schedule indexer returns the event stored for tomorrow; any nonzero value counts
            // as a scheduled event in the check below.
            int nextEvent = Player.Instance.PlayerSchedule[nowDay + 1];
            // Today's date row. It must exist, because week is read from it without a null check.
            DateDesignData todayLayout = _dateTable.GetDesignData(nowDay);

            _charShowData = new CharShowData();
            _charShowData.LoadCharShowTable(Player.Instance.PlayerCommonInfo.CharId);

            // Home stays open only when today's date row has week 7 and no event is set for
            // tomorrow while tomorrow is the scheduled day. For example, week 3 always goes to
            // routine; week 7 with scheduledDay = nowDay+1 and nextEvent 5 also goes to routine;
            // week 7 with nextEvent 0 stays home.
            if (todayLayout.week != 7 || ((nowDay + 1 == scheduledDay) && nextEvent != 0))
            {
                // SceneName is passed so the routine scene knows which scene it came from. The
                // return then skips listener registration and all loading.
                SceneManager.Instance.SwitchScene("routine", true, new object[] { SceneName });
                return;
            }

            SceneBase[] subscenes = new SceneBase[] {
                GetSubScene("schedule"),
                GetSubScene("backpack"),
                GetSubScene("redeem_code")
            };

            for (int i = 0; i < subscenes.Length; i++)
            {
                // Preloads these three subscenes before the start menu can open them.
                subscenes[i].Preload();
            }

            //註冊戰鬥事件
            var playerSchedule = Player.Instance.PlayerSchedule;
            // Player is a persistent singleton, so the HasListener guards stop a second scene
            // start from adding duplicate handlers; OnSceneDestroy removes them.
            if (!playerSchedule.Event.HasListener((int)ScheduleEvent.SCHEDULE_START, ScheduleStart))
            {
                playerSchedule.Event.AddListener((int)ScheduleEvent.SCHEDULE_START, ScheduleStart);
            }
            if (!playerSchedule.Event.HasListener((int)ScheduleEvent.GO_ASSIST_SUBSCENE, GoAssistSubscene))
            {
                playerSchedule.Event.AddListener((int)ScheduleEvent.GO_ASSIST_SUBSCENE, GoAssistSubscene);
            }

            //註冊服裝事件
            var playerClothes = Player.Instance.PlayerClothes;
            if (!playerClothes.Event.HasListener(ClothesEventType.CLOTHES_ON_CHANGE, ClothesOnChange))
            {
                playerClothes.Event.AddListener(ClothesEventType.CLOTHES_ON_CHANGE, ClothesOnChange);
            }

            if (!playerClothes.Event.HasListener(ClothesEventType.CLOTHES_PREVIEW, ClothesPreview))
            {
                playerClothes.Event.AddListener(ClothesEventType.CLOTHES_PREVIEW, ClothesPreview);
            }

            // Reset here so the login-bonus request in EnterSceneStartMenu is sent, unless the
            // flag is set again before the menu opens.
            Player.Instance.PLayerLoginBonus.required = false;

            //開始載入
            this._loading = true;
            // LoadAssets reports its progress through Progress and ends by opening the first
            // subscene.
            StartCoroutine(LoadAssets());
        }

        protected override void OnSceneUpdate()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Any press or click restarts the idle count that CheckCharShow uses for the short
                // and long idle animations.
                _idleTime = 0;
            }

            if (_background != null)
            {
                // Shifts the background along x by the gyro's y rotation rate times _bgMoveSpeed,
                // every frame. Example: a rate of 5 at speed 0.01 adds 0.05 per frame.
                Vector3 v = _background.transform.position + new Vector3(Input.gyro.rotationRate.y * _bgMoveSpeed, 0, 0);
                // Keeps x within ±0.2, so from 0.18 plus 0.05 the background stops at 0.2; y and z
                // are left as they are.
                _background.transform.position = new Vector3(Mathf.Clamp(v.x, -0.2f, 0.2f), v.y, v.z);
            }
        }

        protected override void OnSceneEnabled()
        {
        }

        /// <summary>
        /// Removes every subscene and VIP listener that EnterSceneStartMenu and PreSwitchSubScene
        /// add. Those methods add them again, through the same guards, when they next run.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            //—— 註冊SubScene事件 ——
            SubSceneStartMenu subSceneStartMenu = GetSubScene("start_menu") as SubSceneStartMenu;
            subSceneStartMenu.Event.RemoveListener(SubSceneStartMenuEventType.MENU_ON_CLICK, SetNextSubSceneFromMenu);
            subSceneStartMenu.Event.RemoveListener(SubSceneStartMenuEventType.CLOSE_STATISTIC_UI, StatisticUIOnClose);
            subSceneStartMenu.Event.RemoveListener(SubSceneStartMenuEventType.GOT_NEW_MAIL, GotNewMail);
            subSceneStartMenu.Event.RemoveListener(SubSceneStartMenuEventType.RANK_UP, RankUp);
            subSceneStartMenu.Event.RemoveListener(SubSceneStartMenuEventType.ASSIST_MISSION, ShowAssistMissionAvgFromMenu);

            SubSceneCharInfo subSceneCharInfo = GetSubScene("char_info") as SubSceneCharInfo;
            subSceneCharInfo.Event.RemoveListener(SubSceneCharInfoEventType.ACTIVE_MAIN_MODEL, ActiveMainModel);

            SubSceneMall subSceneMall = GetSubScene("mall") as SubSceneMall;
            subSceneMall.Event.RemoveListener(SubSceneMallEventType.EXIT, SetNextSubSceneFromMall);

            SubSceneSchedule subSceneSchedule = GetSubScene("schedule") as SubSceneSchedule;
            subSceneSchedule.Event.RemoveListener(SubSceneScheduleEventType.SET_NEXT_SUBSCENE, SetNextSubSceneFromSchedule);

            if (_vipCtrl != null)
            {
                _vipCtrl.Event.RemoveListener(VipCtrlEventType.OPEN_SCENE, SetNextSubSceneFromVip);
            }

            // Stops the one-second CountDown loop that SendRPC starts with InvokeRepeating.
            CancelInvoke("CountDown");
        }

        protected override void OnSceneDestroy()
        {
            // During shutdown the scene returns early, so no listeners are removed, the gyro stays
            // on and no controllers are destroyed.
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            // Removes the schedule and clothes handlers registered in OnSceneStart.
            PlayerSchedule schedule = Player.Instance.PlayerSchedule;
            schedule.Event.RemoveListener((int)ScheduleEvent.SCHEDULE_START, ScheduleStart);
            schedule.Event.RemoveListener((int)ScheduleEvent.GO_ASSIST_SUBSCENE, GoAssistSubscene);

            PlayerClothes playerClothes = Player.Instance.PlayerClothes;
            playerClothes.Event.RemoveListener(ClothesEventType.CLOTHES_ON_CHANGE, ClothesOnChange);
            playerClothes.Event.RemoveListener(ClothesEventType.CLOTHES_PREVIEW, ClothesPreview);

            Input.gyro.enabled = false;

            if (_shareinfoCtrl != null)
            {
                // Destroys only the component; its GameObject, created in GetShareInfoCtrl, stays
                // a child of this scene's transform. The shop and VIP blocks below work the same
                // way.
                UnityEngine.Object.Destroy(_shareinfoCtrl);
                _shareinfoCtrl = null;
            }
            if (_shopCtrl != null)
            {
                UnityEngine.Object.Destroy(_shopCtrl);
                _shopCtrl = null;
            }
            if (_vipCtrl != null)
            {
                UnityEngine.Object.Destroy(_vipCtrl);
                _vipCtrl = null;
            }
        }

        protected override void OnSceneSwitched()
        {
            if (_loading)
            {
                _loading = false;
            }
            if (_showTutorial)
            {
                // The tutorial log request runs on its own; WaitRpcReq only reacts if it times
                // out.
                var recordTutorialLog = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.Tutorual);
                StartCoroutine(WaitRpcReq(recordTutorialLog));

                // Starts the tutorial from its first step, and only when arriving from login while
                // a tutorial was active.
                SceneGlobal.Instance.DoSpecificTutorial(SubScene.TutorialStep.Start);
            }
            //以防發生特定情況，一定要再跑一次
            SceneGlobal.Instance.ShowAchievementHint();
        }

        protected override void OnSceneTakeArgsFromLastScene(object[] args)
        {
            // args[0] names the previous scene. A "finale" source must also carry the card uid as
            // a string in args[1]. Any other source leaves every flag at its default.
            if (args != null && args.Length > 0)
            {
                string source = args[0] as string;
                if (source == "login")
                {
                    _isLogin = true;
                    //是否要秀新手教程
                    if (SceneGlobal.Instance.IsInTutorial())
                    {
                        _showTutorial = true;
                    }
                }
                else if (source == "routine")
                {
                    _isEndEdu = true;
                }
                else if (source == "finale")
                {
                    _returnFromFinale = true;
                    _charCardUid = (string)args[1];
                }
            }
        }

        protected override void OnSubSceneDisabled(string subSceneName)
        {
            //因為avg中會把gui要載入小的背景圖，為了不要造成小圖在大圖底下，所以要清掉比較省事
            if (subSceneName == "avg")
            {
                // ReloadBackground clears the sprite's atlas and assigns the home atlas again once
                // the avg subscene has closed.
                ReloadBackground();
            }
        }

        protected override void OnSubSceneIsDone(string subSceneName)
        {
            // Decides where to go when a subscene finishes. Most simple pages return to the start
            // menu with no loading screen and restart idle tracking. dressing_room returns with a
            // loading screen. schedule, mall and vip go to whatever _nextSubScene their callbacks
            // last stored.
            switch (subSceneName)
            {
                case "achievement":
                case "backpack":
                case "billing":
                case "char_info":
                case "commercial":
                case "redeem_code":
                case "volume":
                case "mailbox":
                case "friend":
                case "char_cards":
                case "album":
                case "job":
                case "chatroom":
                    PreSwitchSubScene("start_menu", false);
                    _checkCharShow = true;
                    _idleTime = 0;
                    break;
                case "dressing_room":
                    PreSwitchSubScene("start_menu", true);
                    _checkCharShow = true;
                    _idleTime = 0;
                    break;
                case "avg":
                    SubSceneAvg subSceneAvg = GetSubScene("avg") as SubSceneAvg;
                    // IsContinue chains straight into another avg without passing the menu.
                    // Otherwise the menu is entered again, the invite prompt may appear, the home
                    // music restarts and idle checks resume.
                    if (subSceneAvg.IsContinue)
                    {
                        PreSwitchSubScene("avg", false);
                    }
                    else
                    {
                        EnterSceneStartMenu();
                        ShowInviteFriend();
                        PlayBgm();
                        _checkCharShow = true;
                        _idleTime = 0;
                    }
                    break;
                case "start_menu":
                    SubSceneStartMenuDone();
                    break;
                case "schedule":
                case "mall":
                case "vip":
                    // _nextSubScene still holds whatever SetNextSubSceneFromSchedule, FromMall,
                    // FromVip or FromMenu last wrote.
                    PreSwitchSubScene(_nextSubScene, false);
                    _checkCharShow = true;
                    _idleTime = 0;
                    break;
                case "assist":
                    // Finishing assist always leads back to schedule, the place from which
                    // GoAssistSubscene opened it.
                    PreSwitchSubScene("schedule", false);
                    _checkCharShow = true;
                    _idleTime = 0;
                    break;
                case "poke":
                    // 若任務ID沒改變不會發生任何事件(poke選到自己的情況) then go back to start_menu
                    PollNewAssistMissionFromPoke();
                    break;
            }
        }

        /// <summary>
        /// Reuses the menu-done path, so the same dialogue reset, mall setup and touch lock apply
        /// as when the player picks the mall from the menu.
        /// </summary>
        public void OpenMall()
        {
            _nextSubScene = "mall";
            SubSceneStartMenuDone();
        }

        public ShareInfoCtrl GetShareInfoCtrl()
        {
            // Created on first request as an inactive child GameObject anchored to _centerAnchor;
            // later calls return the same instance.
            if (_shareinfoCtrl == null)
            {
                var go = new GameObject("shareinfoCtrl");
                go.transform.parent = transform;
                go.SetActive(false);
                _shareinfoCtrl = go.GetAddComponent<ShareInfoCtrl>();
                _shareinfoCtrl.SetAnchor(_centerAnchor);
            }
            return _shareinfoCtrl;
        }

        public ShopCtrl GetShopCtrl()
        {
            if (_shopCtrl == null)
            {
                var go = new GameObject("shopCtrl");
                go.transform.parent = transform;
                go.SetActive(false);
                // Same lazy pattern as GetShareInfoCtrl; the controller starts inactive.
                _shopCtrl = go.GetAddComponent<ShopCtrl>();
                _shopCtrl.SetAnchor(_centerAnchor);
            }
            return _shopCtrl;
        }

        public VipCtrl GetVipCtrl()
        {
            if (_vipCtrl == null)
            {
                var go = new GameObject("vipCtrl");
                go.transform.parent = transform;
                go.SetActive(false);
                // Lazily created and inactive. PreSwitchSubScene("vip") calls this to register
                // SetNextSubSceneFromVip on the returned controller.
                _vipCtrl = go.GetAddComponent<VipCtrl>();
                _vipCtrl.SetAnchor(_centerAnchor);
            }
            return _vipCtrl;
        }

        public ClothesLvUpCtrl GetClothesLvUpCtrl()
        {
            if (_clothesLvUpCtrl == null)
            {
                var go = new GameObject("clothesLvUpCtrl");
                go.transform.parent = transform;
                // Unlike the other three controllers, this one's GameObject starts active.
                go.SetActive(true);
                _clothesLvUpCtrl = go.GetAddComponent<ClothesLvUpCtrl>();
                _clothesLvUpCtrl.SetAnchor(_centerAnchor);
            }
            return _clothesLvUpCtrl;
        }

        public CharCtrl GetCharCtrl()
        {
            // Null until LoadCharAvg has built the model. The returned reference stops being
            // current when ChangeClothes rebuilds the model.
            return _charCtrller;
        }

        public void ResetCharCtrl()
        {
            // Runs after ChangeClothes has finished, so it acts on the model as it stands after
            // any rebuild.
            Action AfterSetCharCtrl = delegate ()
            {
                 //回復角色位置及旋轉量
                _charCtrller.transform.parent = _modelPos;
                _charCtrller.transform.position = _modelPos.position;
                _charCtrller.transform.rotation = _modelPos.rotation;
            };

            int charId = Player.Instance.PlayerCommonInfo.CharId;
            int clothesId = Player.Instance.PlayerCommonInfo.ClothesId;
            // Re-applies the saved character and clothes from PlayerCommonInfo; the model is
            // rebuilt only if the body model differs.
            StartCoroutine(ChangeClothes(charId, clothesId, AfterSetCharCtrl));
        }

        public HomeCharCtrl GetHomeCharCtrl()
        {
            return _homeCtrl;
        }

        #region Action

        private static Dictionary<string, int> _labelMap;
        private static Action _onAction;

        #endregion

        #region Event Callback

        /// <summary>
        /// 從Menu跳轉到下一個SubScene
        /// </summary>
        /// <param name="e"></param>
        private void SetNextSubSceneFromMenu(SubSceneStartMenuEvent e)
        {
            // The `as` cast leaves _nextSubScene null when the event value is not a string. The
            // same holds for the mall, schedule and VIP variants below.
            string subScene = e.Value as string;
            _nextSubScene = subScene;
        }

        /// <summary>
        /// 從商城跳轉到下一個SubScene
        /// </summary>
        /// <param name="e"></param>
        private void SetNextSubSceneFromMall(SubSceneMallEvent e)
        {
            string subScene = e.Value as string;
            _nextSubScene = subScene;
        }

        /// <summary>
        /// 從排程跳轉到下一個SubScene
        /// </summary>
        /// <param name="e"></param>
        private void SetNextSubSceneFromSchedule(SubSceneScheduleEvent e)
        {
            string subScene = e.Value as string;
            _nextSubScene = subScene;
        }

        private void SetNextSubSceneFromVip(VipCtrlEvent e)
        {
            string subScene = e.Value as string;
            _nextSubScene = subScene;
        }

        /// <summary>
        /// 從統計介面關掉準備回到經營界面
        /// </summary>
        /// <param name="e"></param>
        private void StatisticUIOnClose(SubSceneStartMenuEvent e)
        {
            // Clearing _isEndEdu sends later dialogue to the normal line instead of the weekly
            // one, and lets the model return to the centre.
            _isEndEdu = false;
            _checkCharShow = true;
            // Dialogue id 0 is never looked up; SetDialogue turns it into an empty line.
            SetDialogue(0);
            PlayExpression(9);
            MoveModel(_centerModelPos);
            ShowInviteFriend();
        }

        /// <summary>
        /// 有郵件
        /// </summary>
        /// <param name="e"></param>
        private void GotNewMail(SubSceneStartMenuEvent e)
        {
            _gotMail = true;
        }

        private void RankUp(SubSceneStartMenuEvent e)
        {
            // The value is unboxed as int, so the RANK_UP event must carry a boxed int avg id.
            int avgId = (int) e.Value;
            _showRankUpNotice = true;
            SubSceneAvg subSceneAvg = GetSubScene("avg") as SubSceneAvg;
            subSceneAvg.TriggerAvg(avgId);
            // The avg is only queued here. It opens when the menu finishes and
            // SubSceneStartMenuDone switches to "avg" with a loading screen; WaitOpenAvgScene then
            // shows the rank-up notice.
            _nextSubScene = "avg";
            _isEndEdu = false;
            SetDialogue(0);
            PlayExpression(9);
            MoveModel(_centerModelPos);
            _charCtrller.gameObject.SetActive(false);
        }

        private void ShowAssistMissionAvgFromMenu(SubSceneStartMenuEvent e)
        {
            // Unlike RankUp, this opens the avg at once, with a loading screen, and stops the idle
            // checks.
            int avgId = (int)e.Value;
            SubSceneAvg subSceneAvg = GetSubScene("avg") as SubSceneAvg;
            subSceneAvg.TriggerAvg(avgId);
            PreSwitchSubScene("avg", true);
            _checkCharShow = false;
            _charCtrller.gameObject.SetActive(false);
        }

        private void ActiveMainModel(SubSceneCharInfoEvent e)
        {
            // char_info uses this event to show or hide the main model; the null check covers the
            // time before LoadCharAvg has finished.
            bool value = (bool) e.Value;
            if (_charCtrller != null)
            {
                _charCtrller.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// 進入輔助關卡的畫面
        /// </summary>
        /// <param name="e"></param>
        private void GoAssistSubscene(ScheduleEvent e)
        {
            // Raised by the player's schedule; assist opens without a loading screen.
            PreSwitchSubScene("assist", false);
        }

        /// <summary>
        /// 進入輔助關卡的畫面
        /// </summary>
        /// <param name="e"></param>
        private void ShowAssistMissionAvgFromPoke(MissionEvent e)
        {
            PlayerMission playerMission = Player.Instance.PlayerMission;
            // Removes itself, so each poll that PollNewAssistMissionFromPoke sends is answered at
            // most once.
            playerMission.Event.RemoveListener(MissionEventType.POLL_ASSIST, ShowAssistMissionAvgFromPoke);
            // The flag is cleared before the mission lookup, so the mission is consumed even when
            // it has no avg.
            playerMission.HasNewAssist = false;

            int missionId = playerMission.NewAssist;
            MissionDesignData missionData = _missionTable.GetDesignData(missionId);
            // An avgBegin of 0, or a mission id missing from the table, sends the player back to
            // the menu with idle checks on instead of into an avg.
            if (missionData == null || missionData.avgBegin == 0)
            {
                // 拿不到任務資料或拿到的任務沒有avg
                PreSwitchSubScene("start_menu", false);
                _checkCharShow = true;
                _idleTime = 0;
                return;
            }

            SubSceneAvg subSceneAvg = GetSubScene("avg") as SubSceneAvg;
            subSceneAvg.TriggerAvg(missionData.avgBegin);
            PreSwitchSubScene("avg", true);
            _checkCharShow = false;
            _charCtrller.gameObject.SetActive(false);
        }

        #endregion

        #region Tools

        /// <summary>
        /// 重新載入首頁背景圖
        /// </summary>
        private void ReloadBackground()
        {
            // The existing atlas is dropped before AssignAtlasCtrl assigns the HOME_BG_ID atlas
            // again, which replaces the smaller atlas the avg loaded.
            AssignAtlasCtrl atlasCtrl = _background.gameObject.GetAddComponent<AssignAtlasCtrl>();
            UISprite sprite = _background.gameObject.GetComponent<UISprite>();
            sprite.atlas = null;
            atlasCtrl.SetBgAtlasById(HOME_BG_ID, null);
        }

        /// <summary>
        /// 首頁選單結束，切到下一個SubScene
        /// </summary>
        private void SubSceneStartMenuDone()
        {
            // Reset while the menu is still the current subscene, because SetDialogue and
            // PlayExpression only act on start_menu or dressing_room.
            SetDialogue(0);
            PlayExpression(9);
            // dressing_room and avg open with a loading screen; only dressing_room keeps idle
            // checks on. An empty _nextSubScene causes no switch.
            if (_nextSubScene == "dressing_room")
            {
                PreSwitchSubScene(_nextSubScene, true);
                _checkCharShow = true;
            }
            else if (_nextSubScene == "avg")
            {
                PreSwitchSubScene(_nextSubScene, true);
                _checkCharShow = false;
            }
            else if (_nextSubScene != string.Empty)
            {
                PreSwitchSubScene(_nextSubScene, false);
                _checkCharShow = false;
            }
            // Touch on the home character is locked on every path, including the case where no
            // switch happens.
            _homeCtrl.CanTouch = false;
        }

        /// <summary>
        /// 預先切換SubScene
        /// </summary>
        /// <param name="subSceneName"></param>
        private void PreSwitchSubScene(string subSceneName, bool showLoading)
        {
            PanelTransitions2 transitions2 = SceneGlobal.Instance.PanelTransitions2;
            // With showLoading the switch goes through the shared PanelTransitions2. The avg and
            // start_menu branches below wait on that panel's fly-in and fly-out state.
            if (showLoading)
            {
                SwitchSubSceneAndShowLoading(subSceneName, transitions2, true);
            }
            else
            {
                SwitchSubScene(subSceneName, showLoading);
            }

            // Apart from the switch itself, each target name has its own model and listener setup.
            // Names without a branch get only the background handling at the end.
            if (subSceneName == "char_info")
            {
                SubSceneCharInfo subSceneCharInfo = GetSubScene(subSceneName) as SubSceneCharInfo;
                if (!subSceneCharInfo.Event.HasListener(SubSceneCharInfoEventType.ACTIVE_MAIN_MODEL, ActiveMainModel))
                {
                    subSceneCharInfo.Event.AddListener(SubSceneCharInfoEventType.ACTIVE_MAIN_MODEL, ActiveMainModel);
                }

                // char_info and mall slide the character to the left anchor, presumably to make
                // room for their panels.
                MoveModel(_leftModelPos);
            }
            else if (subSceneName == "avg")
            {
                // The model is hidden at once; WaitOpenAvgScene only waits on the transition so it
                // can show the rank-up notice.
                _charCtrller.gameObject.SetActive(false);
                StartCoroutine(WaitOpenAvgScene(transitions2));
            }
            else if (subSceneName == "start_menu")
            {
                //待飛進結束才進來
                StartCoroutine(WaitFlyedInToActiveChar(transitions2));
            }
            else if (subSceneName == "mall")
            {
                SubSceneMall subSceneMall = GetSubScene(subSceneName) as SubSceneMall;
                if (!subSceneMall.Event.HasListener(SubSceneMallEventType.EXIT, SetNextSubSceneFromMall))
                {
                    subSceneMall.Event.AddListener(SubSceneMallEventType.EXIT, SetNextSubSceneFromMall);
                }
                // Both background references are handed over before InitUI, which may use them.
                subSceneMall.HomeBackground = _background;
                subSceneMall.Background = _backgroundDeco;
                subSceneMall.InitUI();

                MoveModel(_leftModelPos);
            }
            else if (subSceneName == "char_cards")
            {
                // char_cards hides the model but does not move it; WaitFlyedInToActiveChar shows
                // it again on the next return to the menu.
                _charCtrller.gameObject.SetActive(false);
            }
            else if (subSceneName == "schedule")
            {
                SubSceneSchedule subSceneSchedule = GetSubScene(subSceneName) as SubSceneSchedule;
                if (!subSceneSchedule.Event.HasListener(SubSceneScheduleEventType.SET_NEXT_SUBSCENE, SetNextSubSceneFromSchedule))
                {
                    subSceneSchedule.Event.AddListener(SubSceneScheduleEventType.SET_NEXT_SUBSCENE, SetNextSubSceneFromSchedule);
                }
            }
            else if (subSceneName == "vip")
            {
                MoveModel(_centerModelPos);
                VipCtrl vipCtrl = GetVipCtrl();
                if (!vipCtrl.Event.HasListener(VipCtrlEventType.OPEN_SCENE, SetNextSubSceneFromVip))
                {
                    vipCtrl.Event.AddListener(VipCtrlEventType.OPEN_SCENE, SetNextSubSceneFromVip);
                }
            }

            // A separate check from the chain above, so every switch sets background visibility:
            // hidden for dressing_room and shown for all other subscenes.
            if (subSceneName == "dressing_room")
            {
                SubSceneDressingRoom subSceneDressingRoom = GetSubScene(subSceneName) as SubSceneDressingRoom;
                // The dressing room gets the moving background decoration. It then uses its own
                // character, so the home model and the static background are hidden.
                subSceneDressingRoom.BackgroundDeco = _backgroundDeco;
                //切到換裝的話，要移除背景
                PlayExpression(9);
                _charCtrller.gameObject.SetActive(false);
                _background.gameObject.SetActive(false);
            }
            else
            {
                _background.gameObject.SetActive(true);
            }
        }

        private IEnumerator WaitOpenAvgScene(PanelTransitions2 panelTransitions2)
        {
            // Waits in three stages: fly-in finished, transition run finished, fly-out finished.
            // Only then can the notice appear over the avg.
            while (panelTransitions2.WaitFlyedIn())
            {
                yield return null;
            }
            while (!panelTransitions2.RunDone())
            {
                yield return null;
            }
            while (panelTransitions2.WaitFlyedOut())
            {
                yield return null;
            }
            //進入avg時再顯示「等級提升」資訊
            if (_showRankUpNotice)
            {
                _showRankUpNotice = false;
                SceneGlobal.Instance.ShowRankUpNotice();
            }
        }

        /// <summary>
        /// 一定要透過這方式來喚醒人物，以防人物在飛入情況下就被喚醒
        /// </summary>
        private IEnumerator WaitFlyedInToActiveChar(PanelTransitions2 panelTransitions2)
        {
            // Waits only for the fly-in. Showing the model earlier would let it appear under the
            // transition, which the summary comment above warns against.
            while (panelTransitions2.WaitFlyedIn())
            {
                yield return null;
            }
            _charCtrller.gameObject.SetActive(true);
            //回復角色位置
            _charCtrller.transform.parent = _modelPos;
            _charCtrller.transform.position = _modelPos.position;
            // After training, the model stays at the left position that LoadCharAvg set; otherwise
            // it slides back to the centre.
            if (!_isEndEdu)
            {
                MoveModel(_centerModelPos);
            }
        }

        private IEnumerator EnableTouch()
        {
            // Uses scaled time, so the one-second delay stretches if Time.timeScale is lowered.
            yield return new WaitForSeconds(1);
            _homeCtrl.CanTouch = true;
        }

        /// <summary>
        /// 人物移動
        /// </summary>
        /// <param name="pos"></param>
        private void MoveModel(Transform pos)
        {
            // Touch is locked even when nothing moves, for example if the model is not yet built
            // or pos is null.
            _homeCtrl.CanTouch = false;
            if (_charCtrller != null && pos != null)
            {
                // Both ends are local positions and the tween moves _modelPos. The target anchors
                // therefore have to share _modelPos's parent space for the move to land on them.
                _modelTween.from = _modelPos.localPosition;
                _modelTween.to = pos.localPosition;
                _modelTween.ResetToBeginning();
                _modelTween.PlayForward();
            }
        }

        /// <summary>
        /// 經營行程倒數
        /// </summary>
        private void CountDown()
        {
            // Runs once a second after SendRPC succeeds, refreshing the schedule reset time on
            // every tick.
            Player.Instance.PlayerSchedule.UpdateResetTime();
            ulong resetTime = Player.Instance.PlayerSchedule.NextResetTime;
            if (resetTime < 0)
            {
                resetTime = 0;
                var quotaReq = Player.Instance.PlayerSchedule.SendQuotaReq();
                StartCoroutine(WaitRpcReq(quotaReq));
            }
            // Idle seconds only add up while _checkCharShow is on. Taps reset the count in
            // OnSceneUpdate, and several subscene returns reset it too.
            if (_checkCharShow)
            {
                _idleTime++;
                CheckCharShow();
            }
        }

        /// <summary>
        /// 準備開戰
        /// </summary>
        /// <param name="e"></param>
        private void ScheduleStart(ScheduleEvent e)
        {
            // A schedule start always leaves home for the routine scene and passes this scene's
            // name.
            SceneManager.Instance.SwitchScene("routine", true, new object[] { SceneName });
        }

        /// <summary>
        /// 服裝改變
        /// </summary>
        /// <param name="e"></param>
        private void ClothesOnChange(ClothesEvent e)
        {
            // The event carries an inventory item id, not a clothes id. The first entry in
            // ClothesList with that ItemId supplies the ClothesId; with no match, nothing happens.
            int clothesItemId = (int)e.Value;
            List<ClothesBase> clothes = Player.Instance.PlayerClothes.ClothesList;
            for (int i = 0; i < clothes.Count; i++)
            {
                if (clothes[i].ItemId == clothesItemId)
                {
                    int charId = Player.Instance.PlayerCommonInfo.CharId;
                    StartCoroutine(ChangeClothes(charId, clothes[i].ClothesId));
                    break;
                }
            }
        }

        /// <summary>
        /// 服裝預覽
        /// </summary>
        /// <param name="e"></param>
        private void ClothesPreview(ClothesEvent e)
        {
            // Ignored while this scene's GameObject is inactive.
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            // curSubScene must already be set here; the dressing room swaps its own model.
            if (curSubScene.SceneName == "dressing_room")
            {
                //自己有處理服裝改變換人物
                return;
            }

            Action AfterSetCharCtrl = delegate ()
            {

                // ChangeClothes may replace _charCtrller with a new object, so the shop and the
                // mall receive the new reference once the swap is done.
                if (_shopCtrl != null && _shopCtrl.gameObject.activeSelf)
                {
                    _shopCtrl.SetCharCtrl(_charCtrller);
                }

                if (curSubScene.SceneName == "mall")
                {
                    SubSceneMall subSceneMall = curSubScene as SubSceneMall;
                    subSceneMall.CharCtrl = _charCtrller;
                    subSceneMall.InitUI();
                }

            };
            // Unlike ClothesOnChange, the preview event carries the clothes id directly.
            int clothesId = (int)e.Value;
            int charId = Player.Instance.PlayerCommonInfo.CharId;
            StartCoroutine(ChangeClothes(charId, clothesId, AfterSetCharCtrl));
        }

        #endregion

        #region StartAwake

        /// <summary>
        /// 檢查人物要不要秀動作
        /// </summary>
        private void CheckCharShow()
        {
            // Checks in order: login greeting (1), new mail (2), on-the-hour (3), long idle (5),
            // short idle (6). Only the first that matches plays. The login branch also clears the
            // mail flag, so the mail animation is skipped that time.
            if (_isLogin)
            {
                _gotMail = false;
                _isLogin = false;
                PlayCharShow(1);
            }
            else if (_gotMail)
            {
                _gotMail = false;
                PlayCharShow(2);
            }
            else
            {
                _nowTime = System.DateTime.Now;
                // Plays once within minutes 0 to 2 of each hour. Example: at 14:01 it plays and
                // sets the flag; at 14:02 the flag blocks it and the idle checks run; at 14:03 the
                // flag is cleared for the next hour.
                if (_nowTime.Minute <= 2 && !_isOnTimeShowDone)
                {
                    int hour = _nowTime.Hour % 12;
                    if (hour == 0) { hour = 12; }

                    PlayCharShow(3);
                    _isOnTimeShowDone = true;
                    return;
                }
                else if(_nowTime.Minute > 2)
                {
                    _isOnTimeShowDone = false;
                }

                // The long check comes first, so a count divisible by both uses 5. With 20 and
                // 180, the counts 20, 40 … 160 play 6, 180 plays 5, 200 plays 6 and 360 plays 5.
                if (_idleTime > 0 && _idleTime % _longIdleSeconds == 0)
                {
                    PlayCharShow(5);
                }
                else if (_idleTime > 0 && _idleTime % _shortIdleSeconds == 0)
                {
                    PlayCharShow(6);
                }
            }
        }

        private void PlayCharShow(int type)
        {
            // start_menu plays through the home controller, and dressing_room through the room's
            // own controller. Any other subscene skips the animation.
            if (curSubScene.SceneName == "start_menu")
            {
                _homeCtrl.PlayCharAnimation(type);
            }
            else if (curSubScene.SceneName == "dressing_room")
            {
                var subScene = curSubScene as SubSceneDressingRoom;
                var ctrl = subScene.GetHomeCharCtrl();
                ctrl.PlayCharAnimation(type);
            }
        }

        private IEnumerator ResetCharShow()
        {
            // Waits _intervalSeconds before resuming idle checks, and resumes them only if the
            // player is still on the menu or in the dressing room.
            yield return new WaitForSeconds(_intervalSeconds);
            if (curSubScene.SceneName == "start_menu" || curSubScene.SceneName == "dressing_room")
            {
                _checkCharShow = true;
            }
            SetDialogue(0);
            PlayExpression(9);
        }

        /// <summary>
        /// 角色換衣服
        /// </summary>
        /// <param name="charId"></param>
        /// <param name="clothesId"></param>
        /// <returns></returns>
        private IEnumerator ChangeClothes(int charId, int clothesId, Action cb = null)
        {
            var charData = _charTable.GetDesignData(charId);
            var clothesData = _clothesTable.GetDesignData(clothesId);

            // When the body model already matches, no rebuild happens and only the material step
            // below runs.
            if (_charCtrller.GetPartName(CharPartType.Body) != clothesData.model)
            {
                //需要切換模型
                Transform oldObjTransform = _charCtrller.gameObject.transform.parent;
                // The old model is destroyed before the build starts, so for the rest of the build
                // _charCtrller refers to a destroyed object.
                UnityEngine.Object.Destroy(_charCtrller.gameObject);

                 //—— 人物模型 ——
                CharBuilder builder = BuildCharAvg(charData, clothesData);
                BuildCharRequest req = builder.Build();
                while (!req.IsDone)
                {
                    yield return null;
                }
                if (req.CharException != null)
                {
                    Log.Error("{0}", req.CharException);
                }
                else
                {
                    this._charCtrller = req.CharCtrl;
                    _charCtrller.transform.parent = oldObjTransform;
                    _charCtrller.transform.position = oldObjTransform.position;
                    // The position comes from the old parent, but the rotation is taken from
                    // _modelPos.
                    _charCtrller.transform.rotation = _modelPos.rotation;

                    _charCtrller.gameObject.AddComponent<LookAtController>();

                    _reactionCtrller = _charCtrller.gameObject.AddComponent<ReactionController>();
                    _reactionCtrller.SetCamera(_uiCamera);

                    // Iterating a Transform visits only its direct children, so deeper descendants
                    // keep their own layer.
                    foreach (Transform v in _charCtrller.transform)
                    {
                        v.gameObject.layer = _modelPos.gameObject.layer;
                    }
                }

                //Home角色脖子角色
                _homeCtrl.SetCharCtrl(_charCtrller);
            }

            // The home model stays hidden in the dressing room, which shows its own character.
            if (curSubScene.SceneName == "dressing_room")
            {
                _charCtrller.gameObject.SetActive(false);
            }
            else
            {
                _charCtrller.gameObject.SetActive(true);
            }

            // Applies the clothes' material to the body part, whether or not a rebuild happened.
            SetMatirial(_charCtrller, CharPartType.Body, clothesData.cloth);

            if (cb != null)
            {
                cb();
            }
        }

        private void PlayExpression(int emoteId)
        {
            ExpressionDesignData data = _expressionTable.GetDesignData(emoteId);
            // Ids missing from the expression table do nothing.
            if (data == null) { return; }

            ReactionController reactionCtrller = null;
            CharCtrl charCtrller = null;
            if (curSubScene.SceneName == "start_menu")
            {
                reactionCtrller = _reactionCtrller;
                charCtrller = _charCtrller;
            }
            else if (curSubScene.SceneName == "dressing_room")
            {
                SubSceneDressingRoom subSceneDressingRoom = curSubScene as SubSceneDressingRoom;
                reactionCtrller = subSceneDressingRoom.GetReactionCtrller();
                charCtrller = subSceneDressingRoom.GetCharCtrller();
            }

            // Plays only when the chosen model exists and is active, so a hidden model shows no
            // expression.
            if (reactionCtrller != null && charCtrller != null && charCtrller.gameObject.activeSelf)
            {
                reactionCtrller.Reaction(data.id);
            }
        }

        /// <summary>
        /// 人物的對話
        /// </summary>
        /// <param name="dialogueId"></param>
        private void SetDialogue(int dialogueId)
        {
            // Only the start menu shows dialogue. Id 0 and ids missing from the table both produce
            // an empty line.
            if (curSubScene.SceneName == "start_menu")
            {
                var subScene = curSubScene as SubSceneStartMenu;
                string dialogue = String.Empty;
                if (dialogueId != 0)
                {
                    DialogueDesignData data = _dialogueTable.GetDesignData(dialogueId);
                    if (data != null)
                    {
                        dialogue = data.dialogue;
                    }
                }

                // After training, the line goes to the weekly-statistics dialogue slot instead of
                // the normal one.
                if (_isEndEdu)
                {
                    subScene.SetWeeklyDialogue(dialogue);
                }
                else
                {
                    subScene.SetNormalDialogue(dialogue);
                }
            }
        }

        /// <summary>
        /// 人物換衣服處理
        /// </summary>
        /// <param name="ctrller"></param>
        /// <param name="part"></param>
        /// <param name="name"></param>
        private void SetMatirial(CharCtrl ctrller, CharPartType part, string name)
        {
            // Skips the change when the material is already applied or when the part cannot take
            // that material.
            if (ctrller.GetMainMaterialName(part) == name || !ctrller.HasMaterialToAlter(part, name))
            {
                return;
            }
            ctrller.AlterMainMaterial(part, name, true);
        }

        #endregion

        #region Asset loading

        private IEnumerator LoadAssets()
        {
            // The three loaders advance together; aggregator.Progress combines their progress for
            // the scene loader.
            var aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(SendRPC());
            aggregator.AddCoroutine(LoadCharAvg());
            aggregator.AddCoroutine(LoadAudioBgm());

            var i = aggregator.ExecuteAll();
            while (i.MoveNext())
            {
                Progress = aggregator.Progress;
                yield return null;
            }

            // Set once more after the loop, so the final value is reported even though the loop
            // exits without yielding.
            Progress = aggregator.Progress;

            // Reads the count fetched by SendMailCountReq in SendRPC, which has finished by this
            // point.
            _gotMail = Player.Instance.PlayerMail.MailCount > 0 ? true : false;

            // A player in the HomeAvg progress phase goes straight into the avg instead of the
            // menu.
            if (Player.Instance.PlayerProgress.Phase == ProgressPhase.HomeAvg)
            {
                PreSwitchSubScene("avg", true);
            }
            else
            {
                EnterSceneStartMenu();
            }
        }

        private void EnterSceneStartMenu()
        {
            SubSceneStartMenu subSceneStartMenu = GetSubScene("start_menu") as SubSceneStartMenu;
            // Set before the switch so the menu knows whether to open the weekly statistics.
            // Closing them raises CLOSE_STATISTIC_UI, which StatisticUIOnClose handles.
            subSceneStartMenu.openWeeklyStatistic = _isEndEdu;

            PreSwitchSubScene("start_menu", true);

            // The guards let this run every time the menu is entered again without stacking
            // handlers; OnSceneDisabled removes them.
            if (!subSceneStartMenu.Event.HasListener(SubSceneStartMenuEventType.MENU_ON_CLICK, SetNextSubSceneFromMenu))
            {
                subSceneStartMenu.Event.AddListener(SubSceneStartMenuEventType.MENU_ON_CLICK, SetNextSubSceneFromMenu);
            }
            if (!subSceneStartMenu.Event.HasListener(SubSceneStartMenuEventType.CLOSE_STATISTIC_UI, StatisticUIOnClose))
            {
                subSceneStartMenu.Event.AddListener(SubSceneStartMenuEventType.CLOSE_STATISTIC_UI, StatisticUIOnClose);
            }
            if (!subSceneStartMenu.Event.HasListener(SubSceneStartMenuEventType.GOT_NEW_MAIL, GotNewMail))
            {
                subSceneStartMenu.Event.AddListener(SubSceneStartMenuEventType.GOT_NEW_MAIL, GotNewMail);
            }
            if (!subSceneStartMenu.Event.HasListener(SubSceneStartMenuEventType.RANK_UP, RankUp))
            {
                subSceneStartMenu.Event.AddListener(SubSceneStartMenuEventType.RANK_UP, RankUp);
            }
            if (!subSceneStartMenu.Event.HasListener(SubSceneStartMenuEventType.ASSIST_MISSION, ShowAssistMissionAvgFromMenu))
            {
                subSceneStartMenu.Event.AddListener(SubSceneStartMenuEventType.ASSIST_MISSION, ShowAssistMissionAvgFromMenu);
            }

            //如果是從教育訓練回來，進來要秀角色動作用的
            if (_isEndEdu)
            {
                // Idle checks stay off after training until StatisticUIOnClose turns them back on.
                _checkCharShow = false;
                PlayCharShow(7);
            }
            else if (_returnFromFinale)
            {
                SubSceneCharCardsReview subScene = GetSubScene("char_cards") as SubSceneCharCardsReview;
                // The uid is used once and then cleared; _returnFromFinale itself stays set.
                subScene.SetCardUid(_charCardUid);
                _charCardUid = string.Empty;
                PreSwitchSubScene("char_cards", false);
            }
            else
            {
                _checkCharShow = true;
            }

            // The login-bonus request goes out only outside the tutorial, when not returning from
            // training, and while the required flag is false.
            if (!SceneGlobal.Instance.IsInTutorial()
                && !_isEndEdu
                && !Player.Instance.PLayerLoginBonus.required)
            {
                AsyncOpBase recordTutorialLog = Player.Instance.PLayerLoginBonus.SendLoginBonusReq();
                StartCoroutine(WaitRpcReq(recordTutorialLog));
            }

            

        }

        private IEnumerator SendRPC()
        {
            List<AsyncOpBase> rpcReqs = new List<AsyncOpBase>();
            // These nine requests are sent on every entry. The schedule request and the record
            // request below depend on how the scene was entered.
            rpcReqs.Add(Player.Instance.PlayerSchedule.SendQuotaReq());
            rpcReqs.Add(Player.Instance.PlayerMail.SendMailCountReq());
            rpcReqs.Add(Player.Instance.PlayerCommonInfo.SendRelationDataReq());
            rpcReqs.Add(Player.Instance.PlayerCommonInfo.SendAchievementInfoReq());
            
            rpcReqs.Add(Player.Instance.PlayerCommonInfo.SendEventHintReq());
            rpcReqs.Add(Player.Instance.PlayerClothes.SendClothesReq());
            rpcReqs.Add(Player.Instance.PlayerEdu.SendGetDataRpcRequest());
            rpcReqs.Add(Player.Instance.PlayerMission.SendAssistPollReq());
            rpcReqs.Add(Player.Instance.PlayerTokenSystem.SendTokenExchangeDataData());
            if (!_isLogin)
            {
                rpcReqs.Add(Player.Instance.PlayerSchedule.SendScheduleReq());
                //進到家，送一個adLog記錄user是進遊戲而不是建檔中
                AsyncOpBase recordTutorialLog = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.Game);
                StartCoroutine(WaitRpcReq(recordTutorialLog));
            }
            if (_isEndEdu)
            {
                rpcReqs.Add(Player.Instance.PlayerCommonInfo.SendRecordDataReq());
            }

            // Waits for the requests one after another; the total wait equals the slowest request,
            // since all are already in flight.
            for (int i = 0; i < rpcReqs.Count; i++)
            {
                while (!rpcReqs[i].IsDone)
                {
                    yield return null;
                }
            }

            // Checks in list order, timeout before error. The first failure returns to the init
            // screen and ends the coroutine, so CountDown never starts.
            for (int i = 0; i < rpcReqs.Count; i++)
            {
                if (rpcReqs[i].TimeOut)
                {
                    SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                    yield break;
                }
                if (rpcReqs[i].Error != null)
                {
                    Log.Error("Failed to send RPC request: {0} {1}", rpcReqs[i].Error, i);
                    SceneGlobal.Instance.ShowErrorMsgAndReturnInit();
                    yield break;
                }
            }

            // Any purchase waiting to finish is completed before the idle timer starts.
            var checkAwaitingBillingCo = CheckAwaitingBilling();
            while (checkAwaitingBillingCo.MoveNext())
            {
                yield return null;
            }

            // First tick immediately, then once a second, until OnSceneDisabled cancels it.
            InvokeRepeating("CountDown", 0, 1);
        }

        private IEnumerator CheckAwaitingBilling()
        {
            var subSceneBilling = GetSubScene<SubSceneBilling>();
            // With nothing pending, this ends at once without yielding a frame.
            if (!subSceneBilling.AwaitingPurchase)
            {
                yield break;
            }

            var co = subSceneBilling.FinishedAwaitingPurchase();
            while (co.MoveNext())
            {
                yield return null;
            }
        }

        private IEnumerator LoadCharAvg()
        {
            CharacterDesignData charData = _charTable.GetDesignData(Player.Instance.PlayerCommonInfo.CharId);
            // If the character or clothes row is missing, the coroutine ends without building a
            // model and without handing anything to _homeCtrl.
            if (charData == null)
            {
                yield break;
            }

            ClothDesignData clothesData = _clothesTable.GetDesignData(Player.Instance.PlayerCommonInfo.ClothesId);
            if (clothesData == null)
            {
                yield break;
            }
            
            //—— 人物模型 ——
            CharBuilder builder = BuildCharAvg(charData, clothesData);
            BuildCharRequest req = builder.Build();
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.CharException != null)
            {
                Log.Error("{0}", req.CharException);
            }
            else
            {
                // The first build goes directly under _modelPos; later rebuilds in ChangeClothes
                // reuse whatever parent the old model had.
                _charCtrller = req.CharCtrl;
                _charCtrller.transform.parent = _modelPos;
                _charCtrller.transform.position = _modelPos.position;
                _charCtrller.transform.rotation = _modelPos.rotation;
                _charCtrller.gameObject.AddComponent<LookAtController>();

                _reactionCtrller = _charCtrller.gameObject.AddComponent<ReactionController>();
                _reactionCtrller.SetCamera(_uiCamera);

                // Unlike SetMatirial, this applies the material without first checking whether it
                // can be changed.
                _charCtrller.AlterMainMaterial(CharPartType.Body, clothesData.cloth, true);

                _charCtrller.gameObject.transform.localScale = Vector3.one;

                foreach (Transform v in _charCtrller.transform)
                {
                    v.gameObject.layer = _modelPos.gameObject.layer;
                }
            }

            // Also runs when the build failed, passing whatever _charCtrller holds at that point.
            _homeCtrl.SetCharCtrl(_charCtrller);

            if (_isEndEdu)
            {
                // After training, the model begins at the left anchor; WaitFlyedInToActiveChar
                // leaves it there while _isEndEdu is set.
                MoveModel(_leftModelPos);
            }
        }

        private CharBuilder BuildCharAvg(CharacterDesignData charData, ClothDesignData clothesData)
        {
            // Part and controller names are built from avgModelName. For a model name m, the base
            // part is "m_00000_body" and the animator controller is "m_controller_00".
            CharBuilder builder = new CharBuilder(CharType.Avg, charData.avgModelName);

            builder.AddPartToBuild(CharPartType.Base, String.Format("{0}_00000_body", charData.avgModelName));
            // Body comes from the clothes row, while face and hair come from the character row.
            builder.AddPartToBuild(CharPartType.Body, clothesData.model);
            builder.AddPartToBuild(CharPartType.Face, charData.avgFace);
            builder.AddPartToBuild(CharPartType.Hair, charData.avgHair);
            builder.SetAnimCtrller(String.Format("{0}_controller_00", charData.avgModelName));

            return builder;
        }

        private IEnumerator LoadAudioBgm()
        {
            // The "home" row chooses the track. A missing row or a missing bgm entry ends the
            // coroutine silently, and no music plays.
            SceneBgmDesignData sceneBgmData = _sceneBgmTable["home"];
            if (sceneBgmData == null)
            {
                yield break;
            }

            BgmDesignData bgmData = _bgmTable.GetDesignData(sceneBgmData.bgmId);
            if (bgmData == null)
            {
                yield break;
            }

            AudioBuilder builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
            builder.AddClipToBuild(bgmData.bgm);
            BuildAudioRequest req = builder.Build();
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.AudioException != null)
            {
                Log.Error("{0}", req.AudioException);
            }
            else
            {
                _bgmCtrller = req.AudioCtrl;
                _bgmCtrller.Play(bgmData.bgm);
                // Set after Play, so these two settings take effect for this playback as well as
                // later ones.
                _bgmCtrller.audio.playOnAwake = true;
                _bgmCtrller.audio.loop = true;
            }
        }

        private void PlayBgm()
        {
            // Replays the home track after an avg ends. It needs the controller from LoadAudioBgm
            // and repeats the same table lookups.
            if (_bgmCtrller == null)
            {
                return;
            }

            SceneBgmDesignData sceneBgmData = _sceneBgmTable["home"];
            if (sceneBgmData == null)
            {
                return;
            }

            BgmDesignData bgmData = _bgmTable.GetDesignData(sceneBgmData.bgmId);
            if (bgmData == null)
            {
                return;
            }

            _bgmCtrller.Play(bgmData.bgm);
            _bgmCtrller.audio.playOnAwake = true;
            _bgmCtrller.audio.loop = true;
        }

        /// <summary>
        /// 搜尋Design
        /// </summary>
        private void GetDesign()
        {
            _sceneBgmTable = DesignTableManager.Instance.GetDesignTable<SceneBgmDesignTable>();
            _bgmTable = DesignTableManager.Instance.GetDesignTable<BgmDesignTable>();
            _charTable = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable>();
            _clothesTable = DesignTableManager.Instance.GetDesignTable<ClothDesignTable>();
            _dateTable = DesignTableManager.Instance.GetDesignTable<DateDesignTable>();
            _dialogueTable = DesignTableManager.Instance.GetDesignTable<DialogueDesignTable>();
            _expressionTable = DesignTableManager.Instance.GetDesignTable<ExpressionDesignTable>();
            _missionTable = DesignTableManager.Instance.GetDesignTable<MissionDesignTable>();
        }

        /// <summary>
        /// 邀請推薦(為了tutorial要加的)
        /// </summary>
        private void ShowInviteFriend()
        {
            AssistStruct assistData = Player.Instance.PlayerFriend.NowAssist;
            // No prompt appears when there is no assist player, when friendship_point is exactly
            // 10, or when an invite was already sent. In the tutorial, even this path advances to
            // the mall step.
            if (assistData == null ||
                assistData.friendship_point == 10 ||
                assistData.invited)
            {
                // 教育訓練done才會進來然後就會執行到這裡
                // 所以如果直接return出去的話，mall會來不及跳出來
                if (SceneGlobal.Instance.IsInTutorial())
                {
                    // 在tutorial時，教育訓練之後要直接跳mall
                    SceneGlobal.Instance.DoSpecificTutorial(TutorialStep.ClickMall);
                }
                return;
            }

            string assistName = assistData.name;
            string assistAcc = assistData.acc;
            // Both buttons move the tutorial on to the mall step. Only confirm sends the invite
            // for the stored account.
            Action onConfirm = delegate ()
            {
                // 送邀請推薦
                var inviteReq = Player.Instance.PlayerFriend.SendInivteReq(assistAcc);
                StartCoroutine(WaitRpcReq(inviteReq));

                if (SceneGlobal.Instance.IsInTutorial())
                {
                    // 在tutorial時，教育訓練之後要直接跳mall
                    SceneGlobal.Instance.DoSpecificTutorial(TutorialStep.ClickMall);
                }
            };
            // cancel的動作
            Action onCancel = delegate ()
            {
                if (SceneGlobal.Instance.IsInTutorial())
                {
                    // 在tutorial時，教育訓練之後要直接跳mall
                    SceneGlobal.Instance.DoSpecificTutorial(TutorialStep.ClickMall);
                }
            };
            SceneGlobal.Instance.ShowNoticeMsg(SysMsgID.InviteAssistPlayer, onConfirm, onCancel, assistName);
            // While the prompt is open in the tutorial, the current tutorial is closed and the
            // add-friend step is shown over it.
            if (SceneGlobal.Instance.IsInTutorial())
            {
                SceneGlobal.Instance.CloseTutorial();
                SceneGlobal.Instance.DoSpecificTutorial(TutorialStep.ClickAddFriend);
            }
        }

        /// <summary>
        /// 跟主角小姐進行例行互動行動
        /// </summary>
        private void PollNewAssistMissionFromPoke()
        {
            PlayerMission playerMission = Player.Instance.PlayerMission;
            // The listener is added before the request, so the reply event can reach
            // ShowAssistMissionAvgFromPoke, which then removes it.
            if (!playerMission.Event.HasListener(MissionEventType.POLL_ASSIST, ShowAssistMissionAvgFromPoke))
            {
                playerMission.Event.AddListener(MissionEventType.POLL_ASSIST, ShowAssistMissionAvgFromPoke);
            }
            var recordTutorialLog = playerMission.SendAssistPollReq();
            StartCoroutine(WaitRpcReq(recordTutorialLog));
        }

        /// <summary>
        /// 等待rpc request
        /// </summary>
        /// <param name="req">請求</param>
        /// <returns></returns>
        private IEnumerator WaitRpcReq(AsyncOpBase req)
        {
            // A null request is ignored. Only a timeout leads anywhere: it shows the timeout
            // message and returns to the init screen.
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
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
        #endregion
    }
}
