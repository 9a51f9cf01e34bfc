/*
 * Plays a breakthrough result screen: a row of stars for the reached level, a built 3D character
 * model, and tweens keyed by group number. SetData lights the stars and hooks the newest star's
 * scale tween; once that tween finishes, a click on the collider plays the Leaving group and
 * removes the model. When tween group 2 finishes, the panel hides itself and either dispatches
 * EVENT_LEAVE_FINISHED at once or, at max level, first shows a notice whose click sends it.
 * SetSDModel builds the model asynchronously and CbBuildChar places it under _sdModelPos.
 */
using System;
using Game.Core.Event;
using Game.Core.Gui.Panel;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Extension;
using Game.Core.Model.Character;
using Game.Common;
using Game.Form.Row;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Gui.Panel
{
    public class PanelBreakThrough : PanelBase
    {
        public EventDispatcher<PanelBreakThroughEvent> Event
        {
            get;
            private set;
        }

        [SerializeField]
        private GameObject[] _stars;

        [SerializeField]
        private Transform _sdModelPos;

        [SerializeField]
        private GameObject _collider;

        /// <summary>
        /// Maps tween group number to the first UIPlayTween found with that group.
        /// </summary>
        private Dictionary<int, UIPlayTween> _tweens;
        private TweenScale[] _starTweenSceles;

        /// <summary>
        /// Becomes true only when the newest star's scale tween finishes; until then, clicks are
        /// ignored.
        /// </summary>
        private bool _playStarDone;
        /// <summary>
        /// Set on the first accepted click so the Leaving tween and the model removal happen once
        /// per enable.
        /// </summary>
        private bool _playLeaving;
        private CharCtrl _charCtrl;
        private bool _isMaxLevel = false;
        private string _itemName = string.Empty;

        /// <summary>
        /// Finds all child play tweens, inactive ones included, and registers a finish callback for
        /// each group.
        /// </summary>
        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelBreakThroughEvent>();
            _collider.GetAddComponent<UJUIEventListener>().onClick = UIOnClick;

            _tweens = new Dictionary<int, UIPlayTween>();
            foreach (UIPlayTween playTween in this.gameObject.GetComponentsInChildren<UIPlayTween>(true))
            {
                // Only the first tween of a group is kept; later ones are logged and get no finish
                // callback.
                if (_tweens.ContainsKey(playTween.tweenGroup))
                {
                    TitanUtil.Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", playTween.tweenGroup);
                    continue;
                }
                playTween.resetOnPlay = true;
                _tweens[playTween.tweenGroup] = playTween;

                // NGUI resolves this delegate by method name, so renaming OnPlayTweenGroupFinished
                // silently stops every finish notification.
                EventDelegate eventDelegate = new EventDelegate(this, "OnPlayTweenGroupFinished");
                // The group number is stored as the callback's argument, which is how
                // OnPlayTweenGroupFinished knows which group ended.
                eventDelegate.parameters[0] = new EventDelegate.Parameter(playTween.tweenGroup);
                EventDelegate.Add(playTween.onFinished, eventDelegate);
            }
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        /// <summary>
        /// Resets the click gating so each showing needs its star tween to finish again.
        /// </summary>
        protected override void OnPanelEnable()
        {
            _playStarDone = false;
            _playLeaving = false;
        }

        /// <summary>
        /// Removes the built model when the panel hides, so a new SetSDModel starts empty.
        /// </summary>
        protected override void OnPanelDisable()
        {
            _sdModelPos.DestroyChildren();
            _charCtrl = null;
        }

        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        /// <summary>
        /// Clears any previous model, then starts an asynchronous build; the model appears only
        /// when CbBuildChar runs.
        /// </summary>
        public void SetSDModel(ClothDesignData clothesData)
        {
            _sdModelPos.DestroyChildren();
            _charCtrl = null;
            var bldr = CreateCharBuilder("sdx",
                                          clothesData.sdModel, clothesData.sdHair, clothesData.sdFace, null);
            bldr.SetBuilderOption(CharBuilderOption.PreservePrototype);
            bldr.Build(CbBuildChar);
        }

        /// <summary>
        /// Shows the first level stars and marks star level-1 as the one that pops. Example with 5
        /// stars and level 3: stars 0 to 2 show, and star 2 scales to 1.2 and calls
        /// PlayStarOnFinished. With level 0, no star gets the callback, so clicks stay ignored.
        /// </summary>
        public void SetData(int level, bool isMaxLevel, string itemName)
        {
            _isMaxLevel = isMaxLevel;
            _itemName = itemName;
            
            // The TweenScale array is rebuilt on every call; stars without a TweenScale are
            // skipped below.
            _starTweenSceles = new TweenScale[ _stars.Length ];
            for( int i = 0; i < _stars.Length; i++ )
            {
                _starTweenSceles[ i ] = _stars[ i ].GetComponent<TweenScale>();
            }

            for (int i = 0; i < _stars.Length; i++)
            {

                if (i < level)
                {
                    _stars[i].SetActive(true);
                }
                else
                {
                    _stars[i].SetActive(false);
                }

                if( _starTweenSceles[ i ] != null )
                {
                    if( i == level - 1 )
                    {
                        _starTweenSceles[ i ].to = new Vector3( 1.2f, 1.2f, 1.2f );
                        // Every other star has the callback removed, so after a second SetData
                        // with a different level only the new top star reports.
                        EventDelegate.Add( _starTweenSceles[ i ].onFinished, PlayStarOnFinished );
                    }
                    else
                    {
                        _starTweenSceles[ i ].to = new Vector3( 1f, 1f, 1f );
                        EventDelegate.Remove( _starTweenSceles[ i ].onFinished, PlayStarOnFinished );
                    }
                }
            }
        }

        /// <summary>
        /// Plays the tween for the enum's integer value, logging a warning when no tween has that
        /// group.
        /// </summary>
        public void PlayTweenGroup(PanelBreakThroughTweenGroup group, bool forward)
        {
            int g = (int)group;
            if (_tweens.ContainsKey(g))
            {
                _tweens[g].Play(forward);
            }
            else
            {
                TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", g);
            }
        }

        /// <summary>
        /// Accepted only after the star pop has finished and before leaving has started.
        /// </summary>
        private void UIOnClick(GameObject go)
        {
            if (_playStarDone && _playLeaving == false)
            {
                _playLeaving = true;
                PlayTweenGroup(PanelBreakThroughTweenGroup.Leaving, true);
                if (_charCtrl != null)
                {
                    GameObject.Destroy(_charCtrl.gameObject);
                }
            }
        }

        /// <summary>
        /// Only group 2 has an effect; any other finished group is ignored.
        /// </summary>
        private void OnPlayTweenGroupFinished(int group)
        {
            if (group == 2)
            {
                this.gameObject.SetActive(false);
                // At max level the notice is shown with the item name, and the leave event waits
                // for NoticeOnClick.
                if (_isMaxLevel)
                {                   
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.ClothesMaxNotice, new Action(NoticeOnClick), _itemName);
                    
                }else
                {
                    Event.Dispatch(PanelBreakThroughEvent.EVENT_LEAVE_FINISHED, new PanelBreakThroughEvent());
                }
            }

        }

        private void NoticeOnClick()
        {
            Event.Dispatch(PanelBreakThroughEvent.EVENT_LEAVE_FINISHED, new PanelBreakThroughEvent());
        }

        private void PlayStarOnFinished()
        {
            _playStarDone = true;
        }

        /// <summary>
        /// Always adds the base part named "{baseName}_00000_body", for example "sdx_00000_body";
        /// body, hair and face are added only when their names are non-empty.
        /// </summary>
        private CharBuilder CreateCharBuilder(string baseName, string bodyName, string hairName, string faceName, RuntimeAnimatorController aniCtrller)
        {
            var builder = new CharBuilder(CharType.Sdx, baseName);
            builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", baseName));

            if (!string.IsNullOrEmpty(bodyName))
            {
                builder.AddPartToBuild(CharPartType.Body, bodyName);
            }
            if (!string.IsNullOrEmpty(hairName))
            {
                builder.AddPartToBuild(CharPartType.Hair, hairName);
            }
            if (!string.IsNullOrEmpty(faceName))
            {
                builder.AddPartToBuild(CharPartType.Face, faceName);
            }
            // When no controller is passed, the fixed controller name is set on the builder.
            if (aniCtrller == null)
            {
                builder.SetAnimCtrller("sdx_controller_selchar");
            }
            return builder;
        }

        /// <summary>
        /// Build callback: on failure charCtrl is null and the exception is logged; on success the
        /// model is tinted, parented and shown.
        /// </summary>
        private void CbBuildChar(CharCtrl charCtrl, CharException charException, params object[] args)
        {

            if (charCtrl == null)
            {
                TitanUtil.Log.Error("{0}", charException);
                return;
            }
            var renderer = charCtrl.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            if (renderer != null)
            {
                // Reading renderer.materials gives this renderer its own material instances, so
                // the _Power value does not change shared materials.
                for(int i = 0; i < renderer.materials.Length; ++i)
                {
                    renderer.materials[i].SetVector("_Power", new Vector4(0.1f, 0, 0, 0));
                }
            }
            _charCtrl = charCtrl;
            // Scale and position are reset after parenting so the model sits exactly at
            // _sdModelPos with its rotation.
            _charCtrl.transform.parent = _sdModelPos;
            _charCtrl.transform.localScale = Vector3.one;
            _charCtrl.transform.localPosition = Vector3.zero;
            _charCtrl.transform.rotation = _sdModelPos.rotation;
            _charCtrl.gameObject.SetActive(true);

            // Only immediate children are moved to the anchor's layer; the root object and deeper
            // descendants keep their layers.
            foreach (Transform t in _charCtrl.transform)
            {
                t.gameObject.layer = _sdModelPos.gameObject.layer;
            }
        }

    }

}
