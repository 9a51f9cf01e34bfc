/*
 * Drives a step-by-step tutorial overlay. Enabling starts a coroutine that loads the tutorial
 * panel, wires its click and model callbacks, builds a character model once and then restores the
 * saved step from ClientPrefs. DoSpecificTutorial jumps to a requested step and DoNextTutorial
 * advances by one; both end in DoTutorial, which retries every 0.3 seconds until the coroutine has
 * set _ready. DoTutorial shows the panel for the current step, forces full scale for a group of
 * steps and saves the step number, so the saved value follows _step.
 */
using System.Collections;

using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using Game.Core.Scene;
using Game.Gui.Component;
using Game.Gui.Panel;

using TitanUtil;

using UnityEngine;

namespace Game.Scene.SubScene
{
    public class SubSceneTutorial : SceneBase
    {
        // layout
        private UIAnchor _anchor;
        /// <summary>
        /// Compared by its integer value throughout, so the order of the TutorialStep members is
        /// the order of the tutorial.
        /// </summary>
        private TutorialStep _step;

        // model
        private CharCtrl _charCtrl;

        private bool _ready;

        /// <summary>
        /// Set once DoTutorial has forced the panel to full scale; the next step outside that group
        /// turns AdjustPanelScale back on.
        /// </summary>
        private bool _adjusted;

        public UIAnchor PanelAnchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        public EventDispatcher<SubSceneTutorialEvent> Event { get; private set; }

        public bool IsTutorialReady
        {
            get { return _ready; }
        }

        public void DoSpecificTutorial(TutorialStep step)
        {
            // Once the current step has reached SelectCharCard or beyond, any request only hides
            // this scene.
            if ((int) _step >= (int) TutorialStep.SelectCharCard)
            {
                SetActive(false);
                return;
            }

            // A restart request from a later step resumes at a checkpoint: past ClickMall and up
            // to ClickShoppingTab it reopens the mall and resumes at ClickShopping, past ItemTips
            // it resumes at ClickMall, and otherwise it starts over at Start.
            if (step == TutorialStep.Start && _step != TutorialStep.Start)
            {
                if ((int)_step > (int)TutorialStep.ClickMall && (int)_step <= (int)TutorialStep.ClickShoppingTab) //to select item step
                {
                    var home = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
                    if (home != null)
                        home.OpenMall();
                    step = TutorialStep.ClickShopping;
                }
                else if ((int)_step > (int)TutorialStep.ItemTips)
                {
                    step = TutorialStep.ClickMall;
                }
            }else if ((step == TutorialStep.SelectCharCard) && ((int)step >= (int)TutorialStep.InteractionFirstStep))
            {
                step = TutorialStep.SelectCharCard;
            }
            // 如果当前状态比需要跳转的状态更进步
            else if ((int) step < (int) _step)
                return;

            // Requests for an earlier step, other than Start, have already returned above.
            _step = step;
            DoTutorial();
        }

        public void DoNextTutorial()
        {
            // BattleEnd and InteractionFifthStep close their sequences: the panel is hidden
            // instead of advancing, and only InteractionFifthStep dispatches the value 1 to
            // listeners.
            if (_step == TutorialStep.BattleEnd ||
                _step == TutorialStep.InteractionFifthStep)
            {
                var panel = SingletonBase<PanelManager>.Instance.GetPanel<Game.Gui.Panel.PanelTutorail>("panel_tutorial");

                panel.SetActive(false);

                if (_step == TutorialStep.InteractionFifthStep)
                {
                    Event.Dispatch(1);
                }
                return;
            }

            // Advances to the next enum value, so the steps must be numbered consecutively.
            _step = _step + 1;

            DoTutorial();
        }

        protected override void OnSceneAwake()
        {
            _ready = false;
            _adjusted = false;
            SceneName = "tutorial";
            Event = new EventDispatcher<SubSceneTutorialEvent>();
        }

        protected override void OnSceneStart()
        {
            
        }

        protected override void OnSceneUpdate()
        {
            
        }

        protected override void OnSceneEnabled()
        {
            // Setup is asynchronous, and _ready stays false until the coroutine finishes.
            StartCoroutine(PreDoWhenEnable());
        }

        protected override void OnSceneDisabled()
        {
            PanelTutorail panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelTutorail>("panel_tutorial");
            if (panel != null)
                panel.SetActive(false);

        }

        protected override void OnSceneDestroy()
        {
            
        }

        private void DoTutorial()
        {
            if (!_ready)
            {
                // Invoke by name calls this method again after 0.3 seconds, repeating until _ready
                // is set; the retry uses whatever _step holds by then.
                Invoke("DoTutorial", 0.3f);
                return;
            }

            var type = (int) _step;
            GameObject cloneCharGo = null;
            
            // The character goes to the panel for every step except the two EventTipShow steps,
            // which get null.
            if (_charCtrl != null && _step != TutorialStep.EventTipShow && _step != TutorialStep.EventTipShow2)
                cloneCharGo = _charCtrl.gameObject;

            var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelTutorail>("panel_tutorial");

            // The panel is activated only when OpenStepGameObject returns true.
            if (panel.OpenStepGameObject(type, cloneCharGo))
            {
                panel.SetActive(true);
            }

            // These steps need full scale: any axis below 1 is reset to 1 and _adjusted remembers
            // it, so the first later step outside this group enables AdjustPanelScale again.
            if (_step == TutorialStep.BattleStart || 
                _step == TutorialStep.ClickAttackBody ||
                _step == TutorialStep.BattleEnd || 
                _step == TutorialStep.ClickMapIcon ||
                _step == TutorialStep.GachaStart ||
                _step == TutorialStep.GachaControl ||
                _step == TutorialStep.GachaEnd
                )
            {
                 if (panel.transform.localScale.x < 1f || panel.transform.localScale.y < 1f ||
                            panel.transform.localScale.z < 1f)
                {
                    panel.transform.localScale = new Vector3(1f, 1f, 1f);
                    _adjusted = true;
                }
            }
            else if (_adjusted)
            {
                Game.Gui.Component.AdjustPanelScale adjust = panel.gameObject.GetComponent<AdjustPanelScale>();
                adjust.enabled = true;
            }

            // Saved for every step shown, so the next PreDoWhenEnable resumes from it.
            ClientPrefs.TutorialStep = type;
        }

        void OnClickPanelTutorailScreen()
        {
            DoNextTutorial();
        }

        /// <summary>
        /// Hides the home scene's own character while the tutorial model is active and shows it
        /// again when it is not; outside the home scene it does nothing.
        /// </summary>
        private void OnTutorailModelActive(bool active)
        {
            var home = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;

            if (home == null)
                return;

            var charCtrl = home.GetCharCtrl();

            if (charCtrl == null)
                return;

            charCtrl.gameObject.SetActive(!active);

        }

        #region Coroutine

        /// <summary>
        /// 若不加载panel则会发生多个UIRoot冲突的bug
        /// </summary> 
        private IEnumerator PreDoWhenEnable()
        {
            var panelReq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_tutorial", _anchor.transform);

            while (!panelReq.IsDone) yield return null;

            var panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelTutorail>("panel_tutorial");


            // Callbacks are assigned only when empty, so enabling again does not replace them.
            if (panel.onClickToNextStep == null)
                panel.onClickToNextStep = OnClickPanelTutorailScreen;

            if ( panel.onModelActive == null )
                panel.onModelActive = OnTutorailModelActive;

            // The model is built once and kept as a child of this object for later enables; a
            // build error is logged and the steps then run without a character.
            if (_charCtrl == null)
            {
                var builder = new CharBuilder(CharType.Avg, "ren");
                builder.AddPartToBuild(CharPartType.Base, "ren_00000_body");
                builder.AddPartToBuild(CharPartType.Body, "ren_00000_body");
                builder.AddPartToBuild(CharPartType.Face, "ren_ren01_face");
                builder.SetAnimCtrller("ren_controller_00");

                var req = builder.Build();

                while (!req.IsDone) yield return null;

                if (req.CharException == null)
                {
                    _charCtrl = req.CharCtrl;
                    transform.AddChild(_charCtrl.gameObject);
                    _charCtrl.gameObject.SetActive(true);
                }
                else
                {
                    Log.Error("{0}", req.CharException);
                }
            }

            // Progress is increased rather than set. Reading _step from ClientPrefs here replaces
            // any step chosen before setup finished, so a pending DoTutorial retry shows the saved
            // step.
            Progress += 1;
            _ready = true;
            _step = (TutorialStep)ClientPrefs.TutorialStep;
        }

        #endregion
    }
}
