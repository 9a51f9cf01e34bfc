/*
 * Runs the education sub-scene. On the first enable it preloads the design tables, the scene BGM
 * and the panel_education panel, and requests the current day's education play info. It then
 * preloads the scene scripts and attribute icons that info needs, readies the panel, and starts
 * play once the scene switch has happened. The loading steps are coroutines collected by a
 * CoroutineAggregator, and each of four of them adds 0.25 to Progress; the flags _initDone,
 * _loadDone and _enableToRequest decide what later enables repeat. When auto-skip is on or the
 * info is marked skip, RequestPlayInfo reports the day over to the server instead of readying
 * playback.
 */
namespace Game.Scene.SubScene
{
    using System.Collections;
    using System.Collections.Generic;
    using Game.Chatroom;
    using Game.Core.Asset;
    using Game.Core.Audio;
    using Game.Core.Common;
    using Game.Core.Form;
    using Game.Core.Gui.Component;
    using Game.Core.Gui.Panel;
    using Game.Core.Scene;
    using Game.Education;
    using Game.Form.Row;
    using Game.Form.Table;
    using Game.Gui.Panel;
    using Game.Play;
    using Game.Play.Edu;
    using UnityEngine;

    public sealed class SubSceneEdu : SceneBase
    {
        private const string DEFAULT_PANEL = "panel_education";

        [SerializeField] private UIAnchor _panelEduAnchor;
        /// <summary>
        /// Set by LoadPanel once panel_education has loaded; most steps that touch the panel depend
        /// on it being non-null.
        /// </summary>
        private PanelEdu _panelEdu = null;

        /// <summary>
        /// Maps a schedule ID to the SceneName of the loaded EduSceneData script, so
        /// GetEduSceneName can tell whether that schedule's script is already in the panel. It is
        /// created in Init and cleared in UnInit.
        /// </summary>
        private Dictionary<int, string> _eduSceneNameLookup = null;

        private SceneBgmCtrl _bgmCtrl = null;

        /// <summary>
        /// The play info returned by the last successful RequestPlayInfo. OnPanelEduTodayOver and
        /// UnInit set it back to null.
        /// </summary>
        private EduPlayInfo _curEduPlayInfo = null;

        /// <summary>
        /// Set to true by LoadEduSceneData when its load has finished, whether it succeeded or
        /// failed.
        /// </summary>
        private bool _eduSceneDataLoaded = false;
        /// <summary>
        /// When true, the next OnSceneEnabled after loading sends a new play-info request. Init and
        /// a successful end-of-day report set it, and RequestPlayInfo clears it as soon as it
        /// starts so one enable sends one request.
        /// </summary>
        private bool _enableToRequest = false;
        private bool _initDone = false;
        private bool _loadDone = false;

        /// <summary>
        /// The number of distinct icon atlases LoadEduAttrIcon asked for. The follow-up load waits
        /// until _eduAttrIconPreloadedCount reaches this number.
        /// </summary>
        private int _eduAttrIconPreloadCount = 0;
        private int _eduAttrIconPreloadedCount = 0;

        /// <summary>
        /// Set by OnSceneSwitched and cleared on disable. CoPlayRunning waits for it before it
        /// calls EduScenePlayAction.
        /// </summary>
        private bool _sceneSwitched = false;

        private Player _player = null;
        private PlayerEdu _playerEdu = null;
        private DesignTableManager _designTbls = null;

        private ChatroomCtrl _chatroomCtrl = null;

        /// <summary>
        /// Holds the names of the scene assets requested during one follow-up load, so each asset
        /// is requested once. Its count is compared with the callback counter.
        /// </summary>
        private List<string> _loadingSceneNames = null;

        private UIAnchor PanelEduAnchor
        {
            get { return _panelEduAnchor; }
            set { _panelEduAnchor = value; }
        }

        #region SceneBase implementation
        protected override void OnSceneAwake()
        {
            // SceneName is also the key LoadAudioBgm looks up in the scene BGM table.
            SceneName = "education";

            _loadingSceneNames = new List<string>();
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
        }

        /// <summary>
        /// Fetches the singletons first, because every loading step reads _player, _playerEdu or
        /// _designTbls.
        /// </summary>
        protected override void OnSceneEnabled()
        {
            InitSingleton();

            Progress = 0.0f;

            // On the first enable Init starts the full load. After loading is done, an enable only
            // shows the panel again and sends a new play-info request if one is allowed.
            if (!_loadDone)
            {
                if (!_initDone)
                {
                    Init();
                }
            }
            else
            {
                PanelEnabled(true);
                if (_enableToRequest)
                {
                    StartCoroutine(RequestPlayInfo());
                }
            }

            // The BGM is resumed on each enable if it was stopped on disable; on the first enable
            // _bgmCtrl is still null here, and LoadAudioBgm starts the music itself.
            if (_bgmCtrl != null && !_bgmCtrl.IsPlaying)
            {
                _bgmCtrl.Play();
            }
        }

        /// <summary>
        /// Undoes the enable: it drops the singleton references, removes the panel listeners and
        /// hides the panel, stops the BGM and closes any chatroom that was opened.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            OnDestroySingleton();

            PanelEnabled(false);

            if (_bgmCtrl != null && _bgmCtrl.IsPlaying)
            {
                _bgmCtrl.Stop();
            }

            if (_chatroomCtrl != null)
            {
                _chatroomCtrl.CloseChatroom();
            }

            // Cleared so that a play started after the next enable waits for a new scene switch.
            _sceneSwitched = false;
        }

        protected override void OnSceneDestroy()
        {
            // During shutdown nothing is released, because UnInit would touch objects that may
            // already be gone.
            if (GameRuntime.IsShuttingDown)
                return;
            UnInit();
        }

        protected override void OnSceneSwitched()
        {
            _sceneSwitched = true;
        }
        #endregion

        private IEnumerator LoadAssetsAndRequest()
        {
            // Each loading step added below gets a number as its second argument. Four of the
            // steps each add 0.25 to Progress, so 4 × 0.25 = 1.0 marks a full load.
            var aggregator = new CoroutineAggregator();

            // 预加载设计表
            aggregator.AddCoroutine(LoadDesign(), 0);
            //Load BGM
            aggregator.AddCoroutine(LoadAudioBgm(),1);
            // 请求学堂游戏信息
            aggregator.AddCoroutine(RequestPlayInfo(), 2);
            // 加载后续学堂游戏相关资源
            aggregator.AddCoroutine(LoadAfterRequestPlayInfo(), 4);
            // 加载UI面板
            aggregator.AddCoroutine(LoadPanel(DEFAULT_PANEL, _panelEduAnchor.transform),3);

            // ExecuteAll is stepped by hand, one MoveNext per frame, so this coroutine resumes
            // only after the aggregator has finished.
            var coroutine = aggregator.ExecuteAll();
            while(coroutine.MoveNext())
            {
                yield return null;
            }

            if (_curEduPlayInfo != null)
            {
                // In a skipped run the load counts as done but Progress is reset to 0, and no
                // panel is switched or played; RequestPlayInfo has already started the end-of-day
                // report.
                if (SingletonBase<Player>.Instance.PlayerEdu.AutoSkip || _curEduPlayInfo.skip)
                {
                    Progress = 0.0f;
                    _initDone = true;
                    _loadDone = true;
                    yield break;
                }
            }

            // Waits for the four 0.25 steps. CoPlayRunning can also set Progress to 1.
            while (Progress < 1f)
            {
                yield return null;
            }

            // If the panel failed to load or no play info came back, the flags stay unset, so the
            // next enable runs Init again.
            if (_panelEdu == null || _curEduPlayInfo == null)
                yield break;

            _loadDone = true;
            _initDone = true;
            // On the first load this coroutine starts CoPlayRunning. LoadAfterRequestPlayInfo
            // starts it only once _loadDone is already true.
            SingletonBase<PanelManager>.Instance.SwitchPanel(DEFAULT_PANEL);
            PanelEnabled(true);
            StartCoroutine(CoPlayRunning());
        }

        /// <summary>
        /// Queues for preload each design table this scene reads that is not loaded yet, and then
        /// waits until the manager reports all of them Ready. Tables that are already present are
        /// left alone.
        /// </summary>
        private IEnumerator LoadDesign()
        {
            if(_designTbls.GetDesignTable<CharacterDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("character", false);
            }

            if (_designTbls.GetDesignTable<EduSceneDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("eduscene", false);
            }

            if (_designTbls.GetDesignTable<ScheduleDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("schedule", false);
            }

            if (_designTbls.GetDesignTable<ItemDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("item", false);
            }

            if (_designTbls.GetDesignTable<ValueDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("value", false);
            }

            if (_designTbls.GetDesignTable<IconDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("icon", false);
            }

            if (_designTbls.GetDesignTable<LessonDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("lesson", false);
            }

            if (_designTbls.GetDesignTable<SfxDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("sfx", false);
            }

            if (_designTbls.GetDesignTable<DateDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("date", false);
            }

            if (_designTbls.GetDesignTable<SceneBgmDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("scene_bgm", false);
            }

            if (_designTbls.GetDesignTable<BgmDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("bgm", false);
            }

            if (_designTbls.GetDesignTable<ClothDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("cloth", false);
            }

            // Ready covers every queued table, including tables that other callers queued.
            while (!_designTbls.Ready)
            {
                yield return null;
            }

            Progress += 0.25f;
        }

        /// <summary>
        /// Loads a panel under the given parent, stores it as PanelEdu and hands it the player and
        /// this scene. Nothing is loaded when auto-skip is on or the play info already received is
        /// marked skip.
        /// </summary>
        private IEnumerator LoadPanel(string panelName, Transform parent)
        {
            // This early exit, like the exit on an exception, adds nothing to Progress.
            if (SingletonBase<Player>.Instance.PlayerEdu.AutoSkip || (_curEduPlayInfo != null && _curEduPlayInfo.skip))
                yield break;

            var req = SingletonBase<PanelManager>.Instance.LoadPanel(panelName, parent);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.PanelException != null)
            {
                TitanUtil.Log.Error("{0}", req.PanelException.ToString());
                yield break;
            }

            // If the loaded panel is not a PanelEdu, the as cast gives null.
            _panelEdu = req.Panel as PanelEdu;

            _panelEdu.Player = _player;

            _panelEdu.SetParent(this);

            Progress += 0.25f;
        }

        /// <summary>
        /// Wraps the AudioCtrl built for the scene BGM together with the clip name it plays, so
        /// that enable, disable and UnInit can start, stop and destroy it.
        /// </summary>
        class SceneBgmCtrl
        {
            public AudioCtrl AudioCtrl;//场景播放BGM的player
            public string ClipName;

            public bool IsPlaying
            {
                get { return AudioCtrl != null && AudioCtrl.IsPlaying; }
            }

            public void Play()
            {
                // Plays only when a controller and a clip name are present and the controller
                // holds that clip; otherwise the call does nothing.
                if (AudioCtrl == null || string.IsNullOrEmpty(ClipName))
                    return;

                if (AudioCtrl.HasClip(ClipName))
                {
                    AudioCtrl.Play(ClipName);
                }
            }

            public void Stop()
            {
                if (AudioCtrl != null)
                {
                    AudioCtrl.Stop();
                }
            }

            public void Destroy()
            {
                if (AudioCtrl != null)
                {
                    AudioCtrl.Destroy();
                }
            }
        }

        /// <summary>
        /// Finds this scene's BGM through the scene_bgm table, whose key is SceneName and whose row
        /// gives a bgmId, and then the bgm row. It builds an Bgm-type AudioCtrl for that clip and
        /// starts it. Progress gets its 0.25 even when no row exists or the build fails.
        /// </summary>
        private IEnumerator LoadAudioBgm()
        {
            var bgmTbl = _designTbls.GetDesignTable<BgmDesignTable>();
            var sceneBgmTbl = _designTbls.GetDesignTable<SceneBgmDesignTable>();

            SceneBgmDesignData sceneBgmData = sceneBgmTbl[SceneName];
            if(sceneBgmData == null)
            {
                Progress += 0.25f;
                yield break;
            }
            
            BgmDesignData bgmData = bgmTbl.GetDesignData(sceneBgmData.bgmId);
            if(bgmData == null)
            {
                Progress += 0.25f;
                yield break;
            }
            
            var builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
            builder.AddClipToBuild(bgmData.bgm);
            var req = builder.Build();
            while(!req.IsDone)
                yield return null;
            if(req.AudioException != null)
            {
                TitanUtil.Log.Error("{0}",req.AudioException.ToString());
            }
            else
            {
                // _bgmCtrl stays null when the build fails, so the enable, disable and UnInit
                // paths skip the BGM.
                _bgmCtrl = new SceneBgmCtrl(){ AudioCtrl = req.AudioCtrl,ClipName = bgmData.bgm };
            }
            
            if (_bgmCtrl != null && !_bgmCtrl.IsPlaying)
            {
                _bgmCtrl.Play();
            }

            Progress += 0.25f;
        }

        // 请求完学堂游戏信息后，预加载后续要使用的玩家数据
        private IEnumerator LoadAfterRequestPlayInfo()
        {
            // A skipped or missing play info needs no scripts or icons, and then this step adds
            // nothing to Progress.
            if (_curEduPlayInfo == null || SingletonBase<Player>.Instance.PlayerEdu.AutoSkip || _curEduPlayInfo.skip)
                yield break;
            // On the first load, scripts are preloaded for every remaining scheduled day. On a
            // later request (_loadDone true), only the current schedule's script is loaded.
            if (!_loadDone)
            {
                _loadingSceneNames.Clear();
                int count = 0;
                var day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
                if (day < SingletonBase<Player>.Instance.PlayerSchedule.LastDay)
                {
                    var scheduleTbl = _designTbls.GetDesignTable<ScheduleDesignTable>();
                    var eduSceneTbl = _designTbls.GetDesignTable<EduSceneDesignTable>();

                    // The loop starts at the later of Day and ScheduledDay and stops before
                    // LastDay. For example, Day 3, ScheduledDay 5 and LastDay 8 visit days 5, 6
                    // and 7.
                    if(day < SingletonBase<Player>.Instance.PlayerSchedule.ScheduledDay)
                    {
                        day = SingletonBase<Player>.Instance.PlayerSchedule.ScheduledDay;
                    }
                    for (var i = day; i < SingletonBase<Player>.Instance.PlayerSchedule.LastDay; i++)
                    {
                        var scheduleID = SingletonBase<Player>.Instance.PlayerSchedule[i];
                        var scheduleData = scheduleTbl.GetDesignData(scheduleID);
                        
                        // A schedule whose eduScene is 0 has no education scene to preload.
                        if(scheduleData.eduScene == 0)
                        {
                            continue;
                        }
                            
                        var data = eduSceneTbl.GetDesignData(scheduleData.eduScene);

                        if (data != null && !string.IsNullOrEmpty(data.scene))
                        {
                            // A scene used on several days is requested once, and the lookup
                            // records it under the schedule ID of the first such day.
                            if (!_loadingSceneNames.Contains(data.scene))
                            {
                                _loadingSceneNames.Add(data.scene);

                                var path = string.Format("{0}/{1}", EduDefine.assetsPath, data.scene);
                                var file = data.scene;
                                var asseturi = new AssetUri(path, file, TypeControl.ScriptableObject);
                                
                                SingletonBase<AssetsManager>.Instance.GetObject(asseturi, (assetData, assetException, args) =>
                                {
                                    // args[0] is the scheduleID passed as the last argument of
                                    // GetObject, so each callback knows which schedule it loaded
                                    // for.
                                    int tmpScheduleId = System.Convert.ToInt32(args[0]);
                                    if (assetException != null)
                                    {
                                        TitanUtil.Log.Error(assetException.ToString());
                                        count++;
                                    }
                                    else
                                    {
                                        var script = assetData.Asset as EduSceneData;
                                        _panelEdu.AddScript(script);
                                        _eduSceneNameLookup.Add(tmpScheduleId, script.SceneName);
                                        count++;
                                    }
                                }, scheduleID);
                            }
                        }
                    }
                }
                // The callback increments count for every requested scene asset, whether it loads
                // or fails, so this loop ends once all requests have completed.
                while (_loadingSceneNames.Count > count)
                    yield return null;
                _loadingSceneNames.Clear();
            }
            else
            {
                // A later request can arrive after the panel was lost, for example when a skipped
                // first load never created it, so the panel is loaded here and shown.
                if (_panelEdu == null)
                {
                    var panelLoader = LoadPanel(DEFAULT_PANEL, _panelEduAnchor.transform);
                    while (panelLoader.MoveNext())
                        yield return panelLoader.Current;
                    if (_panelEdu == null)
                        yield break;
                    SingletonBase<PanelManager>.Instance.SwitchPanel(DEFAULT_PANEL);
                    PanelEnabled(true);
                }
                LoadEduSceneData(_curEduPlayInfo.scheduleID);
                // _eduSceneDataLoaded becomes true when the load has finished, whether it
                // succeeded or failed.
                while (!_eduSceneDataLoaded)
                    yield return null;
            }

            // Icon preloading runs on both paths. If no icons are found, the count is 0 and the
            // wait below ends at once.
            LoadEduAttrIcon(_curEduPlayInfo.values);
            while (_eduAttrIconPreloadCount != _eduAttrIconPreloadedCount)
                yield return null;

            // If no script was recorded for the current schedule, the name is null and there is no
            // wait for the panel's script preload.
            var eduSceneName = GetEduSceneName(_curEduPlayInfo.scheduleID);
            if (eduSceneName != null)
            {
                while (!_panelEdu.GetScriptIsPreloadDone(eduSceneName))
                {
                   yield return null;
                }
            }
            
            // This is true only on a later request; on the first load LoadAssetsAndRequest starts
            // play after Progress reaches 1.
            if (_loadDone)
            {
                StartCoroutine(CoPlayRunning());
            }

            Progress += 0.25f;
        }

        /// <summary>
        /// Asks the server for the education results, then reads today's play info from PlayerEdu.
        /// A timeout sends the player back to init through SceneGlobal, and an error is only
        /// logged.
        /// </summary>
        private IEnumerator RequestPlayInfo()
        {
            _enableToRequest = false;
            var req = _playerEdu.SendGetResultsRpcRequest();

            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
            if (req.Error != null)
            {
                TitanUtil.Log.Error("{0}", req.Error.ToString());
                yield break;
            }

            var resultInfo = _playerEdu.GetTodayEduPlayInfo();

            // With no info for today, _curEduPlayInfo keeps its old value and nothing further is
            // started.
            if (resultInfo == null)
                yield break;

            _curEduPlayInfo = resultInfo;

            if(SingletonBase<Player>.Instance.PlayerEdu.AutoSkip || _curEduPlayInfo.skip)
            {
                StartCoroutine(CoPanelEduTodayOver());
                yield break;
            }

            // During the first load _initDone is still false, so the follow-up loading is left to
            // the LoadAfterRequestPlayInfo step in the aggregator.
            if(_initDone)
            {
                StartCoroutine(LoadAfterRequestPlayInfo());
            }
        }

        /// <summary>
        /// Loads the EduSceneData script for one schedule into the panel and records it in the
        /// lookup. If the script is already recorded, it only sets the flag.
        /// </summary>
        private void LoadEduSceneData(int scheduleID)
        {
            _eduSceneDataLoaded = false;

            var eduSceneName = GetEduSceneName(scheduleID);

            if (eduSceneName != null)
            {
                _eduSceneDataLoaded = true;
                return;
            }
            
            var scheduleTbl = _designTbls.GetDesignTable<ScheduleDesignTable>();
            var scheduleData = scheduleTbl.GetDesignData(scheduleID);
            var eduSceneTbl = _designTbls.GetDesignTable<EduSceneDesignTable>();
            // GetDesignData for scheduleData.eduScene is reached only when the schedule ID has a
            // schedule row.
            var data = eduSceneTbl.GetDesignData(scheduleData.eduScene);

            if (data == null || string.IsNullOrEmpty(data.scene))
            {
                TitanUtil.Log.Error("schedule {0} not define EduSceneDesignTable data.", scheduleData.eduScene);
                _eduSceneDataLoaded = true;
                return;
            }

            var path = string.Format("{0}/{1}", EduDefine.assetsPath, data.scene);
            var file = data.scene;
            var asseturi = new AssetUri(path, file, TypeControl.ScriptableObject);
            
            SingletonBase<AssetsManager>.Instance.GetObject(asseturi, (assetData, assetException, args) =>
            {
                if (assetException != null)
                {
                    TitanUtil.Log.Error(assetException.ToString());
                    _eduSceneDataLoaded = true;
                    return;
                }

                var script = assetData.Asset as EduSceneData;
                _panelEdu.AddScript(script);
                _eduSceneNameLookup.Add(scheduleID, script.SceneName);
                _eduSceneDataLoaded = true;
            });
        }

        /// <summary>
        /// Collects the distinct icon IDs of the given attributes from the value table and preloads
        /// the atlas of each one. It resets the two counters that LoadAfterRequestPlayInfo
        /// compares. For example, attributes whose icons are 7, 7 and 9 give a count of 2.
        /// </summary>
        private void LoadEduAttrIcon(List<EduPlayAttr> eduVals)
        {
            var valueTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>();
            var dic = new Dictionary<int, bool>();
            if (eduVals != null)
            {
                for (int i = 0; i < eduVals.Count; i++)
                {
                    // Without a value table, or for attributes with no value row, no icon is
                    // added.
                    if (valueTbl == null)
                        continue;
                    var valueData = valueTbl.GetDesignData(eduVals[i].id);
                    if (valueData == null)
                        continue;
                    if (dic.ContainsKey(valueData.icon))
                        continue;
                    dic.Add(valueData.icon, true);
                }
            }

            //加载评分图片
            var list = new List<int>(dic.Keys);
            
            _eduAttrIconPreloadCount = list.Count;
            _eduAttrIconPreloadedCount = 0;
            
            var callback = new AssignAtlasCtrl.CompleteCallback((success, args) =>
            {
                // This counts every completion, whether or not it succeeded, so a failed atlas
                // does not stall the wait.
                _eduAttrIconPreloadedCount++;
            });
            
            for (int i = 0; i < list.Count; i++)
            {
                AssignAtlasCtrl.PreloadIconAtlasById(list[i], callback);
            }
        }

        /// <summary>
        /// Returns null when the lookup does not exist yet or has no entry for the schedule.
        /// Callers treat null as "script not loaded".
        /// </summary>
        private string GetEduSceneName(int scheduleID)
        {
            if (_eduSceneNameLookup == null)
                return null;
            if (!_eduSceneNameLookup.ContainsKey(scheduleID))
                return null;
            return _eduSceneNameLookup[scheduleID];
        }

        /// <summary>
        /// Creates the lookup and allows the first request before loading starts, because
        /// RequestPlayInfo and the script callbacks need both.
        /// </summary>
        private void Init()
        {
            if (_initDone)
                return;

            _eduSceneNameLookup = new Dictionary<int, string>();
            
            _enableToRequest = true;
            StartCoroutine(LoadAssetsAndRequest());
        }

        /// <summary>
        /// Releases the loaded state only when initialisation finished; the singleton references
        /// are dropped in every case.
        /// </summary>
        private void UnInit()
        {
            if (_initDone)
            {
                _panelEdu = null;

                _eduSceneNameLookup.Clear();
                _eduSceneNameLookup = null;
                if(_bgmCtrl != null)
                {
                    _bgmCtrl.Destroy();
                }
                _bgmCtrl = null;
                _curEduPlayInfo = null;

                _eduSceneDataLoaded = false;
                _enableToRequest = false;
                _loadDone = false;
                _eduAttrIconPreloadCount = 0;
                _eduAttrIconPreloadedCount = 0;

                _initDone = false;
            }

            _player = null;
            _playerEdu = null;
            _designTbls = null;
        }

        private void InitSingleton()
        {
            if (GameRuntime.IsShuttingDown) return;
            
            _player = SingletonBase<Player>.Instance;
            _playerEdu = _player.PlayerEdu;
            _designTbls = SingletonBase<DesignTableManager>.Instance;
        }

        private void OnDestroySingleton()
        {
            _player = null;
            _playerEdu = null;
            _designTbls = null;
        }

        /// <summary>
        /// Shows or hides the panel and adds or removes its end-of-day and chatroom listeners. The
        /// HasListener checks stop repeated enables from subscribing twice.
        /// </summary>
        private void PanelEnabled(bool enable)
        {
            if (_panelEdu == null)
                return;

            if (enable)
            {
                if (!_panelEdu.Event.HasListener(PanelEduEvent.TODAY_OVER, OnPanelEduTodayOver))
                {
                    _panelEdu.Event.AddListener(PanelEduEvent.TODAY_OVER, OnPanelEduTodayOver);
                }

                if (!_panelEdu.Event.HasListener(PanelEduEvent.CHATROOM_ON_CLICK, ChatroomOnClick))
                {
                    _panelEdu.Event.AddListener(PanelEduEvent.CHATROOM_ON_CLICK, ChatroomOnClick);
                }
            }
            else
            {
                _panelEdu.Event.RemoveListener(PanelEduEvent.TODAY_OVER, OnPanelEduTodayOver);
                _panelEdu.Event.RemoveListener(PanelEduEvent.CHATROOM_ON_CLICK, ChatroomOnClick);   
            }

            // Passes the player again because _player changes with each enable and disable.
            _panelEdu.Player = _player;
            _panelEdu.SetActive(enable);
        }

        /// <summary>
        /// Takes a snapshot of the current info so that a TODAY_OVER arriving while this waits does
        /// not change what is played. It readies the panel with the schedule's script name and
        /// marks the load complete, then waits for the scene switch before play begins.
        /// </summary>
        private IEnumerator CoPlayRunning()
        {
            var eduPlayInfo = _curEduPlayInfo;
            if (eduPlayInfo == null)
                yield break;

            var eduSceneName = GetEduSceneName(eduPlayInfo.scheduleID);

            _panelEdu.EduScenePlayReady(eduSceneName, eduPlayInfo);

            Progress = 1f;
            
            while (!_sceneSwitched)
            {
                yield return null;
            }
            _panelEdu.EduScenePlayAction();
        }

        /// <summary>
        /// Reports to the server that the education show for the current schedule day is over. On
        /// success the scene is marked done and the next enable may request play info again; a
        /// timeout returns to init.
        /// </summary>
        private IEnumerator CoPanelEduTodayOver()
        {
            EduShowOverRpcRequest req = _playerEdu.SendClientShowOver(_player.PlayerSchedule.Day);

            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (req.Error != null)
            {
                TitanUtil.Log.Error("{0}", req.Error.ToString());
                yield break;
            }

            IsDone = _enableToRequest = true;
        }

        private void OnPanelEduTodayOver(PanelEduEvent evt)
        {
            // Cleared before the report, so a play-info check made while the request is pending
            // finds no current info.
            _curEduPlayInfo = null;
            StartCoroutine(CoPanelEduTodayOver());
        }

        //聊天回调操作
        private void ChatroomOnClick(PanelEduEvent evt)
        {
            //切换到SubScene的聊天室面板
            var scene = SingletonBase<SceneManager>.Instance.CurScene;
            var subScene = scene as SceneRoutine;

            if (subScene != null)
            {
                _chatroomCtrl = subScene.GetChatroomCtrl();
                _chatroomCtrl.OpenChatroom();

                // The message listener is added only while the chatroom is closed, so new messages
                // reach the panel through NewChatMessage instead of the chatroom.
                _chatroomCtrl.doneCb = delegate()
                    {
                        //聊天室关闭动画完成,监听聊天
                        if (!SingletonBase<Player>.Instance.PlayerChat.Event.HasListener(Play.Chat.ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage))
                        {
                            SingletonBase<Player>.Instance.PlayerChat.Event.AddListener(Play.Chat.ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);
                        }
                    };

                _chatroomCtrl.openedCb = delegate()
                    {
                        //聊天室已经打开，停止监听聊天
                        SingletonBase<Player>.Instance.PlayerChat.Event.RemoveListener(Play.Chat.ChatEventType.NEW_CHAT_MESSAGE, NewChatMessage);
                    };
            }
        }

        /// <summary>
        /// The event value is cast to a list of ChatMessage; a value of another type gives null,
        /// which is passed on as it is.
        /// </summary>
        private void NewChatMessage(Play.Chat.ChatEvent e)
        {
            var newMessages = e.Value as List<ChatMessage>;

            if (_panelEdu != null)
            {
                _panelEdu.PlayChatMessage(newMessages);
            }
        }
    }
}
