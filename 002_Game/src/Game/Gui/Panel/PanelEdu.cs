/*
 * Runs the education (lesson) playback panel. AddScript caches one inactive EduScript per scene
 * name. EduScenePlayReady fills the lesson name, gold, fatigue bar, property rows and calendar
 * from an EduPlayInfo and enables the matching script, and EduScenePlayAction starts it. The
 * script's PLAY_PRECOMPLETE event starts the Settle coroutine, which plays the property tween,
 * gold change, fatigue change and result effect; PLAY_COMPLETE dispatches TODAY_OVER on the
 * panel's Event. A faster toggle scales script speed and effect durations by PlaySpeed, disabling
 * the panel resets it, and an editor path loads design tables and plays a scene directly.
 */
using Game.Avg.Event;
using Game.Chatroom;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Education;
using Game.Education.Event;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Play;
using Game.Play.Currency;
using Game.Play.Edu;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Init can be reached from either OnPanelAwake or OnPanelEnable, whichever runs first;
    /// _initDone keeps it to one run until UnInit clears the flag.
    /// </summary>
    public sealed class PanelEdu : Game.Core.Gui.Panel.PanelBase
    {
        private const float DEFAULT_SPEED = 1f;
        /// <summary>
        /// Number of seconds before the end of the scene animation at which settlement begins; see
        /// Settle.
        /// </summary>
        private const float SETTLE_TIME = 3f;
        /// <summary>
        /// Reference screen height for the per-scene label offsets: SetFriendLabelPos scales each
        /// offset by Screen.height / 600, so an offset of 20 becomes 40 on a 1200-pixel-high
        /// screen.
        /// </summary>
        private const int SCREEN_HEIGHT = 600;
        [SerializeField()]
        UILabel lessonNameLbl = null;
        [SerializeField()]
        UILabel goldBalanceLbl = null;
        [SerializeField()]
        UILabel changeGoldLbl = null;
        [SerializeField()]
        TweenPosition propertiesTween = null;
        /// <summary>
        /// EduScenePlayReady shows one row per entry in EduPlayInfo.values and hides the rest, so
        /// entries beyond the array length are not shown.
        /// </summary>
        [SerializeField()]
        EduUIProperty[] properties = new EduUIProperty[4];
        [SerializeField()]
        Game.Avg.AvgUIButton btnFaster = null;
        [SerializeField()]
        Game.Gui.Component.UIDynamicBar fatigueBar = null;
        /// <summary>
        /// Added to DEFAULT_SPEED to form PlaySpeed; with fasterSpeed at 1, faster mode plays at
        /// speed 2.
        /// </summary>
        [SerializeField()]
        float fasterSpeed = 0;
        [SerializeField()]
        GameObject resultFail = null;
        [SerializeField()]
        GameObject resultSuccess = null;
        [SerializeField()]
        GameObject resultGreatSuccess = null;
        [SerializeField()]
        GameObject resultSick = null;
        [SerializeField()]
        UILabel friendNameLbl = null;
        /// <summary>
        /// Per-scene offset and scale for the friend name label; if several entries share a scene
        /// name, the last one in the array wins.
        /// </summary>
        [SerializeField()]
        FriendNamePos[] friendNamePosArr = new FriendNamePos[] { };
        [SerializeField]
        private UIButton _chatButton = null;
        [SerializeField]
        private Game.Chatroom.CRUIMarquee _chatMarquee = null;
        private Camera _cam;
        private EventDispatcher<PanelEduEvent> _event;
        private Player _player;
        private Dictionary<string, EduScript> _eduScripts;
        /// <summary>
        /// Keys are added only for Failure, Success, GreatSuccess and Sick, with null values for
        /// unassigned objects, so a None result finds no effect.
        /// </summary>
        private Dictionary<ResultState, EduUIResult> _resultEffects;
        private EduScript _curEduScript;
        private ResultState _curResult;
        private EduPlayInfo _eduPlayInfo;
        private UICalendar _calendar;
        /// <summary>
        /// Authored durations are saved here so Settle and DoEndEffect can restore them before
        /// dividing by PlaySpeed, instead of shrinking them again on every faster run.
        /// </summary>
        private float _tweenDuration;
        private float _fatigueBarDuration;
        private bool _playChangeGoldEffect;
        /// <summary>
        /// Settle exits early while this is true, so the end effects play at most once until
        /// ResetPanel clears it.
        /// </summary>
        private bool _isSettle;
        private bool _isFaster;
        private bool _initDone;

        /// <summary>
        /// The dispatcher is created lazily on first get, so listeners can subscribe before Init
        /// runs; after UnInit sets it to null, the next get creates a new empty one.
        /// </summary>
        public EventDispatcher<PanelEduEvent> Event
        {
            get
            {
                if (_event == null)
                    _event = new EventDispatcher<PanelEduEvent>();
                return _event;
            }
            private set { _event = value; }
        }
        public Player Player { set { _player = value; } }
        public float PlaySpeed { get { return this.fasterSpeed + DEFAULT_SPEED; } }
        /// <summary>
        /// Setting this updates the button state and pushes the speed to the current script at
        /// once, so toggling mid-scene changes the playback speed immediately.
        /// </summary>
        private bool IsFaster
        {
            get { return _isFaster; }
            set
            {
                _isFaster = value;
                btnFaster.ReplaceDefaultToState(_isFaster ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal);
                SetEduScriptSpeed();
            }
        }

        protected override void OnPanelAwake()
        {
            if (!_initDone)
                Init();

            // Assigning onClick replaces any earlier handler, so repeated awakes do not stack
            // clicks.
            _chatButton.gameObject.GetAddComponent<UIEventListener>().onClick = ChatOnClick;
        }
        protected override void OnPanelStart()
        {
            _cam = gameObject.GetComponentInParent<Camera>();
        }
        protected override void OnPanelUpdate()
        {
            SetFriendLabelPos();
        }
        protected override void OnPanelEnable()
        {
            if (!_initDone)
                Init();

            if (friendNameLbl != null)
            {
                // With no player and a runtime mode other than the enum's default value, the label
                // is hidden; with a player, it shows the assisting friend's name. With no player
                // in the default mode, the label is left as it is.
                if (_player == null && GameRuntime.Mode != default(GameRuntimeMode))
                {
                    friendNameLbl.gameObject.SetActive(false);
                }
                else if (_player != null)
                {
                    friendNameLbl.text = _player.PlayerFriend.NowAssist.name;
                    friendNameLbl.gameObject.SetActive(true);
                }
            }
        }
        protected override void OnPanelDisable()
        {
            // Stops the current script and hides all effects, so re-enabling the panel starts from
            // a clean state.
            ResetPanel();
        }
        protected override void OnPanelDestroy()
        {
            UnInit();
        }

        void Init()
        {
            if (_initDone)
                return;
            else
                _initDone = true;

            _eduScripts = new Dictionary<string, EduScript>();
            _resultEffects = new Dictionary<ResultState, EduUIResult>();
            // The key is added even when the object is unassigned, which is why ResetPanel and
            // DoEndEffect check the value for null.
            _resultEffects.Add(ResultState.Failure, resultFail == null ? null : resultFail.GetAddComponent<EduUIResult>());
            _resultEffects.Add(ResultState.Success, resultSuccess == null ? null : resultSuccess.GetAddComponent<EduUIResult>());
            _resultEffects.Add(ResultState.GreatSuccess, resultGreatSuccess == null ? null : resultGreatSuccess.GetAddComponent<EduUIResult>());
            _resultEffects.Add(ResultState.Sick, resultSick == null ? null : resultSick.GetAddComponent<EduUIResult>());
            // propertiesTween and fatigueBar must be assigned in the inspector, since they are
            // read here without a null check.
            _tweenDuration = propertiesTween.duration;
            _fatigueBarDuration = fatigueBar.duration;
            // Fixed 0–100 scale, matching the clamp in DoEndEffect.
            fatigueBar.min = 0;
            fatigueBar.max = 100;
            _calendar = GetComponentInChildren<UICalendar>();
            btnFaster.Event.AddListener(AvgUIButtonEvent.CLICK, OnBtnFasterEvent);

            // ResetPanel walks _resultEffects, so it must run after the dictionary is built above.
            ResetPanel();
            ResetFaster();
        }
        void UnInit()
        {
            if (_initDone)
            {
                // Destroy on a component removes only the EduScript; the GameObjects created in
                // AddScript stay in the scene.
                foreach (string key in _eduScripts.Keys)
                {
                    Destroy(_eduScripts[key]);
                }
                _eduScripts.Clear();
                _eduScripts = null;
                _resultEffects.Clear();
                _resultEffects = null;
                _curEduScript = null;
                _curResult = ResultState.None;
                _eduPlayInfo = null;
                _calendar = null;
                _tweenDuration = 0;
                _fatigueBarDuration = 0;
                _playChangeGoldEffect = false;
                _isSettle = false;
                _isFaster = false;
                _initDone = false;
            }

            // These run even when Init never happened, which drops every external Event listener.
            this.Event = null;
            this.Player = null;
        }

        void ResetPanel()
        {
            // Detaches the script and its listeners before the flags are cleared, so a pending
            // precomplete cannot start a Settle on a reset panel.
            EduScriptDisable();
            _isSettle = false;
            _playChangeGoldEffect = false;

            // Disabled and rewound so the next Settle plays the tween from its start position.
            propertiesTween.enabled = false;
            propertiesTween.ResetToBeginning();
            changeGoldLbl.gameObject.SetActive(false);
            foreach (ResultState state in _resultEffects.Keys)
            {
                if (_resultEffects[state] != null)
                    _resultEffects[state].gameObject.SetActive(false);
            }
        }
        void ResetFaster()
        {
            // Goes through the property so the button visual and the script speed are reset
            // together.
            IsFaster = false;
            btnFaster.Active = true;
        }
        void SetEduScriptSpeed()
        {
            if (_curEduScript == null)
                return;

            // Example: with fasterSpeed 1, the script runs at 2 in faster mode and at 1 otherwise.
            if (_isFaster)
            {
                _curEduScript.SetSpeed(this.PlaySpeed);
            }
            else
            {
                _curEduScript.SetSpeed(DEFAULT_SPEED);
            }
        }
        /// <summary>
        /// Restores the default speed before forgetting the script, because cached scripts are
        /// reused and would otherwise keep a faster speed on their next play.
        /// </summary>
        void EduScriptDisable()
        {
            if (_curEduScript == null)
                return;

            _curEduScript.gameObject.SetActive(false);
            _curEduScript.Event.RemoveListener(EduScriptEvent.PLAY_PRECOMPLETE, OnEduScriptPlayPreComplete);
            _curEduScript.Event.RemoveListener(EduScriptEvent.PLAY_COMPLETE, OnEduScriptPlayComplete);
            _curEduScript.SetSpeed(DEFAULT_SPEED);
            _curEduScript = null;
            _curResult = ResultState.None;
        }
        /// <summary>
        /// The stored result is only passed to the script later, by EduScriptPlay. For an unknown
        /// scene name, the previous script is already disabled, so nothing stays current and a
        /// later play does nothing.
        /// </summary>
        void EduScriptEnable(string eduSceneName, ResultState result = ResultState.None)
        {
            if (_curEduScript != null)
                EduScriptDisable();

            EduScript script = _eduScripts.ContainsKey(eduSceneName) ? _eduScripts[eduSceneName] : null;
            if (script == null)
                return;

            _curEduScript = script;
            _curEduScript.Player = _player;
            _curEduScript.gameObject.SetActive(true);
            // Listeners are added on every enable; EduScriptDisable removes them, and each handler
            // also removes itself once it fires.
            _curEduScript.Event.AddListener(EduScriptEvent.PLAY_PRECOMPLETE, OnEduScriptPlayPreComplete);
            _curEduScript.Event.AddListener(EduScriptEvent.PLAY_COMPLETE, OnEduScriptPlayComplete);
            _curResult = result;
        }
        /// <summary>
        /// Must follow EduScriptEnable. Speed is applied after SetPlay, so a faster mode chosen
        /// before play also takes effect.
        /// </summary>
        void EduScriptPlay()
        {
            if (_curEduScript == null)
                return;

            _curEduScript.SetPlay(_curResult);
            SetEduScriptSpeed();
        }
        /// <summary>
        /// Called every frame from OnPanelUpdate so the friend name label follows the helper on
        /// screen.
        /// </summary>
        void SetFriendLabelPos()
        {
            if (_curEduScript != null)
            {
                Vector3 pos = _curEduScript.GetHelperScreenPoint();
                // A zero vector from GetHelperScreenPoint is treated as meaning there is no
                // helper, and the label is hidden.
                if (pos != Vector3.zero)
                {
                    string sceneName = _curEduScript.GetSceneName();
                    float y = 0;
                    Vector3 scale = Vector3.one;
                    for (int i = 0; i < friendNamePosArr.Length; i++)
                    {
                        if (friendNamePosArr[i].sceneName == sceneName)
                        {
                            y = friendNamePosArr[i].y;
                            scale = friendNamePosArr[i].scale;
                        }
                    }
                    y = (Screen.height / (float)SCREEN_HEIGHT) * y;
                    // z is set to 0 before ScreenToWorldPoint, so the point is taken at the
                    // camera's near position.
                    pos = new Vector3(pos.x, pos.y + y, 0);
                    friendNameLbl.transform.position = _cam.ScreenToWorldPoint(pos);
                    friendNameLbl.transform.localScale = scale;
                    if (!friendNameLbl.gameObject.activeInHierarchy)
                        friendNameLbl.gameObject.SetActive(true);
                }
                else if (friendNameLbl.gameObject.activeInHierarchy)
                {
                    friendNameLbl.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only runs in Production mode. The faster flag is captured when precomplete fires, so
        /// toggling afterwards does not change the wait or the durations used here.
        /// </summary>
        IEnumerator Settle(bool isFaster, float animationSeconds)
        {
            if (GameRuntime.Mode != GameRuntimeMode.Production)
                yield break;
            else if (_isSettle)
                yield break;

            // Settlement starts SETTLE_TIME seconds before the animation ends, scaled by the
            // speed in use. Example: 10 s animation at speed 2 waits (10-3)/2 = 3.5 s. If the
            // animation is 3 s or shorter, the wait is zero or negative, so settlement starts at
            // once.
            float waitSecs = (animationSeconds - SETTLE_TIME) / (isFaster ? PlaySpeed : DEFAULT_SPEED);
            if (waitSecs > 0)
                yield return new WaitForSeconds(waitSecs);

            _isSettle = true;
            // The saved duration is restored before dividing: a 1 s tween at speed 2 runs for 0.5
            // s, and the next normal run uses 1 s again.
            propertiesTween.duration = _tweenDuration;
            if (isFaster)
                propertiesTween.duration /= PlaySpeed;
            propertiesTween.enabled = true;
            propertiesTween.PlayForward();
            DoEndEffect(isFaster);
        }
        void DoEndEffect(bool isFaster)
        {
            if (_playChangeGoldEffect)
            {
                changeGoldLbl.gameObject.SetActive(true);
                // Adds the earned money to the integer balance that EduScenePlayReady wrote into
                // the label.
                goldBalanceLbl.text = (Convert.ToInt32(goldBalanceLbl.text) + _eduPlayInfo.money).ToString();
            }

            // Example: a bar at 90 with fatigue 15 gives 105, which clamps to 100; negative
            // fatigue lowers the bar, but not below 0.
            int fatigueValue = fatigueBar.value + _eduPlayInfo.fatigue;
            fatigueValue = Mathf.Clamp(fatigueValue, 0, 100);
            fatigueBar.duration = _fatigueBarDuration;
            if (isFaster)
                fatigueBar.duration /= PlaySpeed;
            fatigueBar.UpdateToValue(fatigueValue);

            ScheduleDesignTable schetbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ScheduleDesignTable>();
            ScheduleDesignData scheddata = schetbl.GetDesignData(_eduPlayInfo.scheduleID);
            ResultState state = _eduPlayInfo.state;
            EduUIResult effect = null;
            // The sick schedule forces the Sick effect. The rest check comes second, so a
            // REST-type schedule always ends with None and shows no effect.
            if (_eduPlayInfo.scheduleID == (int)Game.Play.Schedule.ScheduleIdDefine.Sick)
                state = ResultState.Sick;
            if (scheddata.type == Game.Play.Schedule.ScheduleType.REST)
                state = ResultState.None;
            if (_resultEffects.ContainsKey(state))
                effect = _resultEffects[state];
            if (effect != null)
            {
                effect.PlaySpeed = isFaster ? this.PlaySpeed : DEFAULT_SPEED;
                effect.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Must be called before EduScenePlayAction. It resets first, so with null info the panel
        /// stays cleared and no script is enabled.
        /// </summary>
        public void EduScenePlayReady(string eduSceneName, EduPlayInfo eduPlayInfo)
        {
            ResetPanel();
            _eduPlayInfo = eduPlayInfo;

            if (_eduPlayInfo == null)
                return;

            //Show
            LessonDesignTable lesstbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<LessonDesignTable>();
            LessonDesignData lessdata = lesstbl.GetDesignData(_eduPlayInfo.lessonID);
            if (lessdata != null)
                lessonNameLbl.text = lessdata.name;

            // Stays 0 when no player is set, and is passed to every property row.
            int friendIcon = 0;
            if (_player != null)
            {
                goldBalanceLbl.text = _player.PlayerCurrency.Balance(CurrencyType.Gold).ToString();
                int character = _player.PlayerFriend.NowAssist.character;
                CharacterDesignTable charatbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
                CharacterDesignData charadata = charatbl.GetDesignData(character);
                friendIcon = charadata.icon;
            }

            // Only positive money arms the gold effect; for zero or negative money, DoEndEffect
            // leaves the gold labels untouched.
            if (_eduPlayInfo.money > 0)
            {
                _playChangeGoldEffect = true;
                changeGoldLbl.text = string.Format("+{0}", _eduPlayInfo.money);
            }

            // Starting value for the bar, from which DoEndEffect animates to the new fatigue.
            fatigueBar.value = _eduPlayInfo.brforeFatigue;

            for (int i = 0; i < properties.Length; i++)
            {
                if (i < _eduPlayInfo.values.Count)
                {
                    // Each row gets its own value id and amount, but the same friend bonus id,
                    // amount and icon.
                    properties[i].Show(_eduPlayInfo.values[i].id, _eduPlayInfo.values[i].val, _eduPlayInfo.friendBounds.id, _eduPlayInfo.friendBounds.val, friendIcon);
                }
                else
                {
                    properties[i].Hide();
                }
            }

            if (_calendar != null && _player != null)
            {
                _calendar.SetDesignTable(
                    SingletonBase<DesignTableManager>.Instance.GetDesignTable<DateDesignTable>(),
                    SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>(),
                    SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>());
                _calendar.SetCalendar(_player.PlayerSchedule.Day);
            }

            // The play info's state becomes the result the script is told to play.
            EduScriptEnable(eduSceneName, _eduPlayInfo.state);
        }
        public void EduScenePlayAction()
        {
            EduScriptPlay();
        }
        /// <summary>
        /// The first registration for a scene name wins, and later calls with that name are
        /// ignored. The object starts inactive, and EduScriptEnable activates it.
        /// </summary>
        public void AddScript(EduSceneData eduSceneData)
        {
            if (_eduScripts.ContainsKey(eduSceneData.SceneName))
                return;

            GameObject sceneObj = new GameObject(eduSceneData.SceneName);
            sceneObj.transform.parent = (SceneParent == null ? null : SceneParent.transform);
            sceneObj.SetActive(false);
            EduScript script = sceneObj.AddComponent<EduScript>();
            script.Player = _player;
            script.SetEduSceneData(eduSceneData);
            _eduScripts.Add(eduSceneData.SceneName, script);
        }
        /// <summary>
        /// Returns false both for an unknown scene name and for a script still preloading.
        /// </summary>
        public bool GetScriptIsPreloadDone(string eduSceneName)
        {
            EduScript script = _eduScripts.ContainsKey(eduSceneName) ? _eduScripts[eduSceneName] : null;
            if (script != null)
                return script.IsPreLoadDone;
            return false;
        }

        public void PlayChatMessage(List<Game.Chatroom.ChatMessage> list)
        {
            _chatMarquee.ReceiveMessage(list);
        }

        #region Event Func
        void OnBtnFasterEvent(AvgUIButtonEvent evt)
        {
            IsFaster = !IsFaster;
        }
        void OnEduScriptPlayPreComplete(EduScriptEvent evt)
        {
            // Removing itself first means settlement starts at most once per enable, even if the
            // script raises the event again.
            _curEduScript.Event.RemoveListener(EduScriptEvent.PLAY_PRECOMPLETE, OnEduScriptPlayPreComplete);
            StartCoroutine(Settle(IsFaster, evt.AnimationSeconds));
        }
        void OnEduScriptPlayComplete(EduScriptEvent evt)
        {
            _curEduScript.Event.RemoveListener(EduScriptEvent.PLAY_COMPLETE, OnEduScriptPlayComplete);
            // TODAY_OVER tells the owner of Event that the scene has finished.
            this.Event.Dispatch(PanelEduEvent.TODAY_OVER, new PanelEduEvent());
        }

        private void ChatOnClick(GameObject go)
        {
            this.Event.Dispatch(PanelEduEvent.CHATROOM_ON_CLICK, new PanelEduEvent());
        }
        #endregion

        //作為Editor使用
        #region Editor Func
        public void EditorPreview(EduSceneData sceneData, ResultState result)
        {
            // StopAllCoroutines cancels an earlier preview load and any running Settle before the
            // new preview starts.
            ResetFaster();
            StopAllCoroutines();
            StartCoroutine(LoadEditPreviewData(sceneData, result));
        }
        IEnumerator LoadEditPreviewData(EduSceneData sceneData, ResultState result)
        {
            // Queues the design tables the preview reads, then waits one frame at a time until the
            // manager reports Ready.
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("character", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("eduscene", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("schedule", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("item", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("value", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("icon", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("lesson", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("sfx", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("date", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("scene_bgm", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("bgm", false);
            SingletonBase<DesignTableManager>.Instance.AddPreloadDesignTable("cloth", false);
            while (!SingletonBase<DesignTableManager>.Instance.Ready)
            {
                yield return null;
            }

            // An existing script receives the new scene data, so edits to an already previewed
            // scene are shown.
            if (_eduScripts.ContainsKey(sceneData.SceneName))
                _eduScripts[sceneData.SceneName].SetEduSceneData(sceneData);
            else
                AddScript(sceneData);
            EduScriptEnable(sceneData.SceneName, result);
            EduScriptPlay();
        }
        public void EditorPreviewStop()
        {
            if (_curEduScript != null)
                EduScriptDisable();
        }
        #endregion
    }
    /// <summary>
    /// Event ids dispatched on PanelEdu.Event: TODAY_OVER when the scene completes, and
    /// CHATROOM_ON_CLICK when the chat button is clicked.
    /// </summary>
    public sealed class PanelEduEvent : EventBase
    {
        public const int TODAY_OVER = 1;
        public const int CHATROOM_ON_CLICK = 2;
    }

    /// <summary>
    /// Inspector-editable entry matched by scene name in SetFriendLabelPos; y is in pixels at the
    /// 600-pixel reference height.
    /// </summary>
    [Serializable]
    class FriendNamePos
    {
        public float y = 0;
        public string sceneName = string.Empty;
        public Vector3 scale = Vector3.one;
    }
}
