/*
 * Shows one tutorial step at a time, taken from this panel's children. OnPanelAwake indexes each
 * child whose name is "step_" followed by a number under that number, if it has a
 * TutorialStepComponent. It also hides those children. OpenStepGameObject hides the step that was
 * shown before, points the new step's UIAnchors at the main UI camera and activates it. It then
 * attaches an optional model and reports through onModelActive whether one was attached. For
 * screen-type steps, clicks on the step's BoxColliders raise onClickToNextStep. OpenStepGameObject
 * depends on the dictionary built in OnPanelAwake.
 */
using System.Collections.Generic;
using UnityEngine;
using TitanUtil;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Scene;
using Game.Core.Gui;
using Game.Core.Gui.Panel;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Gui.Component;

namespace Game.Gui.Panel
{
    public class PanelTutorail : PanelBase
    {
        /// <summary>
        /// Raised when a collider of a screen-type step is clicked; the listener decides which step
        /// comes next.
        /// </summary>
        public delegate void OnClickScreen();
        public OnClickScreen onClickToNextStep;
        public delegate void OnModelActive(bool active);
        public OnModelActive onModelActive;
        /// <summary>
        /// Maps step number to its component. It is filled once in OnPanelAwake, and its keys come
        /// from the children's names.
        /// </summary>
        Dictionary<int, TutorialStepComponent> _stepComponents;
        /// <summary>
        /// Remembers the step being shown, so the next OpenStepGameObject call can hide it first.
        /// </summary>
        GameObject _activeStepGo;
        public PanelTutorail()
        {
        }

        /// <summary>
        /// The previous step is hidden before the lookup, so an unknown step returns false and
        /// leaves no step visible.
        /// </summary>
        public bool OpenStepGameObject(int step, GameObject model = null)
        {
            if (_activeStepGo != null)
                _activeStepGo.SetActive(false);
            if(_stepComponents.ContainsKey(step))
            {
                //set camera
                UIAnchor[] uiAnchors = _stepComponents[step].GetComponentsInChildren<UIAnchor>(true);
                // Each anchor is pointed at the camera tagged UIMainCam, so the step lays out
                // against the main UI view.
                if(uiAnchors != null && uiAnchors.Length > 0)
                {
                    GameObject mainui = GameObject.FindGameObjectWithTag("UIMainCam");
                    Camera cam = mainui.GetComponent<Camera>();
                    if(cam != null)
                    {
                        for(int i=0; i<uiAnchors.Length;i++)
                        {
                            uiAnchors[i].uiCamera = cam;
                        }
                    }
                }

                _stepComponents[step].gameObject.SetActive(true);
                _activeStepGo = _stepComponents[step].gameObject;
                if(_stepComponents[step].Type == DoNextStepType.Screen)
                {
                    //全螢幕點擊, 找child, BoxCollider畫吃點擊事件,放下一步
                    BoxCollider[] boxCollider = _activeStepGo.GetComponentsInChildren<BoxCollider>(true);
                    // Inactive colliders are included. Each onClick is assigned rather than added
                    // to, so reopening a step does not stack handlers.
                    for(int i=0;i<boxCollider.Length;i++)
                    {
                        UJUIEventListener.Get(boxCollider[i].gameObject).onClick = OnClickTutorailScreen;
                    }
                }
                // The model becomes a child of the step's ModelParent and is turned 180 degrees
                // about Y. With no model or no ModelParent, onModelActive receives false.
                if(model != null && _stepComponents[step].ModelParent != null)
                {
                    _stepComponents[step].ModelParent.AddChild(model);
                    model.transform.localEulerAngles = new Vector3(0, 180, 0);

                    if(onModelActive != null)
                    {
                        onModelActive(true);
                    }
                }
                else
                {
                    if(onModelActive != null)
                    {
                        onModelActive(false);
                    }
                }
                return true;
            }
            return false;
        }

        protected override void OnPanelAwake()
        {
            _stepComponents = new Dictionary<int, TutorialStepComponent>();
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                child.gameObject.SetActive(true);
                // Splitting on "step_" and dropping empty entries turns "step_3" into {"3"}. A
                // name without the prefix, such as "bg", stays whole, fails TryParse and is simply
                // hidden.
                string[] arraySplit = child.name.Split(new string[] { "step_" }, System.StringSplitOptions.RemoveEmptyEntries);
                int step = 0;
                if (int.TryParse(arraySplit[0], out step))
                {
                    TutorialStepComponent component = child.gameObject.GetComponent<TutorialStepComponent>();
                    if (component == null)
                    {
                        Log.Warn("{0} doesn't have TutorialStepComponent.", child.name);
                        // continue skips the SetActive(false) below, so such a child keeps the
                        // active state set above.
                        continue;
                    }
                    // A later child with the same step number replaces the earlier one.
                    _stepComponents[step] = component;
                }
                child.gameObject.SetActive(false);
            }
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
        }

        /// <summary>
        /// Bound as the click handler for screen-type steps. It forwards to onClickToNextStep when
        /// a listener is set.
        /// </summary>
        void OnClickTutorailScreen(GameObject go)
        {
            if (onClickToNextStep != null)
                onClickToNextStep();
        }
    }
}
