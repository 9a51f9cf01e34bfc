/*
 * Settings panel with three sliders, for background music, sound effect and voice volume.
 * OnPanelStart loads each slider from AudioSetting and only then subscribes to onChange. Each
 * change writes the slider's value straight back through AudioSetting.SetVolume. The home button
 * plays the exit tween (group 2) and locks key input. When that tween finishes, event 1 is
 * dispatched on Event.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Gui;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Core.Audio;
using Game.Form.Row;
using Game.Form.Table;
using TitanUtil;
using AudioType = Game.Core.Audio.AudioType;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Payload for PanelVolume's dispatches. Only the parameterless constructor is used here, so
    /// Value stays null.
    /// </summary>
    public sealed class PanelVolumeEvent : EventBase
    {
        private object _value;

        public PanelVolumeEvent()
        {
        }

        public PanelVolumeEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get
            {
                return _value;
            }
        }
    }

    public class PanelVolume : PanelBase
    {
        public UIButton homeButton;

		public UISlider bgmProgress;
        public UISlider sfxProgress;
        public UISlider voiceProgress;

        private readonly int tweensPlayEnter = 1;
        private readonly int tweensPlayExit = 2;

        private Dictionary<int, UIPlayTween> _uiTweens;


        public EventDispatcher<PanelVolumeEvent> Event
        {
            get;
            private set;
        }

        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelVolumeEvent>();

            InitUiTweens();
        }

        protected override void OnPanelStart()
        {
            EventDelegate.Add(homeButton.onClick, Home);

            // The sliders are set before their onChange handlers are added, so loading the saved
            // volumes does not write them back.
            bgmProgress.value = AudioSetting.GetVolume(AudioType.Bgm);
            sfxProgress.value = AudioSetting.GetVolume(AudioType.Sfx);
            voiceProgress.value = AudioSetting.GetVolume(AudioType.Voice);

			EventDelegate.Add(bgmProgress.onChange, OnValueChangeBgm);
            EventDelegate.Add(sfxProgress.onChange, OnValueChangeSfx);
            EventDelegate.Add(voiceProgress.onChange, OnValueChangeVoice);
        }



        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
            // Group 1 replays from its start on each enable, because InitUiTweens sets
            // resetOnPlay.
            if(_uiTweens[tweensPlayEnter])
                _uiTweens[tweensPlayEnter].Play(true);
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
        }

        private void InitUiTweens()
        {
            _uiTweens = new Dictionary<int, UIPlayTween>();
            foreach (var tween in this.gameObject.GetComponents<UIPlayTween>())
            {
                if (_uiTweens.ContainsKey(tween.tweenGroup))
                {
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }
                tween.resetOnPlay = true;
                tween.resetIfDisabled = true;
                _uiTweens[tween.tweenGroup] = tween;
            }
            // Registered as not one-shot, so every completion of the exit tween dispatches event
            // 1, not just the first.
            EventDelegate.Add(_uiTweens[tweensPlayExit].onFinished, () =>{
                HomeOnFinished();
            }, false);
        }

        /// <summary>
        /// Home does not dispatch anything itself; the event comes from HomeOnFinished once the
        /// exit tween ends.
        /// </summary>
        public void Home()
        {         
            if (_uiTweens[tweensPlayExit])
                _uiTweens[tweensPlayExit].Play(true);

			SceneGlobal.Instance.InputKey.Lock = true;
        }

        private void HomeOnFinished()
        {
            Event.Dispatch(1, new PanelVolumeEvent());
        }

        /// <summary>
        /// Slider values are passed on unchanged, in UISlider's 0 to 1 range.
        /// </summary>
        private void OnValueChangeBgm()
        {
            AudioSetting.SetVolume(AudioType.Bgm, bgmProgress.value);
        }

        private void OnValueChangeSfx()
        {
            AudioSetting.SetVolume(AudioType.Sfx, sfxProgress.value);
        }

        private void OnValueChangeVoice()
        {
            AudioSetting.SetVolume(AudioType.Voice, voiceProgress.value);
        }
    }
}
