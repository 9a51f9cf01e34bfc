/*
 * Plays a scripted visual-novel sequence of dialogue frames inside a UI panel, moving one frame
 * ahead for each tap on a full-screen touch widget. Playback starts in SetAndPlay, which builds an
 * AssetsMgr for the sequence data; when preloading completes, DoPlayNextFrame shows frame 0, and
 * each later tap advances. Each frame is applied in two halves around a fade: the fade-in half
 * swaps the background, text and character models, and the fade-out half switches music, voice,
 * sound, item icon, effects and relationship hearts. When the background does not change, both
 * halves run at once. On the last frame the tap handler is swapped for the ending, which shows
 * choices, gifts or a shop, or reports completion through the Event dispatcher, while flags such
 * as _inShopping, _isPausing and _playAssetLoaded decide whether taps and fast-forward do
 * anything.
 */
using System.Collections.Generic;
using Game.Form;
using Game.Form.Table;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Event;
using Game.Avg;
using Game.Avg.Assets;
using Game.Avg.Event;
using Game.Avg.Fx;
using Game.Play;
using Game.Play.Event;
using Game.Play.Shop;
using TitanUtil;
using Game.Form.Row;
using Game.Core.Scene;
using System.Collections;
using Game.Core.Asset;
using System;
using Game.Core.Common;
using Game.Core.Audio;
using UnityEngine;
using AudioType = Game.Core.Audio.AudioType;

namespace Game.Gui.Panel
{
    public sealed class PanelAvg : PanelBase
    {
        /// <summary>
        /// Serialized group of the scene-wide effect components assigned in the inspector. Clear
        /// stops any running fade and reverts every zoom, so a new sequence starts without effects
        /// left over from the previous one.
        /// </summary>
        [System.Serializable]
        class Fx
        {
            public FxCameraShake CameraShake;
            public FxFade Fade;
            public FxZoomIn ZoomIn;

            public void Clear()
            {
                Fade.FadeStop();
                ZoomIn.ZoomRevertAll();
            }
        }

        /// <summary>
        /// Wraps the EventResult given with a sequence and turns its relationship-change actions
        /// into key/value pairs, one per character, for the heart effects shown on the first frame.
        /// </summary>
        class EventAction
        {
            /// <summary>
            /// key is a character ID, where 0 stands for the player's own character (resolved in
            /// UpdateEventAction). val is the summed relationship change, and its sign picks the
            /// effect.
            /// </summary>
            public class EventActionArg
            {
                public int key;
                public int val;
            }

            private EventResult _eventResult;

            public EventAction(EventResult eventResult)
            {
                _eventResult = eventResult;
            }

            /// <summary>
            /// Returns null when no EventResult was given; otherwise it returns one arg per row of
            /// the result. Rows for ModifyMainCharRS carry only a value, so their key stays 0,
            /// while rows for other actions are read as [key, value].
            /// </summary>
            private List<EventActionArg> GetActionArgs(ActionDefine actionID)
            {
                if (_eventResult == null)
                {
                    return null;
                }

                List<EventActionArg> args = new List<EventActionArg>();
                List<List<int>> args2 = _eventResult.GetActionArgs(actionID);
                if (args2 != null)
                {
                    for (int i = 0; i < args2.Count; ++i)
                    {
                        // Main character rows have a single element, so only index 0 is read and
                        // key keeps its default 0, which later resolves to the player's character.
                        if (actionID == ActionDefine.ModifyMainCharRS)
                        {
                            args.Add(new EventActionArg { val = args2[i][0] });
                        }
                        else
                        {
                            args.Add(new EventActionArg { key = args2[i][0], val = args2[i][1] });
                        }
                    }
                }

                return args;
            }

            /// <summary>
            /// Sums the values per key across both lists and skips null lists, so two nulls give an
            /// empty list. Example: main [{0,5}] and side [{12,-3},{12,1}] merge to
            /// [{0,5},{12,-2}]. The first arg seen for a key is kept and its val is changed in
            /// place, which only touches objects that GetActionArgs has just built.
            /// </summary>
            private List<EventActionArg> MergeActionArgs(List<EventActionArg> args1, List<EventActionArg> args2)
            {
                Dictionary<int, EventActionArg> resp = new Dictionary<int, EventActionArg>();

                System.Action<EventActionArg> addArg = (arg) =>
                {
                    EventActionArg tmpArg = null;
                    if (resp.ContainsKey(arg.key))
                    {
                        tmpArg = resp[arg.key];
                        tmpArg.val += arg.val;
                        resp[arg.key] = tmpArg;
                    }
                    else
                    {
                        resp.Add(arg.key, arg);
                    }
                };

                if (args1 != null)
                {
                    for (int i =0; i < args1.Count; ++i)
                    {
                        addArg(args1[i]);
                    }
                }

                if (args2 != null)
                {
                    for (int i = 0; i < args2.Count; ++i)
                    {
                        addArg(args2[i]);
                    }
                }

                // Result order follows the dictionary's Values, not the input order.
                return new List<EventActionArg>(resp.Values);
            }

            /// <summary>
            /// Combines main and side character relationship changes into one entry per character.
            /// With no EventResult both lists are null, and an empty array comes back.
            /// </summary>
            public EventActionArg[] ModifyRsCharIDs()
            {
                List<EventActionArg> mainCharActionArgs = GetActionArgs(ActionDefine.ModifyMainCharRS);
                List<EventActionArg> sideCharActionArgs = GetActionArgs(ActionDefine.ModifySideCharRS);
                List<EventActionArg> resp = MergeActionArgs(mainCharActionArgs, sideCharActionArgs);

                if (resp != null)
                {
                    return resp.ToArray();
                }
                else
                {
                    return new EventActionArg[] { };
                }
            }

        }

        /// <summary>
        /// Multiplier applied to the saved BGM volume while the panel is initialised; for example,
        /// an original volume of 0.8 becomes 0.08. OnPanelDisable restores the saved value.
        /// </summary>
        private const float BGM_VLOUME = 0.1f;
        /// <summary>
        /// These effect names double as keys in _eventFxAgent. Init registers each one with its
        /// matching audio name, and the sign of a relationship change chooses between them.
        /// </summary>
        private const string EVENT_FX_CHAR_RS_UPPER = "fx_heart_red";
        private const string EVENT_FX_CHAR_RS_LOWER = "fx_heart_black";
        private const string EVENT_AUDIO_CHAR_RS_UPPER = "rs_upper";
        private const string EVENT_AUDIO_CHAR_RS_LOWER = "rs_lower";

        [SerializeField]
        private AvgUIButton avgFaster;

        [SerializeField]
        private AvgUIOptions avgOptions;

        [SerializeField]
        private AvgUIPresentOptions avgPresentOptions;

        [SerializeField]
        private AvgUILog avgLog;

        [SerializeField]
        private UISprite backgroundSpr;

        [SerializeField]
        private Fx fx;

        [SerializeField]
        private AvgUICharPoss avgCharPoss;

        [SerializeField]
        private AvgUIDialogue avgDialogue;

        [SerializeField]
        private AvgUIItem avgItem;

        /// <summary>
        /// Seconds between automatic taps while fast-forward is on.
        /// </summary>
        [SerializeField]
        private float fasterSpeed = 0.3f;

        /// <summary>
        /// Full-screen widget whose UIEventListener click drives playback. Its collider is switched
        /// off while paused, and its depth sets the layer of the overlay controls.
        /// </summary>
        [SerializeField]
        private UIWidget touch = null;

        [SerializeField]
        private GameObject bgMemory = null;

        /// <summary>
        /// Created on first access. UnInit sets it to null, which drops every listener the owner
        /// attached, and the next access builds a fresh dispatcher.
        /// </summary>
        private EventDispatcher<PanelAvgEvent> _event = null;
        public EventDispatcher<PanelAvgEvent> Event
        {
            get
            {
                if (_event == null)
                {
                    _event = new EventDispatcher<PanelAvgEvent>();
                }
                return _event;
            }
            private set { _event = value; }
        }
        private UIEventListener _touchEvent = null;

        /// <summary>
        /// _music holds a clone that the panel destroys itself. _voice and _sound point at controls
        /// returned by the asset sets and are only stopped here, never destroyed.
        /// </summary>
        private AudioCtrl _music = null;
        private AudioCtrl _voice = null;
        private AudioCtrl _sound = null;

        /// <summary>
        /// Stack of asset managers whose last entry is the current one. A play that does not reset
        /// the UI appends its manager, so the previous sequence's assets stay while the next one
        /// loads.
        /// </summary>
        private List<AssetsMgr> _assetsMgrs = null;

        private AvgPlayData _avgPlayData = null;
        private EventAction _eventAction = null;
        private FxCtrlAgent _eventFxAgent = null;
        
        private FxFade _fxFadeBlackSpr = null;

        /// <summary>
        /// Clear sets this to -1 before the first frame of a sequence, so the first DoPlayNextFrame
        /// lands on frame 0.
        /// </summary>
        private int _curFrameIdx = 0;
        private float _fasterTimer = 0.0f;
        private float _oriBgmVolume = 0.0f;

        private bool _initDone = false;
        /// <summary>
        /// Set once the current AssetsMgr reports preload complete; taps are ignored until then.
        /// </summary>
        private bool _playAssetLoaded = false;
        private bool _inFaster = false;
        /// <summary>
        /// Becomes true on the first fade-out of a sequence, which is when the parent scene's
        /// progress is pushed to 1.
        /// </summary>
        private bool _isReadyToPlay = false;

        /// <summary>
        /// While true, taps are ignored, and disabling the panel only hides the present options
        /// while leaving music and volume untouched. RandomShopDone or ReturnGift clears it.
        /// </summary>
        private bool _inShopping = false;
        private bool _isPausing = false;

        private int[] _editorPrivewEventAvgs = null;

        private DesignTableManager _designTbls = null;
        private Player _player = null;

        protected override void OnPanelAwake()
        {
        }

        protected override void OnPanelStart()
        {
        }

        /// <summary>
        /// Fast-forward simulates a tap every fasterSpeed seconds by calling the touch handler
        /// directly. With fasterSpeed 0.3 at 60 frames per second, the timer builds up over about
        /// 18 frames, then the next frame fires the tap and restarts the timer at zero. Pausing
        /// stops the ticks without resetting the timer.
        /// </summary>
        protected override void OnPanelUpdate()
        {
            if (InFaster && !_isPausing)
            {
                if (_fasterTimer > fasterSpeed)
                {
                    _fasterTimer = 0.0f;
                    if (_touchEvent.onClick != null)
                    {
                        // Whatever handler is installed runs, so fast-forward can also trigger
                        // ending handlers; the handlers shown here do not use their GameObject
                        // argument.
                        _touchEvent.onClick(null);
                    }
                }
                else
                {
                    _fasterTimer += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Singleton references are refreshed on every enable, but Init and the effect preload only
        /// run while _initDone is false, which holds until UnInit resets it.
        /// </summary>
        protected override void OnPanelEnable()
        {
            InitSingleton();

            if (!_initDone)
            {
                Init();
                StartCoroutine(PreloadAssets());
            }
        }

        /// <summary>
        /// Stops the music and restores the BGM volume saved by Init. The restore is skipped during
        /// shutdown and before Init has run.
        /// </summary>
        protected override void OnPanelDisable()
        {
            if (_inShopping)
            {
                avgPresentOptions.Active = false;
                return;
            }

            if (_music != null && _music.IsPlaying)
            {
                _music.Stop();
            }

            if (!GameRuntime.IsShuttingDown && _initDone)
            {
                AudioCtrl.SetVolume(AudioType.Bgm, _oriBgmVolume);
            }

            _isReadyToPlay = false;
        }

        protected override void OnPanelDestroy()
        {
            if (_music != null)
            {
                _music.Destroy();
            }

            UnInit();
        }

        /// <summary>
        /// Waits one frame at a time for the event effect agent to finish building, then refreshes
        /// the singleton references once loading is over.
        /// </summary>
        private IEnumerator PreloadAssets()
        {
            CoroutineAggregator aggregator = new CoroutineAggregator();
            aggregator.AddCoroutine(LoadEventFx(), 0);

            IEnumerator e = aggregator.ExecuteAll();
            while (e.MoveNext())
            {
                yield return null;
            }

            InitSingleton();
        }

        /// <summary>
        /// Queues each design table that is not yet loaded, then yields every frame until the table
        /// manager reports Ready. Tables that are already present are not queued again.
        /// </summary>
        private IEnumerator LoadDesign()
        {
            if (_designTbls.GetDesignTable<CharacterDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("character", false);
            }

            if (_designTbls.GetDesignTable<ExpressionDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("expression", false);
            }

            if (_designTbls.GetDesignTable<BackgroundDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("background", false);
            }

            if (_designTbls.GetDesignTable<BgmDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("bgm", false);
            }

            if (_designTbls.GetDesignTable<DialogueDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("dialogue", false);
            }

            if (_designTbls.GetDesignTable<VoiceDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("voice", false);
            }

            if (_designTbls.GetDesignTable<SfxDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("sfx", false);
            }

            if (_designTbls.GetDesignTable<ClothDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("cloth", false);
            }

            if (_designTbls.GetDesignTable<DateDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("date", false);
            }

            if (_designTbls.GetDesignTable<ItemDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("item", false);
            }

            if (_designTbls.GetDesignTable<IconDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("icon", false);
            }

            if (_designTbls.GetDesignTable<AvgPresentDesignTable>() == null)
            {
                _designTbls.AddPreloadDesignTable("avg_present", false);
            }

            while (!_designTbls.Ready)
            {
                yield return null;
            }
        }

        private IEnumerator LoadEventFx()
        {
            _eventFxAgent.Build();
            while (!_eventFxAgent.IsBuilded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Resets playback state for a new sequence. The frame index goes back to -1 and the touch
        /// handler back to DoPlayNextFrame, replacing any ending handler. Choice panels are hidden,
        /// effects are cleared and the pause is lifted, so touch and dialogue work again.
        /// </summary>
        private void Clear()
        {
            _isReadyToPlay = false;
            _playAssetLoaded = false;

            _curFrameIdx = -1;

            avgOptions.Active = false;
            avgPresentOptions.Active = false;
            avgLog.Active = true;
            _touchEvent.onClick = DoPlayNextFrame;

            fx.Clear();

            PlayPause(false);
        }

        /// <summary>
        /// Destroys the panel-owned music clone created by UpdateMusic.
        /// </summary>
        public void ClearMusic()
        {
            if (_music != null)
            {
                _music.Destroy();
            }
        }

        /// <summary>
        /// Passing null data clears state, models and all asset managers but starts nothing, so no
        /// frame plays until new data arrives.
        /// </summary>
        public void ClearPlayData()
        {
            SetAndPlay(null, null);
        }

        /// <summary>
        /// Loads the sequence data asset by ID asynchronously; the ID is used both in the formatted
        /// path and as the asset name. A missing asset or a load error ends playback through
        /// DoPlayEnding, so the owner still receives PLAY_COMPLETE.
        /// </summary>
        public void SetAndPlay(int avgID, EventResult eventResult, bool resetUI)
        {
            string path = string.Format(Define.AvgstagePath, avgID.ToString());
            string name = avgID.ToString();
            var assetUri = new AssetUri(path, name, TypeControl.ScriptableObject);
            SingletonBase<AssetsManager>.Instance.GetObject(assetUri, (assetData, assetException, args) =>
            {
                if (assetData == null || assetException != null)
                {
                    if (assetException != null)
                    {
                        Log.Error(assetException.ToString());
                    }

                    DoPlayEnding();
                    return;
                }

                var avgPlayData = assetData.Asset as AvgPlayData;
                SetAndPlay(avgPlayData, eventResult, resetUI);
            });
        }

        /// <summary>
        /// Called by the owner when the random shop closes. It resets the center model and ends the
        /// sequence with no follow-up IDs.
        /// </summary>
        public void RandomShopDone()
        {
            _inShopping = false;
            avgCharPoss.ReSetModel(AvgCharPos.center);
            DoPlayEnding();
        }

        /// <summary>
        /// Called when the player returns from the gift shop. It shows the present choice again for
        /// the center character instead of ending.
        /// </summary>
        public void ReturnGift()
        {
            _inShopping = false;
            avgCharPoss.ReSetModel(AvgCharPos.center);
            DoPlayPresentOptions(null);
        }

        /// <summary>
        /// The order of steps matters. Event data is installed before Clear so that
        /// ClearEventAction hides hearts left from the previous sequence. The new AssetsMgr is
        /// pushed last, so its PRELOAD_COMPLETE starts frame 0 through OnAssetMgrComplete.
        /// </summary>
        private void SetAndPlay(AvgPlayData avgPlayData, EventResult eventResult = null, bool resetUI = true)
        {
            _avgPlayData = avgPlayData;
            InitEventResult(eventResult);
            Clear();

            //反闪时，界面保持上一帧，不用清掉旧的资源
            if (resetUI)
            {
                avgCharPoss.ClearModel();
                CurrAssetsMgr = null;
            }

            if (avgPlayData != null)
            {
                // When resetUI is false, the old managers stay in the list and this one is
                // appended, so the previous sequence's assets remain on screen while this one
                // preloads.
                CurrAssetsMgr = new AssetsMgr(avgPlayData, IsEditorPreview);
                CurrAssetsMgr.PreLoad();
            }
        }

        /// <summary>
        /// Returns false during shutdown without touching anything. Player and SceneGlobal are only
        /// fetched outside editor preview. The design tables are handed to the dialogue and present
        /// widgets on every call, so tables loaded since the last call are picked up.
        /// </summary>
        private bool InitSingleton()
        {
            if (GameRuntime.IsShuttingDown)
            {
                return false;
            }

            SceneGlobal sceneGlobal = null;
            if (!IsEditorPreview)
            {
                _player = SingletonBase<Player>.Instance;
                sceneGlobal = SingletonBase<SceneGlobal>.Instance;
            }
            _designTbls = SingletonBase<DesignTableManager>.Instance;
            avgDialogue.CharTbl = _designTbls.GetDesignTable<CharacterDesignTable>();
            avgDialogue.DialogueTbl = _designTbls.GetDesignTable<DialogueDesignTable>();

            avgPresentOptions.Player = _player;
            avgPresentOptions.SceneGlobal = sceneGlobal;
            avgPresentOptions.PresentTbl = _designTbls.GetDesignTable<AvgPresentDesignTable>();

            return true;
        }
        
        /// <summary>
        /// Runs once until UnInit. It lowers the BGM, wires the touch handler and every widget
        /// listener, and builds the black fade sprite and the heart effects. UnInit removes these
        /// listeners one by one, so any new listener must be paired there.
        /// </summary>
        private void Init()
        {
            if (_initDone)
            {
                return;
            }

            _initDone = true;
            _inShopping = false;

            _oriBgmVolume = AudioCtrl.GetVolume(AudioType.Bgm);
            AudioCtrl.SetVolume(AudioType.Bgm, _oriBgmVolume * BGM_VLOUME);

            // Overlay controls sit one layer above the touch widget, so their clicks reach them
            // instead of advancing the dialogue; for example, a touch depth of 10 gives 11.
            int optionsDepth = touch.depth + 1;

            _touchEvent = touch.gameObject.GetComponent<UIEventListener>();
            _touchEvent.onClick = DoPlayNextFrame;

            avgOptions.Active = false;
            avgOptions.Depth = optionsDepth;
            avgOptions.Event.AddListener(AvgUIOptionsEvent.SELECTED, OnAvgOptionsSelected);

            avgPresentOptions.Active = false;
            avgPresentOptions.Event.AddListener(AvgUIPresentOptionsEvent.SELECTED, OnAvgPresentOptionsSelected);
            avgPresentOptions.Event.AddListener(AvgUIPresentOptionsEvent.SHOP, OnAvgPresentOptionsOpenShop);

            avgFaster.Active = false;
            avgFaster.Depth = optionsDepth;
            avgFaster.Event.AddListener(AvgUIButtonEvent.CLICK, OnAvgFasterEvent);

            avgLog.Active = true;
            avgLog.Depth = optionsDepth;
            avgLog.Event.AddListener(AvgUILogEvent.LOG_CLOSE, OnAvgLogEvent);
            avgLog.Event.AddListener(AvgUILogEvent.LOG_OPEN, OnAvgLogEvent);

            avgDialogue.Depth = optionsDepth;

            avgItem.Active = false;

            // Copies the fade object under the camera shake's parent to get a second, independent
            // fade for black-screen effects. It fires its own handlers, not those of the main
            // fade.
            GameObject fadeBlackSprGO = NGUITools.AddChild(fx.CameraShake.transform.parent.gameObject, fx.Fade.gameObject);
            _fxFadeBlackSpr = fadeBlackSprGO.GetComponent<FxFade>();
            _fxFadeBlackSpr.Event.AddListener(FxFadeEvent.FADE_IN, OnFxFadeBlackSprEvent);
            _fxFadeBlackSpr.Event.AddListener(FxFadeEvent.FADE_OUT, OnFxFadeBlackSprEvent);

            fx.Fade.Event.AddListener(FxFadeEvent.FADE_IN, OnFxFadeSprEvent);
            fx.Fade.Event.AddListener(FxFadeEvent.FADE_OUT, OnFxFadeSprEvent);

            //-------------eventFx
            _eventFxAgent = new FxCtrlAgent(this.transform);

            // Registers both heart effects with their sounds; PreloadAssets builds them later
            // through LoadEventFx.
            _eventFxAgent.AddFx(EVENT_FX_CHAR_RS_UPPER, EVENT_AUDIO_CHAR_RS_UPPER);
            _eventFxAgent.AddFx(EVENT_FX_CHAR_RS_LOWER, EVENT_AUDIO_CHAR_RS_LOWER);

            //----eventAni
            Transform eventAniTransf = this.transform.Find("fx");
            // The "fx" child is switched on if it exists; if it is missing, nothing happens.
            if (eventAniTransf != null)
            {
                eventAniTransf.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reverses Init only if Init ran. Models, the Event dispatcher and every asset manager are
        /// cleared regardless, so this can run on a panel that never initialised.
        /// </summary>
        private void UnInit()
        {
            if (_initDone)
            {
                _touchEvent.onClick = null;
                _touchEvent = null;

                _music = null;
                _voice = null;
                _sound = null;

                _avgPlayData = null;
                _eventAction = null;

                _eventFxAgent.Dispose();
                _eventFxAgent = null;

                _curFrameIdx = 0;
                _oriBgmVolume = 0.0f;
                _playAssetLoaded = false;

                _designTbls = null;
                _player = null;

                ResetFaster();

                avgOptions.Event.RemoveListener(AvgUIOptionsEvent.SELECTED, OnAvgOptionsSelected);

                avgPresentOptions.Event.RemoveListener(AvgUIPresentOptionsEvent.SELECTED, OnAvgPresentOptionsSelected);
                avgPresentOptions.Event.RemoveListener(AvgUIPresentOptionsEvent.SHOP, OnAvgPresentOptionsOpenShop);

                avgFaster.Event.RemoveListener(AvgUIButtonEvent.CLICK, OnAvgFasterEvent);

                avgLog.Event.RemoveListener(AvgUILogEvent.LOG_CLOSE, OnAvgLogEvent);
                avgLog.Event.RemoveListener(AvgUILogEvent.LOG_OPEN, OnAvgLogEvent);
                
                fx.Fade.Event.RemoveListener(FxFadeEvent.FADE_IN, OnFxFadeSprEvent);
                fx.Fade.Event.RemoveListener(FxFadeEvent.FADE_OUT, OnFxFadeSprEvent);

                _fxFadeBlackSpr.Event.RemoveListener(FxFadeEvent.FADE_IN, OnFxFadeBlackSprEvent);
                _fxFadeBlackSpr.Event.RemoveListener(FxFadeEvent.FADE_OUT, OnFxFadeBlackSprEvent);
                
                // The black fade copy was created in Init, so it is destroyed here instead of
                // being left under the camera parent.
                GameObject.Destroy(_fxFadeBlackSpr.gameObject);
                _fxFadeBlackSpr = null;

                _initDone = false;
            }

            avgCharPoss.ClearModel();
            Event = null;

            CurrAssetsMgr = null;
        }

        /// <summary>
        /// A new EventAction replaces the old one on every play, even when the result is null, so
        /// ClearEventAction always has an instance to check.
        /// </summary>
        private void InitEventResult(EventResult eventResult)
        {
            _eventAction = new EventAction(eventResult);
            ClearEventAction();
        }

        /// <summary>
        /// Reports false, so asset managers are built in normal mode and the player-dependent paths
        /// run.
        /// </summary>
        private bool IsEditorPreview
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The getter returns the newest manager, or null when there is none. Setting null removes
        /// the listeners from every manager, disposes them all and drops the list. Setting a value
        /// subscribes to its preload events and appends it without disposing the older managers.
        /// </summary>
        private AssetsMgr CurrAssetsMgr
        {
            get
            {
                if (_assetsMgrs == null || _assetsMgrs.Count == 0)
                {
                    return null;
                }
                return _assetsMgrs[_assetsMgrs.Count - 1];
            }
            set
            {
                Action<AssetsMgr> ResetAssetsMgr = (assetsMgr) =>
                {
                    if (assetsMgr != null)
                    {
                        assetsMgr.Event.RemoveListener(Game.Avg.Event.AssetsMgrEvent.PRELOAD_COMPLETE, OnAssetMgrComplete);
                        assetsMgr.Event.RemoveListener(Game.Avg.Event.AssetsMgrEvent.PRELOAD_PROGRESS, OnAssetMgrProgress);
                        assetsMgr.Dispose();
                    }
                };

                if (value == null)
                {
                    if (_assetsMgrs != null)
                    {
                        for (int i = 0; i < _assetsMgrs.Count; ++i)
                        {
                            ResetAssetsMgr(_assetsMgrs[i]);
                        }
                        _assetsMgrs.Clear();
                        _assetsMgrs = null;
                    }
                }
                else
                {
                    if (_assetsMgrs == null)
                    {
                        _assetsMgrs = new List<AssetsMgr>();
                    }

                    value.Event.AddListener(Game.Avg.Event.AssetsMgrEvent.PRELOAD_COMPLETE, OnAssetMgrComplete);
                    value.Event.AddListener(Game.Avg.Event.AssetsMgrEvent.PRELOAD_PROGRESS, OnAssetMgrProgress);
                    _assetsMgrs.Add(value);
                }
            }
        }

        /// <summary>
        /// Toggles only the collider, so clicks stop reaching the touch listener while the widget
        /// itself stays active.
        /// </summary>
        private void SetTouchEnable(bool enable)
        {
            touch.gameObject.GetComponent<BoxCollider>().enabled = enable;
        }

        /// <summary>
        /// Advances one frame per tap. Taps are ignored during either fade, before preload
        /// finishes, while shopping, or while the dialogue is closing. The frame's content is
        /// applied through the fade callbacks, not here.
        /// </summary>
        private void DoPlayNextFrame(GameObject go)
        {
            if (fx.Fade.IsFading || _fxFadeBlackSpr.IsFading || !_playAssetLoaded || _inShopping || avgDialogue.IsCloseDialogue)
            {
                return;
            }

            // With auto-skip on, any tap after frame 0 has been shown ends the sequence at once.
            // The check against -1 makes sure the first frame is always displayed.
            if (_curFrameIdx >= 0 && SingletonBase<Player>.Instance.PlayerAvg.AutoSkipAvg)
            {
                ResetFaster();
                DoPlayEnding();
                return;
            }
			
            var nextFrameIdx = _curFrameIdx + 1;
            var avgFrame = _avgPlayData.GetDialogueFrame(nextFrameIdx);
            // If there is no frame at the next index, the data has run out, and playback ends with
            // zero follow-up IDs.
            if (avgFrame == null)
            {
                ResetFaster();
                DoPlayEnding();
                return;
            }
            _curFrameIdx = nextFrameIdx;

            //对话记录
            if (_curFrameIdx > 0)
            {
                // At this point the dialogue widget still holds the previous frame's text, because
                // the new text is set later in the fade callback, so this logs the frame just
                // left.
                avgLog.AddLog(avgDialogue.CharName, avgDialogue.DialogueString);
            }

            // A changed background starts a fade whose events apply the frame. Otherwise the fade
            // handler is called with null, which applies both halves immediately without loading a
            // background.
            if (UpdateBg(_avgPlayData.GetBackground(_curFrameIdx)))
            {

            }
            else
            {
                OnFxFadeSprEvent(null);
            }

            //游戏结束
            if (_curFrameIdx == _avgPlayData.FrameCount - 1)
            {
                // On the last frame, the next tap runs the ending instead of advancing. An Options
                // ending with an empty list, and any ending type not listed here, keeps
                // DoPlayNextFrame, so the next tap finds no frame and ends normally.
                if (_avgPlayData.ending.type == EndingType.Options && _avgPlayData.EndingOptions.Count != 0)
                {
                    _touchEvent.onClick = DoPlayEndingOptions;
                }
                else if(_avgPlayData.ending.type == EndingType.TriggerEvent)
                {
                    _touchEvent.onClick = DoPlayEndingTriggerEvent;
                }
                else if (_avgPlayData.ending.type == EndingType.PresentOptions)
                {
                    _touchEvent.onClick = DoPlayPresentOptions;
                }
                else if (_avgPlayData.ending.type == EndingType.Shop)
                {
                    // The shop opens at once without waiting for a tap, and in editor mode it is
                    // skipped and the sequence ends. _inShopping blocks further taps until the
                    // owner calls RandomShopDone.
                    if (GameRuntime.Mode == GameRuntimeMode.Editor)
                    {
                        DoPlayEnding();
                    }
                    else
                    {
                        int bgID = _avgPlayData.GetBackground(_curFrameIdx);
                        var characterModel = avgCharPoss.GetModel(AvgCharPos.center);

                        _inShopping = true;
                        Event.Dispatch(PanelAvgEvent.OPEN_SHOP, new PanelAvgEvent(ShopId.Random, bgID, characterModel));
                    }
                }
            }
        }

        /// <summary>
        /// Ends with no follow-up sequence or event, which the owner receives as PLAY_COMPLETE with
        /// zeros.
        /// </summary>
        private void DoPlayEnding()
        {
            DoPlayEndingContinue(0, 0, 0);
        }

        /// <summary>
        /// Shows the ending choices and removes the tap handler, so only a choice can continue;
        /// OnAvgOptionsSelected handles the pick.
        /// </summary>
        private void DoPlayEndingOptions(GameObject go)
        {
            avgOptions.DataBind(_avgPlayData.EndingOptions);
            avgOptions.Active = true;
            _touchEvent.onClick = null;
        }

        /// <summary>
        /// Ends with the event ID from the sequence data as the follow-up.
        /// </summary>
        private void DoPlayEndingTriggerEvent(GameObject go)
        {
            DoPlayEndingContinue(0, _avgPlayData.EndingEventTrigger, 0);
        }

        /// <summary>
        /// Gift choices need a character in the center slot; if there is none (ID 0 or below), the
        /// sequence ends instead. While the choices are shown, playback is paused, so the dialogue
        /// and touch area are hidden.
        /// </summary>
        private void DoPlayPresentOptions(GameObject go)
        {
            int charId = avgCharPoss.GetCharByPos(AvgCharPos.center);

            if (charId > 0)
            {
                avgPresentOptions.SetTargetChar(charId);
                avgPresentOptions.Active = true;
                PlayPause(true);
            }
            else
            {
                DoPlayEnding();
            }

            _touchEvent.onClick = null;
        }

        /// <summary>
        /// Clears the tap handler first so no further tap reaches the finished sequence. Outside
        /// editor preview, it hands the follow-up sequence ID and event ID to the owner. In
        /// preview, it plays the follow-up itself, looking up event sequences by choice index and
        /// keeping the current screen.
        /// </summary>
        private void DoPlayEndingContinue(int triggerAvgID, int triggerEventID, int editorPrivewEventAvgsIdx)
        {
            _touchEvent.onClick = null;

            if (IsEditorPreview)
            {
                if (triggerAvgID > 0)
                {
                    SetAndPlay(triggerAvgID, null, false);
                }
                else if (triggerEventID > 0 && _editorPrivewEventAvgs != null)
                {
                    int avgID = 0;
                    if (editorPrivewEventAvgsIdx >= 0 && editorPrivewEventAvgsIdx < _editorPrivewEventAvgs.Length)
                    {
                        avgID = _editorPrivewEventAvgs[editorPrivewEventAvgsIdx];
                    }

                    if (avgID > 0)
                    {
                        SetAndPlay(avgID, null, false);
                    }
                }
            }
            else
            {
                Event.Dispatch(PanelAvgEvent.PLAY_COMPLETE, new PanelAvgEvent(triggerAvgID, triggerEventID));
            }
        }

        /// <summary>
        /// Returns true only when a fade was started for a new background. ID 0, a background whose
        /// name matches the current atlas, or a blacklisted ID returns false, so the caller applies
        /// the frame without a fade. In the matching-name case, the sprite is also reactivated if
        /// it is inactive.
        /// </summary>
        private bool UpdateBg(int id)
        {
            if (id == 0)
            {
                return false;
            }

            var bgDesignData = CurrAssetsMgr.Bg.GetDesignData(id) as BackgroundDesignData;
            if (backgroundSpr.atlas != null && backgroundSpr.atlas.name == bgDesignData.bg)
            {
                if (!backgroundSpr.gameObject.activeInHierarchy)
                {
                    backgroundSpr.gameObject.SetActive(true);
                }
                
                return false;
            }

            //disable some avg
            if (GameRuntime.DisableSomeThing)
            {
                var blacklistTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BlacklistDesignTable>();
                if (blacklistTable != null)
                {
                    // A blacklisted background is never loaded, and the frame is applied over
                    // whatever is already shown.
                    if (blacklistTable.CheckIdInBlacklist(id))
                    {
                        return false;
                    }
                }
            }

            //分隔符
            avgLog.AddSeparationLine();
              
            // When the fade-in completes, it fires FADE_IN, and OnFxFadeSprEvent then loads the
            // background and applies the frame's text and models.
            fx.Fade.FadeIn();
            return true;
        }

        /// <summary>
        /// If a control is already playing the same clip, it is kept, so a voice or sound spanning
        /// frames is not restarted. Otherwise the old control is stopped, and the control for the
        /// new ID is fetched, set to loop or not, and played. A null asset set leaves everything
        /// unchanged.
        /// </summary>
        private void UpdateAudio(int id, AssetsAudio assetsAudio, bool loop, ref AudioCtrl audioCtrl)
        {
            if (assetsAudio == null)
            {
                return;
            }

            string clipName = assetsAudio.GetClipName(id);
            if (audioCtrl != null && audioCtrl.IsPlaying)
            {
                if (audioCtrl.GetPlayingClipName() == clipName)
                {
                    return;
                }
                else
                {
                    audioCtrl.Stop();
                }
            }

            audioCtrl = assetsAudio.GetAsset(id) as AudioCtrl;
            if (audioCtrl != null)
            {
                audioCtrl.Loop = loop;
                audioCtrl.Play(clipName);
            }
        }

        /// <summary>
        /// Works like UpdateAudio, except the fetched control is cloned so the panel owns it, and a
        /// different clip destroys the previous clone instead of stopping it. Music keeps playing
        /// across frames while the clip name stays the same.
        /// </summary>
        private void UpdateMusic(int id, AssetsAudio assetsAudio, bool loop)
        {
            if (assetsAudio == null)
            {
                return;
            }
            
            string clipName = assetsAudio.GetClipName(id);
            if (_music != null && _music.IsPlaying)
            {
                if (_music.GetPlayingClipName() == clipName)
                {
                    return;
                }
                else
                {
                    _music.Destroy();
                }
            }

            _music = assetsAudio.GetAsset(id) as AudioCtrl;
            if (_music != null)
            {
                _music = CtrlBase.Clone(_music) as AudioCtrl;
            }

            if (_music != null)
            {
                _music.Loop = loop;
                _music.Play(clipName);
            }
        }

        /// <summary>
        /// Shows the memory overlay on frames flagged as memories and hides it on the others.
        /// </summary>
        private void UpdateMemory(bool val)
        {
            bgMemory.SetActive(val);
        }

        /// <summary>
        /// An ID above 0 shows that item's icon, while 0 hides the widget.
        /// </summary>
        private void UpdateItemIcon(int id)
        {
            avgItem.SetItem(id);
            avgItem.Active = id > 0;
        }

        /// <summary>
        /// Starts the frame's effect when the fade-out half runs. BlackBg only activates the black
        /// sprite, FadeBlack fades it in so that OnFxFadeBlackSprEvent fades it back out, and
        /// ZoomIn applies only to the center slot.
        /// </summary>
        private void UpdateFx(FxType fxType, AvgCharPos charPos)
        {
            if (fxType == FxType.None)
            {
                return;
            }

            switch (fxType)
            {
                case FxType.CameraShake:
                    {
                        fx.CameraShake.Play(this.transform);
                        break;
                    }
                case FxType.BlackBg:
                    {
                        _fxFadeBlackSpr.gameObject.SetActive(true);
                        break;
                    }
                case FxType.FadeBlack:
                    {
                        _fxFadeBlackSpr.FadeIn();
                        break;
                    }
                case FxType.ZoomIn:
                    {
                        if (charPos == AvgCharPos.center)
                        {
                            fx.ZoomIn.ZoomIn(avgCharPoss.gameObject);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Relationship hearts appear only on frame 0. Each merged change above 0 attaches the red
        /// effect and each change below 0 the black one to that character's slot, a change of zero
        /// attaches nothing, and key 0 maps to the player's character. From frame 1 on, attached
        /// hearts are hidden.
        /// </summary>
        private void UpdateEventAction()
        {
            if (_eventAction == null)
            {
                return;
            }

            int selfCharId = 0;
            if (_player != null)
            {
                selfCharId = _player.PlayerCommonInfo.CharId;
            }

            if (_curFrameIdx == 0)
            {
                if (_eventFxAgent != null)
                {
                    EventAction.EventActionArg[] actionArgs = _eventAction.ModifyRsCharIDs();

                    for (int i = 0; i < actionArgs.Length; ++i)
                    {
                        string fxName = null;
                        if (actionArgs[i].val > 0)
                        {
                            fxName = EVENT_FX_CHAR_RS_UPPER;
                        }
                        else if (actionArgs[i].val < 0)
                        {
                            fxName = EVENT_FX_CHAR_RS_LOWER;
                        }

                        if (fxName != null)
                        {
                            // A character without a slot on screen gets no effect.
                            Transform charPossTransf = avgCharPoss.GetCharPos(actionArgs[i].key == 0 ? selfCharId : actionArgs[i].key);
                            if (charPossTransf != null)
                            {
                                _eventFxAgent.AttachToTransform(fxName, charPossTransf);
                            }
                        }
                    }

                    _eventFxAgent.SetActive(true);
                }
            }
            else
            {
                if (_eventFxAgent != null && _eventFxAgent.HasAttached)
                {
                    _eventFxAgent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides hearts left attached from a previous sequence when new play data is installed.
        /// </summary>
        private void ClearEventAction()
        {
            if (_eventAction == null)
            {
                return;
            }

            if (_eventFxAgent != null && _eventFxAgent.HasAttached)
            {
                _eventFxAgent.SetActive(false);
            }
        }

        /// <summary>
        /// The zoom is reverted when the next frame puts a character at left or right, or at center
        /// without a ZoomIn effect. A center frame with ZoomIn keeps it, and other positions leave
        /// it unchanged.
        /// </summary>
        private void ClearPrevFxZoomIn(FxType fxType, AvgCharPos charPos)
        {
            if (charPos == AvgCharPos.left || charPos == AvgCharPos.right || (charPos == AvgCharPos.center && fxType != FxType.ZoomIn))
            {
                fx.ZoomIn.ZoomRevert(avgCharPoss.gameObject);
            }
        }

        /// <summary>
        /// Loads the background into the sprite and fades out when loading finishes, which fires
        /// FADE_OUT and the second half of OnFxFadeSprEvent. For a CG background, where the
        /// bgLoaded flag copies isCg, the character slots are hidden.
        /// </summary>
        private void LoadBg(int id)
        {
            var bgDesignData = CurrAssetsMgr.Bg.GetDesignData(id) as BackgroundDesignData;
            var bgLoaded = bgDesignData.isCg;
            var bgLoadedCB = new AssetsBase.CBLoaded((obj, args) =>
            {
                fx.Fade.FadeOut();
                if (bgLoaded)
                {
                    avgCharPoss.SetActive(false);
                }
            });

            CurrAssetsMgr.Bg.Load(id, bgLoadedCB, backgroundSpr);
        }

        /// <summary>
        /// Chooses the character to show and the ID passed to the dialogue. The self-knight flag
        /// swaps in the player's character, and self-knight clothes apply only when the player's
        /// character is the one shown. When displayName is off, the speaker ID replaces the
        /// character ID for the dialogue.
        /// </summary>
        private void UpdateTextAndModel(DialogueFrame df)
        {
            int id = 0;
            if (df.character.charID != 0)
            {
                int charID = id = df.character.charID;
                int clothesID = df.charClothes.clothesID;

                if (!IsEditorPreview && df.character.selfKnight)
                {
                    charID = id = _player.PlayerCommonInfo.CharId;
                }

                if (!IsEditorPreview && df.charClothes.selfKnightClothes && _player.PlayerCommonInfo.CharId == charID)
                {
                    clothesID = _player.PlayerCommonInfo.ClothesId;
                }

                // Models are only updated over a non-CG background of the current frame, so a CG
                // frame or unknown background leaves the existing models in place.
                int bgID = _avgPlayData.GetBackground(_curFrameIdx);
                var backgroundDesignData = CurrAssetsMgr.Bg.GetDesignData(bgID) as BackgroundDesignData;

                if (backgroundDesignData != null && !backgroundDesignData.isCg)
                {
                    avgCharPoss.SetModel(CurrAssetsMgr.Char, charID, clothesID, df.charPos);
                    avgCharPoss.ShowExpression(df.charPos, df.expression);
                }
            }

            if (!df.character.displayName)
            {
                id = df.character.speaker;
            }

            avgDialogue.SetCharAndDialogue(id, df.strID);
        }

        /// <summary>
        /// Turns fast-forward off and restarts its timer, so the next activation waits a full
        /// interval.
        /// </summary>
        private void ResetFaster()
        {
            InFaster = false;
            _fasterTimer = 0.0f;
        }

        /// <summary>
        /// Setting the value also switches the button's default look between pressed and normal, so
        /// the button reflects the mode.
        /// </summary>
        private bool InFaster
        {
            set
            {
                _inFaster = value;
                UIButtonColor.State state = _inFaster ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
                if (avgFaster != null)
                {
                    avgFaster.ReplaceDefaultToState(state);
                }
            }
            get
            {
                return _inFaster;
            }
        }

        /// <summary>
        /// True while a next frame exists. With FrameCount 5 it holds for indices -1 through 3 and
        /// turns false at index 4, the last frame. A single-frame sequence never shows the button.
        /// </summary>
        private bool IsAvgFasterActive()
        {
            return _avgPlayData != null && _avgPlayData.FrameCount > 1 && _curFrameIdx + 1 < _avgPlayData.FrameCount;
        }

        /// <summary>
        /// Pausing hides the fast-forward button and the dialogue and disables taps, and
        /// OnPanelUpdate also stops fast-forward ticks. Resuming shows the button again only if
        /// frames remain.
        /// </summary>
        private void PlayPause(bool pause)
        {
            _isPausing = pause;
            avgFaster.Active = IsAvgFasterActive() && !pause;   
            avgDialogue.gameObject.SetActive(!pause);
            SetTouchEnable(!pause);
        }

        /// <summary>
        /// Resets the log, fast-forward, models and background atlas before playing, so the
        /// background is reloaded even if its name matches the last one. eventAvgs supplies
        /// follow-up sequences by choice index.
        /// </summary>
        public void EditorPreview(AvgPlayData avgPlayData, int[] eventAvgs)
        {
            GameRuntime.Touch();
            _editorPrivewEventAvgs = eventAvgs;
            backgroundSpr.atlas = null;
            avgLog.Reset();
            ResetFaster();
            avgCharPoss.ClearModel();
            SetAndPlay(avgPlayData, null);
        }

        /// <summary>
        /// Preload has finished, so taps are now accepted. The fast-forward button is shown if the
        /// sequence has more than one frame, and frame 0 is shown right away.
        /// </summary>
        private void OnAssetMgrComplete(AssetsMgrEvent evt)
        {
            _playAssetLoaded = true;
            avgFaster.Active = IsAvgFasterActive();
            DoPlayNextFrame(null);
        }

        /// <summary>
        /// Forwards the current manager's preload progress to the parent scene's Progress.
        /// </summary>
        private void OnAssetMgrProgress(AssetsMgrEvent evt)
        {
            if (!IsEditorPreview && CurrAssetsMgr != null)
            {
                float progress = CurrAssetsMgr.PreLoadProgress;

                var scene = SceneParent;
                if (scene != null)
                {
                    scene.Progress = progress;
                }
            }
        }

        /// <summary>
        /// A choice with an event ID above 0 continues with that event; otherwise its sequence ID
        /// is used. An index out of range sends both as 0. The chosen text is logged, and the index
        /// also selects the preview follow-up.
        /// </summary>
        private void OnAvgOptionsSelected(AvgUIOptionsEvent evt)
        {
            var options = _avgPlayData.EndingOptions;
            var selectedIndex = avgOptions.SelectedIndex;

            int triggerAvgID = 0;
            int triggerEventID = 0;
            if (selectedIndex >= 0 && selectedIndex < options.Count)
            {
                if (options[selectedIndex].eventID > 0)
                {
                    triggerEventID = options[selectedIndex].eventID;
                }
                else
                {
                    triggerAvgID = options[selectedIndex].avgID;
                }
            }

            avgLog.AddLog(null, avgOptions.SelectedText);
            avgOptions.Active = false;
            DoPlayEndingContinue(triggerAvgID, triggerEventID, selectedIndex);
        }

        /// <summary>
        /// Closes the gift choice, resumes playback, and ends with the event ID carried by the
        /// selection.
        /// </summary>
        private void OnAvgPresentOptionsSelected(AvgUIPresentOptionsEvent evt)
        {
            var data = evt.data as AvgUIPresentOptionsEvent.Selected;

            avgPresentOptions.Active = false;
            PlayPause(false);
            DoPlayEndingContinue(0, data.EventID, 0);
        }

        /// <summary>
        /// Opens the gift shop with the current background and the center model; _inShopping blocks
        /// taps until ReturnGift.
        /// </summary>
        private void OnAvgPresentOptionsOpenShop(AvgUIPresentOptionsEvent evt)
        {
            var bgID = _avgPlayData.GetBackground(_curFrameIdx);
            var charctorModel = avgCharPoss.GetModel(AvgCharPos.center);
            _inShopping = true;
            Event.Dispatch(PanelAvgEvent.OPEN_SHOP, new PanelAvgEvent(ShopId.Gift, bgID, charctorModel));
        }

        /// <summary>
        /// Toggles fast-forward from its button; turning it off also zeroes the timer.
        /// </summary>
        private void OnAvgFasterEvent(AvgUIButtonEvent evt)
        {
            InFaster = !InFaster;
            if (!InFaster)
            {
                ResetFaster();
            }
        }

        /// <summary>
        /// Opening the log pauses playback and closing it resumes.
        /// </summary>
        private void OnAvgLogEvent(AvgUILogEvent evt)
        {
            bool pause = (evt.EventType == AvgUILogEvent.LOG_OPEN);
            PlayPause(pause);
        }

        /// <summary>
        /// Applies the current frame in two halves. FADE_IN loads the background and updates the
        /// zoom, memory overlay, text and models. FADE_OUT updates music, voice, sound, item,
        /// effects and hearts. A null event, sent when the background stays the same, runs both
        /// halves without loading a background, and events that arrive with no data or frame are
        /// ignored.
        /// </summary>
        private void OnFxFadeSprEvent(FxFadeEvent evt)
        {
            if (_avgPlayData == null || CurrAssetsMgr == null)
            {
                return;
            }

            var curFrame = _avgPlayData.GetDialogueFrame(_curFrameIdx);
            if (curFrame == null)
            {
                return;
            }

            if (evt != null && evt.EventType == FxFadeEvent.FADE_IN)
            {
                LoadBg(_avgPlayData.GetBackground(_curFrameIdx));
            }

            //FadeIn
            if (evt == null || evt.EventType == FxFadeEvent.FADE_IN)
            {
                ClearPrevFxZoomIn(curFrame.effect, curFrame.charPos);
                UpdateMemory(_avgPlayData.GetMemory(_curFrameIdx));
                UpdateTextAndModel(curFrame);
            }

            //FadeOut
            if (evt == null || evt.EventType == FxFadeEvent.FADE_OUT)
            {
                // Only the first fade-out of a sequence reports full progress.
                if (!_isReadyToPlay)
                {
                    _isReadyToPlay = true;
                    if (SceneParent != null)
                    {
                        SceneParent.Progress = 1.0f;
                    }
                }

                UpdateMusic(_avgPlayData.GetMusic(_curFrameIdx), CurrAssetsMgr.Music, true);
                UpdateAudio(curFrame.voice.id, CurrAssetsMgr.Voice, false, ref _voice);
                UpdateAudio(curFrame.sound.id, CurrAssetsMgr.Sound, false, ref _sound);
                UpdateItemIcon(curFrame.itemID);
                UpdateFx(curFrame.effect, curFrame.charPos);
                UpdateEventAction();
            }
        }

        /// <summary>
        /// The black sprite's fade-in flows straight into its fade-out, giving a dip to black; the
        /// fade-out needs no follow-up.
        /// </summary>
        private void OnFxFadeBlackSprEvent(FxFadeEvent evt)
        {
            if (evt.EventType == FxFadeEvent.FADE_IN)
            {
                _fxFadeBlackSpr.FadeOut();
            }
            else if (evt.EventType == FxFadeEvent.FADE_OUT)
            {
            }   
        }
    }
}
