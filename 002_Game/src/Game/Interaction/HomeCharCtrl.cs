/*
 * Drives the home-screen character. It polls touches on the model and turns a short tap into a
 * click (1) or a drag into a slide (2), and the reaction's outcome depends on the player's
 * relationship value. It plays face expressions and voice lines taken from design tables. Call
 * SetCharCtrl before any touch or animation request, because reactions go through that model's
 * ReactionController and LookAtController. PlayCharAnimation plays scripted shows and sends
 * dialogue through Event, and ChangeClothes may rebuild the whole model and add both controllers
 * again. Touch reactions and shows share _isPlaying and timers that block each other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Audio;
using Game.Core.Form;
using Game.Core.Event;
using Game.Core.Model.Character;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play;
using Game.Play.Attrs;

namespace Game.Interaction
{
    public class HomeCharCtrl : MonoBehaviour {
        /// <summary>
        /// Created in Awake and dropped in OnDestroy. PlayCharAnimation dispatches event id 1 with
        /// the dialogue row's text as the HomeCharEvent value.
        /// </summary>
        public EventDispatcher<HomeCharEvent> Event { get; private set; }
        
        [SerializeField]
        private TweenPosition _modelTween;

        /// <summary>
        /// Set to this object's own transform on enable. MoveModel tweens from its local position,
        /// and rebuilt models are parented and aligned to it.
        /// </summary>
        private Transform _modelPos;
        private CharCtrl _charCtrl;
        private ReactionController _reactionCtrl;
        private LookAtController _lookAtCtrl;

        private AudioCtrl _voiceCtrl;

        private CharShowData _charShowData;
        /// <summary>
        /// True while a show that dispatched dialogue is running. It blocks both touch input and
        /// further PlayCharAnimation calls until AnimateCoolDown clears it.
        /// </summary>
        private bool _isPlaying = false;
        
        private InteractionData _iaData;
        private bool _canTouch;
        private bool _touchInCD = false;
        /// <summary>
        /// Together with _touchTime, this records the press being tracked, so a later release or
        /// drag can be classed by how long after the press it happens.
        /// </summary>
        private bool _touchDown;
        private float _touchTime;

        /// <summary>
        /// Touch kind passed to InteractionData: 1 for a click, 2 for a slide.
        /// </summary>
        private int _curTouchType;

        private float _animateCoolDown = 5f;
        private float _touchCoolDown = 2f;

        private void Awake() {
            Event = new EventDispatcher<HomeCharEvent>();
        }

        private void Start() {
            _charShowData = new CharShowData();
            // Both tables are keyed by the character id read at Start, and nothing here reloads
            // them afterwards.
            _charShowData.LoadCharShowTable(SingletonBase<Player>.Instance.PlayerCommonInfo.CharId);
            _iaData = new InteractionData(SingletonBase<Player>.Instance.PlayerCommonInfo.CharId);
        }

        private void OnEnable() {
            _modelPos = gameObject.transform;
        }

        private void Update() {
            if (_canTouch) {
                // Input is polled only while CanTouch is true. PlayReaction sets it false and
                // nothing in this class sets it back, so the owner must enable it again.
                CheckInput();
            }
        }

        private void OnDisable() {
            _voiceCtrl = null;
        }

        private void OnDestroy() {
            Event = null;
        }

        public void SetCharCtrl(CharCtrl charCtrl) {
            _charCtrl = charCtrl;
            // Both components must already be on the model object, because touch reactions,
            // expressions and the cooldown go through them.
            _reactionCtrl = charCtrl.gameObject.GetComponent<ReactionController>();
            _lookAtCtrl = charCtrl.gameObject.GetComponent<LookAtController>();
        }

        public bool CanTouch {
            get { return _canTouch; }
            set {
                _canTouch = value;
            }
        }

        private void CheckInput() {
            // No new gesture is read during a reaction cooldown or a dialogue show.
            if (_touchInCD || _isPlaying) {
                return;
            }

            // Still holding: once 0.2 s have passed since the press, a frame where the first touch
            // moves more than 0.5 pixels counts as a slide. _touchDown stays set, but a slide that
            // hits a body part starts the cooldown that stops further checks.
            if (_touchDown && GameInputHelper.IsKeepingTouch()) {
                if (Time.time - _touchTime >= 0.2f) {
                    float moveMagnitude = Input.GetTouch(0).deltaPosition.magnitude;
                    if (moveMagnitude > 0.5f) {
                        _curTouchType = 2;
                        PlayReaction();
                    }
                }
            }
            else if (_touchDown && !GameInputHelper.IsKeepingTouch()) {
                // Released: a press shorter than 0.2 s is a click, and a longer press that never
                // slid does nothing. Example: down at 3.00 s and up at 3.15 s gives a click.
                _touchDown = false;

                if (Time.time - _touchTime < 0.2f) {
                    _curTouchType = 1;
                    PlayReaction();
                }
            }

            // Checked last, so a press that begins this frame takes its time now and is classified
            // only from the next frame on.
            if (GameInputHelper.IsTouchDown()) {
                _touchDown = true;
                _touchTime = Time.time;
            }
        }

        private void PlayReaction() {
            // Part code from the ray test under the finger; 0 means no body part was hit and
            // nothing happens.
            int part = _reactionCtrl.CollisionDetect();

            if (part != 0) {
                // Item 0 is the only interaction item used here. Relationship 30 against threshold
                // 50 picks the failed expression and voice, while 50 or more picks the success
                // ones.
                int charIa = SingletonBase<Player>.Instance.PlayerCommonInfo.Relationship;
                int threshold = _iaData.GetThreshold(0, part, _curTouchType);
                bool success = charIa >= threshold ? true : false;

                int expression = _iaData.GetExpression(0, part, _curTouchType, success);
                int voice = _iaData.GetVoice(0, part, _curTouchType, success);
                PlayExpression(expression);
                StartCoroutine(PlayVoice(voice));
                // Gaze following is zeroed and switched off so it does not mix with the reaction;
                // TouchCoolDown turns it back on.
                _lookAtCtrl.Reset();
                _lookAtCtrl.enabled = false;

                _touchInCD = true;
                CanTouch = false;
                StartCoroutine(TouchCoolDown());
            }
        }

        /// <summary>
        /// After 2 s, expression 9 plays unless the finger is still down. After another 0.1 s,
        /// input cooldown ends and gaze following resumes.
        /// </summary>
        private IEnumerator TouchCoolDown() {
            yield return new WaitForSeconds(_touchCoolDown);
            if (!GameInputHelper.IsKeepingTouch()) {
                PlayExpression(9);
            }
            yield return new WaitForSeconds(0.1f);
            _touchInCD = false;
            _lookAtCtrl.Reset();
            _lookAtCtrl.enabled = true;
        }

        /// <summary>
        /// Returns false when a show is already running or no show data matches the type,
        /// relationship and fatigue. Otherwise it returns true, even if no dialogue row was found.
        /// </summary>
        public bool PlayCharAnimation(int type) {
            if (_isPlaying) {
                return false;
            }

            int fatigue = SingletonBase<Player>.Instance.PlayerAttrs.GetBasicAttr(BasicAttrType.Fatigue);
            int relationship = SingletonBase<Player>.Instance.PlayerCommonInfo.Relationship;
            Dictionary<string, int> showData = _charShowData.GetShowData(type, relationship, fatigue);
            bool hasDialogue = false;
            if (showData != null) {
                // Face, voice and dialogue are each optional; a missing key or a value of 0 skips
                // that part.
                if (showData.ContainsKey("face") && showData["face"] != 0) {
                    PlayExpression(showData["face"]);
                }
                if (showData.ContainsKey("voice") && showData["voice"] != 0) {
                    StartCoroutine(PlayVoice(showData["voice"]));
                }
                if (showData.ContainsKey("dialogue") && showData["dialogue"] != 0) {
                    DialogueDesignTable dialogueTable = 
                            SingletonBase<DesignTableManager>.Instance.GetDesignTable<DialogueDesignTable>();
                    DialogueDesignData dialogueData = dialogueTable.GetDesignData(showData["dialogue"]);
                    if (dialogueData != null) {
                        hasDialogue = true;
                        Event.Dispatch(1, new HomeCharEvent(dialogueData.dialogue));
                    }
                }

                // Only a show with dialogue blocks input and later shows. A face-only or
                // voice-only show leaves _isPlaying false, though AnimateCoolDown still runs.
                if (hasDialogue) {
                    _isPlaying = true;
                }
                
                StartCoroutine(AnimateCoolDown(_animateCoolDown));
            }
            else {
                TitanUtil.Log.Warn("show data is null. type: {0}", type);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unknown expression ids are ignored, so ReactionController only ever receives ids that
        /// exist in the expression table.
        /// </summary>
        private void PlayExpression(int emoteId) {
            ExpressionDesignTable expressionTable = 
                        SingletonBase<DesignTableManager>.Instance.GetDesignTable<ExpressionDesignTable>();
            ExpressionDesignData expressionData = expressionTable.GetDesignData(emoteId);
            if (expressionData == null) {
                return;
            }

            _reactionCtrl.Reaction(expressionData.id);
        }

        /// <summary>
        /// Builds the voice clip asynchronously and polls once per frame until the request
        /// finishes.
        /// </summary>
        private IEnumerator PlayVoice(int voiceId) {
            VoiceDesignTable voiceTable = 
                        SingletonBase<DesignTableManager>.Instance.GetDesignTable<VoiceDesignTable>();
            VoiceDesignData voiceData = voiceTable.GetDesignData(voiceId);
            if (voiceData == null) {
                yield break;
            }

            AudioBuilder builder = new AudioBuilder(AudioType.Voice);
            builder.AddClipToBuild(voiceData.voice);
            BuildAudioRequest req = builder.Build();

            while (!req.IsDone) {
                yield return null;
            }

            if (req.AudioException != null) {
                TitanUtil.Log.Error("{0}", req.AudioException.ToString());
            }
            else {
                req.AudioCtrl.Play(voiceData.voice);
                req.AudioCtrl.audio.playOnAwake = true;
                
                // The previous voice object is destroyed after the new one starts, so one voice
                // object is kept at a time.
                if (_voiceCtrl != null) {
                    Destroy(_voiceCtrl.gameObject);
                }
                
                _voiceCtrl = req.AudioCtrl;
            }
        }

        /// <summary>
        /// After the delay it ends the show and plays expression 9, but only if the finger is up
        /// and the model is active.
        /// </summary>
        private IEnumerator AnimateCoolDown(float cdTime) {
            yield return new WaitForSeconds(cdTime);
            _isPlaying = false;
            if (!GameInputHelper.IsKeepingTouch() && _charCtrl.gameObject.activeSelf) {
                PlayExpression(9);
            }
        }

        public void SetModelActive(bool b) {
            _charCtrl.gameObject.SetActive(b);
        }

        /// <summary>
        /// Tweens this object from its current local position to pos's local position, restarting
        /// from the beginning on each call. Nothing happens without a model or a target.
        /// </summary>
        public void MoveModel(Transform pos) {
            if (_modelTween == null) {
                TitanUtil.Log.Warn("model tween is null.");
                return;
            }

            if (_charCtrl != null && pos != null) {
                _modelTween.from = _modelPos.localPosition;
                _modelTween.to = pos.localPosition;
                _modelTween.ResetToBeginning();
                _modelTween.PlayForward();
            }
        }

        public void ChangeClothes(int charId, int clothesId) {
            StartCoroutine(StartChangeClothes(charId, clothesId));
        }

        /// <summary>
        /// If the outfit uses the same body model as the current one, only the material changes;
        /// otherwise the model is destroyed and rebuilt first.
        /// </summary>
        private IEnumerator StartChangeClothes(int charId, int clothesId) {
            CharacterDesignTable charTable = 
                            SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            ClothDesignTable clothesTable = 
                            SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            CharacterDesignData charData = charTable.GetDesignData(charId);
            ClothDesignData clothesData = clothesTable.GetDesignData(clothesId);

            // 在不同衣服之间切换
            bool isDiffCloth = _charCtrl.GetPartName(CharPartType.Body) != clothesData.model;
            if (isDiffCloth) {
                Destroy(_charCtrl.gameObject);
                CharBuilder builder = BuildCharAvg(charData, clothesData);
                // The build is asynchronous, and _charCtrl refers to the destroyed object until
                // the request completes.
                BuildCharRequest req = builder.Build();

                while (!req.IsDone) {
                    yield return null;
                }

                if (req.CharException != null) {
                    TitanUtil.Log.Error("{0}", req.CharException.ToString());
                }
                else {
                    // The look-at and reaction controllers are added fresh below without a camera.
                    // LookAtController therefore keeps a zero center offset, and
                    // ReactionController falls back to Camera.main.
                    _charCtrl = req.CharCtrl;
                    _charCtrl.transform.parent = _modelPos;
                    _charCtrl.transform.position = _modelPos.position;
                    _charCtrl.transform.rotation = _modelPos.rotation;
                    
                    // 添加人物视线控制器
                    _lookAtCtrl = _charCtrl.gameObject.AddComponent<LookAtController>();
                    
                    // 添加人物触摸交互控制器
                    _reactionCtrl = _charCtrl.gameObject.AddComponent<ReactionController>();
                    
                    // Copies the anchor's layer to the model's direct children only; deeper
                    // descendants keep their own layer.
                    foreach (Transform tran in _charCtrl.transform) {
                        tran.gameObject.layer = _modelPos.gameObject.layer;
                    }
                }
            }

            // 切换衣服
            _charCtrl.gameObject.SetActive(true);
            // Runs on both paths. cloth names a material for the body part, which is skipped when
            // already applied or not available.
            SetMatirial(_charCtrl, CharPartType.Body, clothesData.cloth);
        }

        private void SetMatirial(CharCtrl ctrller, CharPartType part, string name) {
            if (ctrller.GetMainMaterialName(part) == name
                || !ctrller.HasMaterialToAlter(part, name)) {
                return;
            }

            ctrller.AlterMainMaterial(part, name, true);
        }

        /// <summary>
        /// A model named M gets base part M_00000_body and animator controller M_controller_00.
        /// Body, face and hair come from the design rows.
        /// </summary>
        private CharBuilder BuildCharAvg(CharacterDesignData charData, ClothDesignData clothesData) {
            CharBuilder builder = new CharBuilder(CharType.Avg, charData.avgModelName);
            builder.AddPartToBuild(CharPartType.Base, charData.avgModelName + "_00000_body");
            builder.AddPartToBuild(CharPartType.Body, clothesData.model);
            builder.AddPartToBuild(CharPartType.Face, charData.avgFace);
            builder.AddPartToBuild(CharPartType.Hair, charData.avgHair);
            builder.SetAnimCtrller(charData.avgModelName + "_controller_00");
            return builder;
        }
    }

    /// <summary>
    /// Event payload holding one untyped value. The dialogue event carries the dialogue field of a
    /// dialogue row.
    /// </summary>
    public sealed class HomeCharEvent : EventBase {
        private object _value;

        public HomeCharEvent() {
        }

        public HomeCharEvent(object value) {
            _value = value;
        }

        public object Value {
            get { return _value; }
        }
    }
}
