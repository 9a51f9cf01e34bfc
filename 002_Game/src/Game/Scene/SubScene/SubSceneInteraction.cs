/*
 * Runs a timed touch mini-game in which the player taps or slides on a loaded character model and
 * wins or loses hearts and score. Enabling the scene subscribes to the player's interaction
 * events, reads the design tables, forces landscape, and loads the server info, character, music
 * and voices in parallel. Whichever comes second, the panel switch or the DATA_READY event, shows
 * the start panel. An item choice starts a 3-second lead-in, then a 30-tick countdown while
 * CheckInput turns touches into reactions and lets the score decay. The final score goes to the
 * server, and RECEIVE_RESULT leads to a result message that the player confirms to finish the
 * scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Interaction;
using Game.Gui.Panel;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Audio;
using Game.Core.Model.Character;
using Game.Core.Scene;
using Game.Core.Async;
using Game.Core.Gui.Panel;
using Game.Core.Fx;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play;
using Game.Play.Interaction;
using Game.Common;
using TitanUtil;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// The sub scene "interaction".
    /// </summary>
    public class SubSceneInteraction : SceneBase
    {
        /// <summary>
        /// Seconds shown at the start of the countdown. SendScore subtracts the remaining _gameTime
        /// from it to report the time used.
        /// </summary>
        private const int GAME_MAX_TIME = 30;

        /// <summary>
        /// Parent given to the interaction panel when LoadAssets has to load it.
        /// </summary>
        [SerializeField]
        private Transform _centerAnchor = null;

        /// <summary>
        /// Anchor the built character is parented under. Its layer is copied onto the model's
        /// direct children.
        /// </summary>
        [SerializeField]
        private Transform _modelPos = null;

        /// <summary>
        /// Camera used for the touch collision checks, look-at, skirt and focus controllers. Its
        /// CameraFocusController is fetched on enable.
        /// </summary>
        [SerializeField]
        private Camera _modelCamera = null;

        /// <summary>
        /// Converts the touch position to world space for heart placement. When it is null,
        /// CreateHeart logs a warning and spawns nothing.
        /// </summary>
        [SerializeField]
        private Camera _uiCamera = null;

        private PanelInteraction _panelInteraction;
        private SubSceneTutorial _subSceneTutorial;
        private CharacterDesignTable _charTable;
        private ClothDesignTable _clothesTable;
        private ItemDesignTable _itemTable;
        private VoiceDesignTable _voiceTable;
        private SceneBgmDesignTable _sceneBgmTable;
        private BgmDesignTable _bgmTable;
        /// <summary>
        /// Camera focus entries whose charId matches the current character. When this is null or
        /// empty, StartTouch never schedules SwitchFocus.
        /// </summary>
        private List<IACameraDesignData> _focusData;
        private CharCtrl _charCtrller;
        private AudioCtrl _voiceCtrller;
        private FxCtrl _fxCtrller;
        /// <summary>
        /// Effect clones placed on the head, face, chest and both hands. The positioning and
        /// destroy steps run only when exactly five are present.
        /// </summary>
        private List<FxCtrl> _fxList;
        private ReactionController _reactionCtrller;
        private LookAtController _lookAtCtrller;
        private CameraFocusController _focusCtrller;
        private SkirtController _skirtCtrller;

        private ScreenOrientation _orientation;
        private InteractionData _iaData;
        /// <summary>
        /// Relationship value from the server. It is compared with each part's threshold to pick
        /// the positive or negative response.
        /// </summary>
        private int _relation;
        /// <summary>
        /// Item chosen for the current game. Zero means no item and is passed as-is to the
        /// InteractionData lookups.
        /// </summary>
        private int _usingItemId;
        /// <summary>
        /// Starts at -1 so that the first SwitchFocus accepts any index.
        /// </summary>
        private int _curFocusId = -1;
        /// <summary>
        /// Either TouchTypeDefine.SLIDE or CLICK, set by CheckInput just before PlayReaction reads
        /// it.
        /// </summary>
        private int _curTouchType;
        private int _gameTime;
        /// <summary>
        /// True from a successful reaction until CoolDown finishes. While it is set, CheckInput
        /// ignores input and skips the score decay.
        /// </summary>
        private bool _inCooldown;
        private bool _hasSkirt;
        private bool _touchDown;
        private bool _inGame;
        /// <summary>
        /// Set when an item is chosen and cleared when StartTouch begins the game. It covers the
        /// 3-second gap before _inGame turns on.
        /// </summary>
        private bool _gameStarting;
        /// <summary>
        /// These two flags let OnSceneSwitched show the right panel if the server events arrive
        /// before the panel exists.
        /// </summary>
        private bool _dataReady;
        private bool _iaEnd;
        /// <summary>
        /// One-shot arming flag for PlayReaction, set by the touch area or a sliding touch.
        /// </summary>
        private bool _onTouch;
        private float _touchTime;
        /// <summary>
        /// Time.time after which CheckInput takes one point off the score. ScoreOnChange pushes it
        /// 3 seconds ahead.
        /// </summary>
        private float _nextDecrese;

        [SerializeField]
        private AnimationCurve _skirtCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        private float _touchCoolDown = 2f;

        #region Unity3D MonoBehaviour Cycle

        protected override void OnSceneAwake()
        {
            SceneName = "interaction";
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
            // All touch handling happens here, every frame. CheckInput returns at once unless a
            // game is running and no cooldown is active.
            CheckInput();
        }

        protected override void OnSceneEnabled()
        {
            // Fetched before the loaders start, because EndTouch and PlayReaction call into it
            // without a null check.
            _focusCtrller = _modelCamera.GetComponent<CameraFocusController>();

            var playerIa = SingletonBase<Player>.Instance.PlayerInteraction;
            // Each listener is added only if it is not already registered, so enabling the scene
            // again does not double the handlers.
            if (!playerIa.Event.HasListener(InteractionEvent.SCORE_ON_CHANGE, ScoreOnChange))
            {
                playerIa.Event.AddListener(InteractionEvent.SCORE_ON_CHANGE, ScoreOnChange);
            }
            if (!playerIa.Event.HasListener(InteractionEvent.DATA_READY, DataReady))
            {
                playerIa.Event.AddListener(InteractionEvent.DATA_READY, DataReady);
            }
            if (!playerIa.Event.HasListener(InteractionEvent.RECEIVE_RESULT, ReceiveResult))
            {
                playerIa.Event.AddListener(InteractionEvent.RECEIVE_RESULT, ReceiveResult);
            }
            if (!playerIa.Event.HasListener(InteractionEvent.NO_PERMISSION, NoPermission))
            {
                playerIa.Event.AddListener(InteractionEvent.NO_PERMISSION, NoPermission);
            }

            // Must run before LoadAssets, because LoadCharAvg, LoadAudioBgm and LoadAudioVoice
            // read the tables it caches.
            GetDesign();

            StartCoroutine(LoadAssets());

            // Keeps the current orientation so that OnSceneDisabled can hand it back after the
            // forced landscape.
            _orientation = Screen.orientation;
            Screen.orientation = ScreenOrientation.LandscapeLeft;

            // Turns system messages 90 degrees about Z to match the landscape screen.
            // OnSceneDisabled resets this to zero.
            var rotation = new Vector3(0f, 0f, 90f);
            SingletonBase<SceneGlobal>.Instance.RotateSysMsg(rotation);
        }

        protected override void OnSceneDisabled()
        {
            var playerIa = SingletonBase<Player>.Instance.PlayerInteraction;
            // StartTouch, which clears the flag, is stopped with the scene.
            _gameStarting = false;
            playerIa.Event.RemoveListener(InteractionEvent.SCORE_ON_CHANGE, ScoreOnChange);
            playerIa.Event.RemoveListener(InteractionEvent.DATA_READY, DataReady);
            playerIa.Event.RemoveListener(InteractionEvent.RECEIVE_RESULT, ReceiveResult);

            // The panel's listeners are removed before it is destroyed. _panelInteraction still
            // points at the destroyed object until OnSceneDestroy clears it.
            if ((null != _panelInteraction))
            {
                _panelInteraction.Event.RemoveListener(PanelInteractionEventType.RESULT_OK, ResultConfirm);
                _panelInteraction.Event.RemoveListener(PanelInteractionEventType.USE_ITEM, UseItem);
                _panelInteraction.Event.RemoveListener(PanelInteractionEventType.HINT_ON_CLICK, HintOnClick);
                _panelInteraction.Event.RemoveListener(PanelInteractionEventType.TOUCH_AREA_ON_CLICK, TouchAreaOnClick);

                _panelInteraction.gameObject.SetActive(false);
                Destroy(_panelInteraction.gameObject);
            }

            if (null != _charCtrller)
            {
                Destroy(_charCtrller.gameObject);
            }

            // Other default setting.
            Screen.orientation = _orientation;
            // Auto-rotation is applied right after the saved orientation, so auto-rotation is what
            // stays in effect.
            Screen.orientation = ScreenOrientation.AutoRotation;

            SingletonBase<SceneGlobal>.Instance.RotateSysMsg(Vector3.zero);
        }

        protected override void OnSceneDestroy()
        {
            // Skips clearing during application shutdown.
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            // Clear properties
            _panelInteraction = null;
        }

        #endregion

        #region Scene Calling

        protected override void OnSceneSwitched()
        {
            // The panel may already exist from a previous load. It stays hidden until
            // SetPanelStart or SetPanelEnd shows it.
            _panelInteraction = SingletonBase<PanelManager>.Instance.GetPanel<PanelInteraction>("panel_interaction");

            if (null != _panelInteraction)
            {
                _panelInteraction.gameObject.SetActive(false);
            }

            // Covers data that arrived before the panel existed. A finished interaction whose data
            // flag is also set still takes the start branch.
            if (_dataReady)
            {
                SetPanelStart();
            }
            else if (_iaEnd)
            {
                SetPanelEnd();
            }
        }

        #endregion

        #region System Callback

        private void OnApplicationPause(bool pauseStatus)
        {
        }

        #endregion

        #region Private Event Delegate

        private void ScoreOnChange(InteractionEvent e)
        {
            if (null != _panelInteraction)
            {
                _panelInteraction.SetCurrentScore(SingletonBase<Player>.Instance.PlayerInteraction.CurScore);
                // Each score change delays the next decay by 3 seconds. After that, CheckInput
                // removes one point per second.
                _nextDecrese = Time.time + 3f;
            }
        }

        private void DataReady(InteractionEvent e)
        {
            _dataReady = true;
            // The relationship is cached once here and is not refreshed during the game.
            _relation = SingletonBase<Player>.Instance.PlayerInteraction.Relationship;
            
            if (null != _panelInteraction)
            {
                // The panel is shown from here only if it is inactive. Otherwise OnSceneSwitched
                // handles it once the panel is fetched.
                if (!_panelInteraction.gameObject.activeSelf)
                {
                    SetPanelStart();
                }
            }
        }

        private void ReceiveResult(InteractionEvent e)
        {
            _iaEnd = true;
            // The result is built by a coroutine that first waits 2 seconds.
            StartCoroutine(DisplayResult());
        }

        private void NoPermission(InteractionEvent e)
        {
            // Marks the scene finished with full progress when the server refuses the interaction.
            Progress = 1f;
            IsDone = true;
        }

        private void ResultConfirm(PanelInteractionEvent e)
        {
            IsDone = true;
        }

        private void UseItem(PanelInteractionEvent e)
        {
            // Item choices are ignored while a game is starting or running, which blocks a second StartTouch.
            if (_inGame || _gameStarting)
            {
                return;
            }

            // Selection 0 means no item. Selection 1 maps to itemList[1] and selection 2 to
            // itemList[2], each only if the list is long enough; otherwise itemId stays 0. For
            // example, select 2 with a two-entry list falls back to no item. Entry 0 of the list
            // is never chosen through a selection.
            int select = (int)e.Value;
            int itemId = 0;
            var itemList = _iaData.GetItemList();

            if (0 == select)
            {
                itemId = 0;
            }
            else if (1 == select && 2 <= itemList.Count)
            {
                itemId = itemList[1];
            }
            else if (2 == select && 3 <= itemList.Count)
            {
                itemId = itemList[2];
            }

            // Only a real item is checked against the backpack. A count of zero or less shows the
            // not-enough message and leaves the game unstarted.
            if (0 != itemId && 0 >= SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(itemId))
            {
                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.ItemNotEnough);
                return;
            }

            _gameStarting = true;

            // Send RPC
            var req = SingletonBase<Player>.Instance.PlayerInteraction.SendItemReq(itemId);
            // The item request runs alongside the lead-in. Only a timeout is acted on, by
            // WaitInteractionRpcReq.
            StartCoroutine(WaitInteractionRpcReq(req));

            _usingItemId = itemId;
            _panelInteraction.PlayTween(PanelInteractionTweenGruop.Start);
            StartCoroutine(StartTouch());
        }

        private void HintOnClick(PanelInteractionEvent e)
        {
            // During a game, showing the hint sets Time.timeScale to 0. That also stalls the
            // countdown and focus timers and any WaitForSeconds coroutines until the scale is
            // raised again.
            if (_inGame)
            {
                _panelInteraction.OpenGameHint();
                Time.timeScale = 0f;
            }
            else
            {
                _panelInteraction.OpenItemHint();
            }
        }

        private void TouchAreaOnClick(PanelInteractionEvent e)
        {
            _onTouch = true;
        }

        #endregion

        #region Private Helper

        private IEnumerator DisplayResult()
        {
            // Gives the end-of-game tween time to play before the result is composed.
            yield return new WaitForSeconds(2f);

            var attrsBonus = SingletonBase<Player>.Instance.PlayerInteraction.AttrsBonus;
            var itemsBonus = SingletonBase<Player>.Instance.PlayerInteraction.ItemsBonus;
            var sysMsgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
            var valueTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>();
            var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            var resultMsg = string.Empty;

            // Adds one line per attribute bonus. An amount of zero or more uses the add template
            // and a negative amount uses the subtract one, each filled with the value's name and
            // the amount. Two bonuses give "line1\nline2\n".
            if (null != attrsBonus)
            {
                for (int i = 0; i < attrsBonus.Count; i++)
                {
                    SysMsgDesignData sysMsgData;
                    if (0 <= attrsBonus[i].amount)
                    {
                        sysMsgData = sysMsgTable.GetDesignData((int)SysMsgID.InteractionAttrAdd);
                    }
                    else
                    {
                        sysMsgData = sysMsgTable.GetDesignData((int)SysMsgID.InteractionAttrSub);
                    }

                    string sysMsg = sysMsgData.text;
                    var valueData = valueTable.GetDesignData(attrsBonus[i].id);
                    var msg = string.Format(sysMsg, valueData.name, attrsBonus[i].amount);
                    resultMsg = string.Format(resultMsg + "{0}\n", msg);
                }
            }

            if (null != itemsBonus)
            {
                for (int i = 0; i < itemsBonus.Count; i++)
                {
                    // Only items with a positive amount get a line.
                    if (0 < itemsBonus[i].amount)
                    {
                        var sysMsgData = sysMsgTable.GetDesignData((int)SysMsgID.InteractionGetItem);
                        string sysMsg = sysMsgData.text;
                        var itemData = itemTable.GetDesignData(itemsBonus[i].id);
                        var msg = string.Format(sysMsg, itemData.name, itemsBonus[i].amount);
                        resultMsg = string.Format(resultMsg + "{0}\n", msg);
                    }
                }
            }

            // When this runtime flag is set, the result panel is skipped and the scene finishes at
            // once.
            if (GameRuntime.DisableSomeThing)
            {
                IsDone = true;
                yield break;
            }

            _panelInteraction.SetResultMsg(resultMsg);
            _panelInteraction.PlayTween(PanelInteractionTweenGruop.ShowResult);
        }

        private void CheckInput()
        {
            if (!_inGame || _inCooldown)
            {
                return;
            }

            // A moving first touch counts as the slide type and arms _onTouch itself. Any
            // other touch plays a reaction only if the touch area already set _onTouch.
            // PlayReaction clears the flag, so one arming gives at most one reaction.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                _curTouchType = TouchTypeDefine.SLIDE;
                _onTouch = true;
                PlayReaction();
            }
            else if (Input.touchCount > 0)
            {
                _curTouchType = TouchTypeDefine.CLICK;
                PlayReaction();
            }

            // Records a new touch-down and its time. Neither value is read in this class.
            if (GameInputHelper.IsTouchDown(0))
            {
                _touchDown = true;
                _touchTime = Time.time;
            }

            // Score decay: once the delay set by ScoreOnChange passes, one point is taken off per
            // second, and never below zero. A score of 5 left alone for 3 seconds becomes 4, then
            // 3 a second later.
            if (Time.time > _nextDecrese)
            {
                // The decay assignment goes through CurScore's setter, so it may raise
                // SCORE_ON_CHANGE and push the next decay 3 seconds ahead.
                if (0 < SingletonBase<Player>.Instance.PlayerInteraction.CurScore)
                {
                    SingletonBase<Player>.Instance.PlayerInteraction.CurScore -= 1;
                }
                _nextDecrese = Time.time + 1f;
            }
        }

        private IEnumerator CoolDown()
        {
            // Waits for the cooldown, then undoes what PlayReaction changed. The skirt is
            // re-enabled only when the clothes have one, and look-at is reset and switched back
            // on.
            yield return new WaitForSeconds(_touchCoolDown);
            _inCooldown = false;

            if (_hasSkirt && null != _skirtCtrller)
            {
                _skirtCtrller.skirtEnable = true;
            }

            _lookAtCtrller.Reset();
            _lookAtCtrller.enabled = true;
        }

        /// <summary>
        /// Called once a second by InvokeRepeating from StartTouch, starting one second in. Tick 30
        /// brings _gameTime to 0: it shows 0, clears the hearts and ends the touch phase. Tick 31
        /// brings it to -1: it stops the repeat and sends the score with a time used of 30 - (-1) =
        /// 31.
        /// </summary>
        private void Countdown()
        {
            _gameTime -= 1;
            
            if (0 <= _gameTime)
            {
                _panelInteraction.SetCountDown(_gameTime);
            }

            if (0 == _gameTime)
            {
                _panelInteraction._heartsSpawner.ClearHearts();
                EndTouch();
            }

            if (0 > _gameTime)
            {
                CancelInvoke("Countdown");
                SendScore();
            }
        }

        private IEnumerator StartTouch()
        {
            // The 3-second lead-in matches the start tween that UseItem plays first.
            yield return new WaitForSeconds(3f);
            // Uses the literal 30, the same value as GAME_MAX_TIME, so the countdown and the
            // reported time used start from the same number.
            _gameTime = 30;
            _inGame = true;
            // _inGame turns on before _gameStarting turns off, so UseItem stays blocked the whole
            // time.
            _gameStarting = false;

            if (null != _skirtCtrller)
            {
                _skirtCtrller.skirtEnable = true;
            }

            // send interaction start request
            var req = SingletonBase<Player>.Instance.PlayerInteraction.SendStartReq();
            StartCoroutine(WaitInteractionRpcReq(req));

            // Places each effect clone on its collider and the original effect on the skirt
            // collider. This only happens when all five clones exist.
            if (null != _fxList && _fxList.Count == 5)
            {
                _fxList[0].transform.position = _charCtrller.ColliderHead.transform.position;
                _fxList[1].transform.position = _charCtrller.ColliderFace.transform.position;
                _fxList[2].transform.position = _charCtrller.ColliderChest.transform.position;
                _fxList[3].transform.position = _charCtrller.ColliderHandL.transform.position;
                _fxList[4].transform.position = _charCtrller.ColliderHandR.transform.position;
                _fxCtrller.transform.position = _charCtrller.ColliderSkirt.transform.position;
            }

            // The IsInvoking guards keep a repeated start from stacking a second timer.
            if (!IsInvoking("Countdown"))
            {
                InvokeRepeating("Countdown", 1f, 1f);
            }

            if (_focusData == null || _focusData.Count == 0)
            {
                // skip SwitchFocus
                yield break;
            }

            if (!IsInvoking("SwitchFocus"))
            {
                // The first focus change happens at once, then every 3 seconds. PlayReaction
                // restarts this schedule after each hit.
                InvokeRepeating("SwitchFocus", 0f, 3f);
            }
        }

        private void EndTouch()
        {
            _inGame = false;

            if (null != _skirtCtrller)
            {
                _skirtCtrller.skirtEnable = false;
            }

            // Focus is reset and its timer cancelled, so the camera stops moving once the game
            // ends.
            _focusCtrller.Reset();
            CancelInvoke("SwitchFocus");

            if (null != _fxList && _fxList.Count == 5)
            {
                for (int i = 0; i < _fxList.Count; i++)
                {
                    _fxList[i].Destroy();
                }

                _fxCtrller.Destroy();
            }

            // Plays the leaving tween. The score itself is sent one countdown tick later.
            _panelInteraction.PlayTween(PanelInteractionTweenGruop.Leaving);
        }

        private void SwitchFocus()
        {
            // Reseeds from the tick count on each call.
            UnityEngine.Random.seed = System.Environment.TickCount;
            int id;

            // Draws again while the index equals the current focus, but only when there is more
            // than one entry. For example, with three entries and current 1, it repeats until it
            // gets 0 or 2. With one entry it accepts 0 at once.
            do
            {
                id = UnityEngine.Random.Range(0, _focusData.Count);
            }
            while (id == _curFocusId && _focusData.Count > 1);

            _curFocusId = id;
            var table = _focusData[id];
            _focusCtrller.SetFocus(table.x, table.y, table.size);
        }

        private void SendScore()
        {
            int score = SingletonBase<Player>.Instance.PlayerInteraction.CurScore;
            // Reports the current score with the seconds used, counted from GAME_MAX_TIME.
            var req = SingletonBase<Player>.Instance.PlayerInteraction.SendScore(score, GAME_MAX_TIME - _gameTime);
            StartCoroutine(WaitInteractionRpcReq(req));
        }

        private void CreateHeart(int type)
        {
            if (null == _uiCamera)
            {
                Log.Warn("UI camera is null.");
                return;
            }

            // Runs its own collision check at the current touch. Nothing spawns when no body part
            // is hit.
            int res = _reactionCtrller.CollisionDetect();

            if (TouchPartDefine.NONE != res)
            {
                int score;
                var pos = _uiCamera.ScreenToWorldPoint(GameInputHelper.GetScreenPosition(0));

                // If the relationship meets the part's threshold, a positive heart with the good
                // score is shown. Otherwise the bad score is negated: a score of 5 becomes a -5
                // heart.
                if (_relation >= _iaData.GetThreshold(_usingItemId, res, type))
                {
                    score = _iaData.GetScore(_usingItemId, res, type, true);
                    _panelInteraction.CreateHeart(true, pos, score);
                }
                else
                {
                    score = _iaData.GetScore(_usingItemId, res, type, false);
                    _panelInteraction.CreateHeart(false, pos, score * -1);
                }
            }
        }

        private void PlayReaction()
        {
            // Each arming of _onTouch gives at most one attempt, even if the collision check finds
            // nothing.
            if (!_onTouch)
            {
                return;
            }

            _onTouch = false;
            int res = _reactionCtrller.CollisionDetect();

            if (TouchPartDefine.NONE != res)
            {
                // A hit stops the automatic focus changes. They resume after _touchCoolDown - 0.6
                // seconds, which is 1.4 with the default, and then repeat every 3 seconds.
                _focusCtrller.Reset();
                CancelInvoke("SwitchFocus");
                if (_focusData != null && _focusData.Count > 0)
                {
                    InvokeRepeating("SwitchFocus", _touchCoolDown - 0.6f, 3f);
                }

                // The relationship threshold for this item, part and touch type decides whether
                // the met or unmet expression and voice are used.
                int threshold = _iaData.GetThreshold(_usingItemId, res, _curTouchType);
                bool needMet = (_relation >= threshold) ? true : false;

                int expId = _iaData.GetExpression(_usingItemId, res, _curTouchType, needMet);
                int voiceId = _iaData.GetVoice(_usingItemId, res, _curTouchType, needMet);
                // The voice id is resolved to a clip name through the voice table. That clip was
                // prepared by LoadAudioVoice.
                var voice = _voiceTable.GetDesignData(voiceId).voice;

                _reactionCtrller.Reaction(expId);
                _voiceCtrller.Play(voice);

                // Touching any other part keeps the skirt disabled until CoolDown. A skirt touch
                // passes the input to the skirt controller instead.
                if (TouchPartDefine.SKIRT != res && null != _skirtCtrller)
                {
                    _skirtCtrller.skirtEnable = false;
                }

                if (TouchPartDefine.SKIRT == res && null != _skirtCtrller)
                {
                    _skirtCtrller.CheckInput();
                }

                CreateHeart(_curTouchType);
                _lookAtCtrller.Reset();
                _lookAtCtrller.enabled = false;
                // Blocks CheckInput until CoolDown clears it, so input cannot start reactions back
                // to back.
                _inCooldown = true;
                StartCoroutine(CoolDown());
            }
        }

        private void SetMatirial(CharPartType part, string name)
        {
            // Skips the change when the part already uses that material or the character cannot
            // switch to it.
            if (_charCtrller.GetMainMaterialName(part) == name || !_charCtrller.HasMaterialToAlter(part, name))
            {
                return;
            }

            _charCtrller.AlterMainMaterial(part, name, true);
        }

        private void SetPanelStart()
        {
            if (null == _panelInteraction)
            {
                Log.Warn("panel is null");
                return;
            }

            // Fills the panel with the countdown start, the target and current scores, and the
            // item buttons before the entering tween.
            _panelInteraction.gameObject.SetActive(true);
            _panelInteraction.SetDesignTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>());
            _panelInteraction.SetCountDown(GAME_MAX_TIME);
            _panelInteraction.SetTargetScore(SingletonBase<Player>.Instance.PlayerInteraction.TargetScore);
            _panelInteraction.SetCurrentScore(SingletonBase<Player>.Instance.PlayerInteraction.CurScore);
            SetItemButton();

            // Panel listeners are guarded like the player listeners, because SetPanelStart can run
            // from both OnSceneSwitched and DataReady.
            if (!_panelInteraction.Event.HasListener(PanelInteractionEventType.RESULT_OK, ResultConfirm))
            {
                _panelInteraction.Event.AddListener(PanelInteractionEventType.RESULT_OK, ResultConfirm);
            }
            if (!_panelInteraction.Event.HasListener(PanelInteractionEventType.USE_ITEM, UseItem))
            {
                _panelInteraction.Event.AddListener(PanelInteractionEventType.USE_ITEM, UseItem);
            }
            if (!_panelInteraction.Event.HasListener(PanelInteractionEventType.HINT_ON_CLICK, HintOnClick))
            {
                _panelInteraction.Event.AddListener(PanelInteractionEventType.HINT_ON_CLICK, HintOnClick);
            }
            if (!_panelInteraction.Event.HasListener(PanelInteractionEventType.TOUCH_AREA_ON_CLICK, TouchAreaOnClick))
            {
                _panelInteraction.Event.AddListener(PanelInteractionEventType.TOUCH_AREA_ON_CLICK, TouchAreaOnClick);
            }

            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                // In the tutorial, TutorialEnd is registered and then removes itself when the
                // tutorial reports the interaction's end.
                _subSceneTutorial = (SingletonBase<SceneGlobal>.Instance.GetSubScene("tutorial") as SubSceneTutorial);
                _subSceneTutorial.Event.AddListener(SubSceneTutorialEventType.INTERACTION_END, TutorialEnd);

                SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.InteractionFirstStep);
                _panelInteraction.PlayTween(PanelInteractionTweenGruop.Entering);
            }
            else
            {
                _panelInteraction.PlayTween(PanelInteractionTweenGruop.Entering);
            }
        }

        private void TutorialEnd(SubSceneTutorialEvent e)
        {
            _subSceneTutorial.Event.RemoveListener(SubSceneTutorialEventType.INTERACTION_END, TutorialEnd);
        }

        private void SetPanelEnd()
        {
            if (null == _panelInteraction)
            {
                Log.Warn("panel is null");
                return;
            }

            // The end state shows the panel with a zero countdown and runs EndTouch, so the
            // leaving tween plays and only result confirmation remains.
            _panelInteraction.Event.AddListener(PanelInteractionEventType.RESULT_OK, ResultConfirm);

            _panelInteraction.gameObject.SetActive(true);
            _panelInteraction.SetCountDown(0);
            EndTouch();
        }

        private void SetItemButton()
        {
            // Returns before the server info has built _iaData.
            if (null == _iaData)
            {
                return;
            }

            var idList = _iaData.GetItemList();
            var countList = new List<int>();
            int count = 0;

            // The count list lines up with the id list by index, one backpack count per item.
            for (int i = 0; i < idList.Count; i++)
            {
                count = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(idList[i]);
                countList.Add(count);
            }

            _panelInteraction.SetItemButton(idList);
            _panelInteraction.SetItemCount(countList);
        }

        #endregion

        #region Assets Loading

        private IEnumerator LoadAssets()
        {
            // Runs the server request, model, music and voice loads together. Progress is mirrored
            // from the aggregator every frame until all finish.
            var aggregator = new CoroutineAggregator();
            
            aggregator.AddCoroutine(SendRPC(), 0);
            aggregator.AddCoroutine(LoadCharAvg(), 1);
            aggregator.AddCoroutine(LoadAudioBgm(), 1);
            // LoadAudioVoice reads _iaData, which only SendRPC assigns, so it needs SendRPC to
            // have completed first.
            aggregator.AddCoroutine(LoadAudioVoice(), 1);

            // Loads and switches to the panel only when OnSceneSwitched has not already found it.
            if (null == _panelInteraction)
            {
                aggregator.AddCoroutine(SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_interaction", _centerAnchor), 1);
            }

            var all = aggregator.ExecuteAll();

            while (all.MoveNext())
            {
                Progress = aggregator.Progress;
                yield return null;
            }

            Progress = aggregator.Progress;
        }
        
        private IEnumerator SendRPC()
        {
            List<AsyncOpBase> rpcReqs = new List<AsyncOpBase>();
            rpcReqs.Add(SingletonBase<Player>.Instance.PlayerInteraction.SendInfoReq());

            // Waits for every request first, then checks them in order. The first timeout or error
            // shows a message, returns to the start screen and leaves _iaData unset.
            for (int i = 0; i < rpcReqs.Count; i++)
            {
                while (!rpcReqs[i].IsDone)
                {
                    yield return null;
                }
            }

            for (int i = 0; i < rpcReqs.Count; i++)
            {
                if (rpcReqs[i].TimeOut)
                {
                    SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                    yield break;
                }

                if (null != rpcReqs[i].Error)
                {
                    Log.Error("Failed to send RPC request: {0} {1}", rpcReqs[i].Error.ToString(), i);
                    SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
                    yield break;
                }
            }

            // Built only after a successful reply. It and the focus list both use the character id
            // from that reply.
            _iaData = new InteractionData(SingletonBase<Player>.Instance.PlayerInteraction.CharId);
            LoadFocusData(SingletonBase<Player>.Instance.PlayerInteraction.CharId);
        }

        private IEnumerator LoadCharAvg()
        {
            int charId = SingletonBase<Player>.Instance.PlayerInteraction.CharId;
            CharacterDesignData charData = _charTable.GetDesignData(charId);

            if (null == charData)
            {
                yield break;
            }

            ClothDesignData clothesData;

            // When the interaction is with the player's own character, the player's current
            // clothes are used. Otherwise the default clothes item is resolved through its
            // foreignId to a cloth entry.
            if (SingletonBase<Player>.Instance.PlayerInteraction.CharId == SingletonBase<Player>.Instance.PlayerCommonInfo.CharId)
            {
                clothesData = _clothesTable.GetDesignData(SingletonBase<Player>.Instance.PlayerCommonInfo.ClothesId);
            }
            else
            {
                int itemId = charData.avgdefaultClothes;
                int clothesId = _itemTable.GetDesignData(itemId).foreignId;
                clothesData = _clothesTable.GetDesignData(clothesId);
            }

            if (null == clothesData)
            {
                yield break;
            }
            _hasSkirt = clothesData.skirt;
                
            // Part and controller names come from the model name: a model "m" gives "m_00000_body"
            // and "m_controller_00".
            var builder = new CharBuilder(CharType.Avg, charData.avgModelName);
            builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", charData.avgModelName));
            builder.AddPartToBuild(CharPartType.Body, clothesData.model);
            builder.AddPartToBuild(CharPartType.Face, charData.avgFace);
            builder.AddPartToBuild(CharPartType.Hair, charData.avgHair);
            builder.SetAnimCtrller(string.Format("{0}_controller_00", charData.avgModelName));

            var req = builder.Build();

            while (!req.IsDone)
            {
                yield return null;
            }

            // On a build error the character fields stay null. The reaction and look-at code that
            // relies on them is then never set up.
            if (null != req.CharException)
            {
                Log.Error("{0}", req.CharException.ToString());
            }
            else
            {
                _charCtrller = req.CharCtrl;
                
                _charCtrller.transform.parent = _modelPos;
                _charCtrller.transform.position = _modelPos.position;
                _charCtrller.transform.rotation = _modelPos.rotation;

                // The look-at, reaction and skirt controllers are added to the built model, and
                // their cameras are set here.
                _lookAtCtrller = _charCtrller.gameObject.AddComponent<LookAtController>();
                _lookAtCtrller.mode = LookAtController.Mode.Vertical;

                _reactionCtrller = _charCtrller.gameObject.AddComponent<ReactionController>();
                
                if (_modelCamera != null)
                {
                    _reactionCtrller.SetCamera(_modelCamera);
                    _lookAtCtrller.SetCamera(_modelCamera);
                }

                //set clothes
                _charCtrller.AlterMainMaterial(CharPartType.Body, clothesData.cloth, true);

                var boneSkirt = _charCtrller.ColliderSkirt != null ? _charCtrller.ColliderSkirt.transform : null;

                // The skirt controller is added only when the clothes have a skirt and the model
                // has a skirt collider. It starts disabled until StartTouch.
                if (boneSkirt != null && _hasSkirt)
                {
                    _skirtCtrller = boneSkirt.gameObject.AddComponent<SkirtController>();
                    _skirtCtrller.SetCurve(_skirtCurve);
                    _skirtCtrller.skirtEnable = false;
                    _skirtCtrller.SetCamera(_modelCamera);
                }

                // Only the model's direct children get the anchor's layer.
                foreach (Transform child in _charCtrller.transform)
                {
                    child.gameObject.layer = _modelPos.gameObject.layer;
                }
            }
        }

        private IEnumerator LoadAudioBgm()
        {
            // Looks up the music for the "interaction" scene. A missing entry skips the music
            // without error.
            SceneBgmDesignData sceneBgmData = _sceneBgmTable["interaction"];

            if (null == sceneBgmData)
            {
                yield break;
            }
            
            var bgmData = _bgmTable.GetDesignData(sceneBgmData.bgmId);

            if (null == bgmData)
            {
                yield break;
            }
            
            var builder = new AudioBuilder(AudioType.Bgm);
            builder.AddClipToBuild(bgmData.bgm);

            var req = builder.Build();

            while (!req.IsDone)
            {
                yield return null;
            }

            if (null != req.AudioException)
            {
                Log.Error("{0}", req.AudioException.ToString());
            }
            else
            {
                // The track loops until the audio controller is cleaned up elsewhere.
                req.AudioCtrl.Play(bgmData.bgm);
                req.AudioCtrl.audio.playOnAwake = true;
                req.AudioCtrl.audio.loop = true;
            }
        }

        private IEnumerator LoadAudioVoice()
        {
            var idList = _iaData.GetVoiceIdList();
            var builder = new AudioBuilder(AudioType.Voice);

            for (int i = 0; i < idList.Count; i++)
            {
                var data = _voiceTable.GetDesignData(idList[i]);

                // Several voice ids can share one clip, so each clip name is added only once.
                if (!builder.HasClipToBuild(data.voice))
                {
                    builder.AddClipToBuild(data.voice);
                }
            }

            var req = builder.Build();

            while (!req.IsDone)
            {
                yield return null;
            }

            if (null != req.AudioException)
            {
                Log.Error("{0}", req.AudioException.ToString());
            }
            else
            {
                _voiceCtrller = req.AudioCtrl;
            }
        }

        private IEnumerator LoadFxParticle()
        {
            var builder = new FxBuilder("fx_wave_02_hit");
            var req = builder.Build();

            while (!req.IsDone)
            {
                yield return null;
            }

            if (null != req.FxException)
            {
                Log.Error("{0}", req.FxException.ToString());
            }
            else
            {
                // The original effect stays for the skirt, and five clones are made for the other
                // colliders.
                _fxCtrller = req.FxCtrl;
                _fxList = new List<FxCtrl>();

                for (int i = 0; i < 5; i++)
                {
                    FxCtrl clone = CtrlBase.Clone(_fxCtrller) as FxCtrl;
                    _fxList.Add(clone);
                }
            }
        }

        #endregion

        #region Design Table

        private void GetDesign()
        {
            _charTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            _clothesTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            _itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            _voiceTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<VoiceDesignTable>();
            _sceneBgmTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SceneBgmDesignTable>();
            _bgmTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BgmDesignTable>();
            // Reading the tables counts for 0.2 of scene progress, before LoadAssets takes over
            // Progress.
            Progress += 0.2f;
        }

        private void LoadFocusData(int charId)
        {
            var table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IACameraDesignTable>();
            _focusData = new List<IACameraDesignData>();
            // Scans every camera entry and keeps those for this character, in table order.
            var all = table.GetAllID();
            for (int i = 0; i < all.Length; i++)
            {
                var data = table.GetDesignData(all[i]);
                if (data.charId == charId)
                {
                    _focusData.Add(data);
                }
            }
        }

        #endregion

        private IEnumerator WaitInteractionRpcReq(InteractionRpcReq req)
        {
            // A null request returns at once. Only a timeout is handled here, by returning to the
            // start screen; other outcomes are left to the caller.
            if (null == req)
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
