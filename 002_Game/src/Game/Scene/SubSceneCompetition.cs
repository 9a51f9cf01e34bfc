/*
 * Runs the competition day scene. When enabled, it registers for the player's competition events
 * and, depending on the schedule, asks the server either for today's competitor or to confirm the
 * day has rolled over. The ON_OPEN_COMPETITION event starts loading the competition panel and the
 * scene's background music in parallel, with their combined progress fed into Progress. When both
 * are done, the panel is shown, the music starts and the scene is enabled, while the icon
 * performance waits until OnSceneSwitched has fired. The scene reports done on the SET_IS_DONE
 * event or the panel's SHOW_COMPETITOR_OVER event, and disabling it removes the listeners, hides
 * the panel and destroys the music.
 */
using System.Collections;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Competition;
using Game.Play.Schedule;
using UnityEngine;
using TitanUtil;

namespace Game.Scene
{
    public class SubSceneCompetition : SceneBase
    {
        /// <summary>
        /// Parent transform the competition panel is loaded under.
        /// </summary>
        [SerializeField]
        private GameObject _panelAnchorBoard;
        private PanelCompetition _panelCompetition;

        private AudioCtrl _bgm;
        /// <summary>
        /// Set by OnSceneSwitched and cleared on each enable. OnCompetitionDataLoaded waits on it
        /// before starting the icon performance.
        /// </summary>
        private bool _isSceneSwitched;

        protected override void OnSceneAwake()
        {
            SceneName = "competition";
        }

        protected override void OnSceneStart()
        {

        }

        protected override void OnSceneUpdate()
        {

        }

        protected override void OnSceneEnabled()
        {
            // Listeners are in place before CheckStatus sends its request.
            Init();
            CheckStatus();
        }

        protected override void OnSceneDisabled()
        {
            UnInit();
        }

        protected override void OnSceneDestroy()
        {
            // During application shutdown the field is left alone.
            if (GameRuntime.IsShuttingDown) return;
            _panelCompetition = null;
        }

        protected override void OnSceneSwitched()
        {
            _isSceneSwitched = true;
        }

        /// <summary>
        /// Waits each frame for the competitor request. On timeout it calls
        /// ShowConnectingTimeOutMsgAndReturnInit on the global scene, and this coroutine ends.
        /// </summary>
        private IEnumerator SendGetCompetitorReq()
        {
            var playerCompetition = SingletonBase<Player>.Instance.PlayerCompetition;

            var req = playerCompetition.SendGetCompetitorReq();

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            //已經在封包處理的地方把 exception丟出來，不需要在這裡丟。因為封包是自己定的，所以在底下封包處理出來就好
            if (req.CompetitionException != null)
            {
            }
        }

        /// <summary>
        /// Same wait and timeout handling as SendGetCompetitorReq, for the request that checks the
        /// next day.
        /// </summary>
        private IEnumerator SendCheckNextDayReq()
        {
            var playerconpetition = SingletonBase<Player>.Instance.PlayerCompetition;
            var req = playerconpetition.SendCheckNextDayReq();

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            //已經在封包處理的地方把 exception丟出來，不需要在這裡丟。因為封包是自己定的，所以在底下封包處理出來就好
            if (req.CompetitionException != null)
            {
            }
        }

        /// <summary>
        /// Handler for ON_OPEN_COMPETITION; each raised event starts a new load sequence.
        /// </summary>
        private void OnOpenSceneCompetition(CompetitionEvent evt)
        {
            StartCoroutine(LoadCompetitonData());
        }

        /// <summary>
        /// Runs LoadPanelData and LoadBgm through one aggregator and copies its progress into
        /// Progress every frame. Progress is set once more after the last step, so the final value
        /// is reported before OnCompetitionDataLoaded starts.
        /// </summary>
        private IEnumerator LoadCompetitonData()
        {
            var aggregator = new CoroutineAggregator();

            aggregator.AddCoroutine(LoadPanelData());

            aggregator.AddCoroutine(LoadBgm());

            var etorAggragator = aggregator.ExecuteAll();

            while (etorAggragator.MoveNext())
            {
                Progress = aggregator.Progress;
                yield return null;
            }

            Progress = aggregator.Progress;

            StartCoroutine(OnCompetitionDataLoaded());
        }

        /// <summary>
        /// Loads panel_competition under the anchor, waits for it, then hands the request to
        /// PanelPreloaded.
        /// </summary>
        private IEnumerator LoadPanelData()
        {
            var panelCompetitionReq = SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch(
                "panel_competition",
                _panelAnchorBoard.transform);

            while (!panelCompetitionReq.IsDone)
            {
                yield return null;
            }

            PanelPreloaded("panel_competition", panelCompetitionReq);
        }

        private void PanelPreloaded(string panelName, LoadPanelRequest req)
        {
            // On a load error only the log is written, and _panelCompetition keeps its earlier
            // value.
            if (req.PanelException != null)
            {
                Log.Error("{0}", req.PanelException.ToString());
                return;
            }

            switch (panelName)
            {
                case "panel_competition":
                    _panelCompetition = req.Panel as PanelCompetition;
                    InitPanelCompetition();
                    break;
                default:
                    Log.Error("Unexpected panel name: {0}", panelName);
                    break;
            }
        }

        /// <summary>
        /// The HasListener check keeps repeated loads from registering OnShowCompetitorOver twice.
        /// The panel also receives the character design table.
        /// </summary>
        private void InitPanelCompetition()
        {
            if (_panelCompetition != null)
            {
                if (!_panelCompetition.Event.HasListener(PanelCompetitionEventType.SHOW_COMPETITOR_OVER, OnShowCompetitorOver))
                {
                    _panelCompetition.Event.AddListener(PanelCompetitionEventType.SHOW_COMPETITOR_OVER, OnShowCompetitorOver);
                }

                _panelCompetition.SetDesignTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>());
            }
        }

        /// <summary>
        /// Finds the music for this scene through two tables: SceneBgmDesignTable by SceneName,
        /// then BgmDesignTable by its bgmId. A missing row in either ends quietly with no music,
        /// and OnCompetitionDataLoaded then skips playback.
        /// </summary>
        private IEnumerator LoadBgm()
        {
            //BGM
            var sceneBgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SceneBgmDesignTable>();
            if (sceneBgmTbl[SceneName] == null)
            {
                yield break;
            }

            var bgmID = sceneBgmTbl[SceneName].bgmId;

            var bgmTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BgmDesignTable>();
            if (bgmTbl.GetDesignData(bgmID) == null)
            {
                yield break;
            }

            var bgmName = bgmTbl.GetDesignData(bgmID).bgm;

            var builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
            builder.AddClipToBuild(bgmName);

            var req = builder.Build();

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.AudioException != null)
            {
                Log.Error("{0}", req.AudioException.ToString());
            }
            else
            {
                // The control is parented to this scene and set to loop; UnInit destroys it.
                _bgm = req.AudioCtrl;
                _bgm.transform.parent = transform;
                _bgm.Loop = true;
            }
        }

        /// <summary>
        /// Shows the panel and icons, then calls EnableScene, then waits for OnSceneSwitched before
        /// ShowIconPerforming, so the performance plays only after the switch.
        /// </summary>
        private IEnumerator OnCompetitionDataLoaded()
        {
            _panelCompetition.gameObject.SetActive(true);

            var player = SingletonBase<Player>.Instance.PlayerCompetition;
            var startPosition = player.StartPosition;
            var competitorList = player.CompetitorList;

            if (_bgm != null)
            {
                _bgm.Play();
            }

            _panelCompetition.SetInitIconStatus(startPosition, competitorList);

            //啟用此Scene
            SingletonBase<SceneManager>.Instance.EnableScene();

            while (!_isSceneSwitched)
            {
                yield return null;
            }

            _panelCompetition.ShowIconPerforming(startPosition, competitorList);
        }

        /// <summary>
        /// Either this event or the panel's SHOW_COMPETITOR_OVER marks the scene done; whichever
        /// comes first sets IsDone.
        /// </summary>
        private void OnSetIsDone(CompetitionEvent evt)
        {
            SetSceneIsDone();
        }
        private void OnShowCompetitorOver(PanelCompetitionEvent evt)
        {
            SetSceneIsDone();
        }


        #region 共用方法

        private void Init()
        {
            _isSceneSwitched = false;

            // HasListener guards stop a second enable from registering each handler twice.
            if (!SingletonBase<Player>.Instance.PlayerCompetition.Event.HasListener(CompetitionEventType.ON_OPEN_COMPETITION, OnOpenSceneCompetition))
            {
                SingletonBase<Player>.Instance.PlayerCompetition.Event.AddListener(CompetitionEventType.ON_OPEN_COMPETITION, OnOpenSceneCompetition);
            }

            if (!SingletonBase<Player>.Instance.PlayerCompetition.Event.HasListener(CompetitionEventType.SET_IS_DONE, OnSetIsDone))
            {
                SingletonBase<Player>.Instance.PlayerCompetition.Event.AddListener(CompetitionEventType.SET_IS_DONE, OnSetIsDone);
            }
        }

        private void UnInit()
        {
            // Undoes Init and the panel listener added in InitPanelCompetition. It also clears
            // _bgm, so a later enable loads the music afresh.
            SingletonBase<Player>.Instance.PlayerCompetition.Event.RemoveListener(CompetitionEventType.ON_OPEN_COMPETITION, OnOpenSceneCompetition);
            SingletonBase<Player>.Instance.PlayerCompetition.Event.RemoveListener(CompetitionEventType.SET_IS_DONE, OnSetIsDone);

            if (_panelCompetition != null)
            {
                _panelCompetition.Event.RemoveListener(PanelCompetitionEventType.SHOW_COMPETITOR_OVER, OnShowCompetitorOver);
                _panelCompetition.SetActive(false);
            }

            if (_bgm != null)
            {
                _bgm.Destroy();
                _bgm = null;
            }
        }

        //在最一開始確認是否今天為比賽日，是再向Server取得對手，不是再向Server確認已跨日
        private void CheckStatus()
        {
            if (IsTodayCompetition())
            {
                StartCoroutine(SendGetCompetitorReq());
            }
            else
            {
                StartCoroutine(SendCheckNextDayReq());
            }
        }

        /// <summary>
        /// Reads the schedule entry for the player's current day and returns true only for
        /// MatialCompetition.
        /// </summary>
        private bool IsTodayCompetition()
        {
            var playerDay = SingletonBase<Player>.Instance.PlayerSchedule.Day;
            var scheduleid = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[playerDay];
            if (scheduleid == ScheduleIdDefine.MatialCompetition)
            {
                return true;
            }
            return false;
        }

        #endregion 共用方法

        //設定此Scene的狀態已經Done
        private void SetSceneIsDone()
        {
            IsDone = true;
        }
    }
}
