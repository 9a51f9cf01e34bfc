using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core.Asset;
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Audio
{
    /// <summary>
    /// Audio controller is a mono script which is used to bind with a game object to play sound.
    /// In this class, it provide lots of methods for audio playing.
    /// For Example:
    /// AudioCtrl audioCtrl = AudioBuilder.BuildFromAudioAsset(audioAsset);
    /// audioCtrl.Play("....");
    /// audioCtrl.Play(playlist, true);
    /// audioCtrl.Play();
    /// </summary>
    public sealed class AudioCtrl : CtrlBase, IHardpointAttachable
    {
        // It's audio listener's singleton, because unity need this component only for once
        private static string _ctrlName = typeof(AudioCtrl).Name;
        /// <summary>
        /// Shared by every ctrl; an existing listener in the scene is reused before a new one is
        /// made.
        /// </summary>
        private static GameObject _audioListener;

        private AudioAsset _audioAsset;
        private AudioSource _audioSource;

        private bool _loop;
        private List<string> _playlist;

        /// <summary>
        /// Initial audio controller
        /// </summary>
        /// <param name="args">
        /// Arguments of initiator
        /// </param>
        protected override void OnCtrlInitiate(params object[] args)
        {
            // check audio listener
            CheckListenerSingleton();

            // Takes ownership of the asset; OnCtrlDestroy unloads it.
            _audioAsset = (AudioAsset)args[0];
            _audioSource = gameObject.AddComponent<AudioSource>();
            _audioSource.playOnAwake = false;

            OnVolumeInitiate();
        }

        /// <summary>
        /// Destroy audio controller
        /// </summary>
        protected override void OnCtrlDestroy()
        {
            // Clears the current music slot so a later music ctrl does not stop a destroyed one.
            if (curBgm == this)
            {
                curBgm = null;
            }

            OnVolumeDestroy();

            _audioAsset.Unload();
            _audioAsset = null;
            _audioSource = null;
        }

        protected override CtrlBase OnCtrlClone()
        {
            AudioCtrl audioCtrlClone = null;
            AudioAsset normalizedClone = null;

            try
            {
                // The clone gets its own references, so unloading it on failure leaves this ctrl's
                // clips intact.
                normalizedClone = _audioAsset.Clone();
                audioCtrlClone = AudioBuilder.BuildFromAudioAsset(normalizedClone);
            }
            catch (Exception ex)
            {
                if (normalizedClone != null)
                {
                    normalizedClone.Unload();
                }
                throw ex;
            }

            return audioCtrlClone;
        }

        protected override string ToCtrlName()
        {
            return string.Format("{0}({1})", _ctrlName, AudioType);
        }

        /// <summary>
        /// Get audio type
        /// </summary>
        public AudioType AudioType
        {
            get
            {
                return _audioAsset.AudioType;
            }
        }

        /// <summary>
        /// Get AudioListener game object
        /// </summary>
        public static GameObject GetListener()
        {
            CheckListenerSingleton();
            return _audioListener;
        }

        /// <summary>
        /// Determine whether audio ctrl has a clip
        /// </summary>
        public bool HasClip(string clipName)
        {
            return _audioAsset.HasClipLoaded(clipName);
        }

        /// <summary>
        /// Get length of a clip by given clip name.
        /// </summary>
        public float GetClipLength(string clipName)
        {
            AssetData assetData = _audioAsset.GetClipLoaded(clipName);
            AudioClip clip = assetData.Asset as AudioClip;
            return clip.length;
        }

        /// <summary>
        /// Ensure that audio listener gameObject is created
        /// </summary>
        private static void CheckListenerSingleton()
        {
            if (_audioListener == null)
            {
                AudioListener listener = UnityEngine.Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
                if (listener != null)
                {
                    _audioListener = listener.gameObject;
                }
                else
                {
                    _audioListener = new GameObject();
                    _audioListener.AddComponent<AudioListener>();
                    _audioListener.name = typeof(AudioListener).Name;
                    // Only the listener made here survives scene loads; a reused scene listener
                    // can be destroyed with its scene, and is then searched for again.
                    UnityEngine.Object.DontDestroyOnLoad(_audioListener);
                }
            }
        }

        /// <summary>
        /// Get audio ctrl volume
        /// </summary>
        public float Volume
        {
            get
            {
                return _audioSource.volume;
            }
        }

        /// <summary>
        /// Get main volume
        /// </summary>
        public static float GetMainVolume()
        {
            return AudioListener.volume;
        }

        /// <summary>
        /// Get volume by audio type
        /// </summary>
        public static float GetVolume(AudioType audioType)
        {
            switch (audioType)
            {
                case AudioType.Bgm:
                    return bgmVolume;

                case AudioType.Sfx:
                    return sfxVolume;

                case AudioType.Voice:
                    return voiceVolume;
            }

            // Main and unknown types get 0, not the listener volume.
            return 0.0F;
        }

        /// <summary>
        /// Set main volume
        /// </summary>
        public static void SetMainVolume(float v)
        {
            // Values outside 0 to 1 are clamped, so 1.5 becomes 1.
            AudioListener.volume = Mathf.Clamp(v, 0.0F, 1.0F);
        }

        public static void SetVolume(AudioType audioType, float v)
        {
            bool isVolumeChanged = true;

            switch (audioType)
            {
                case AudioType.Bgm:
                    bgmVolume = Mathf.Clamp(v, 0.0F, 1.0F);
                    break;

                case AudioType.Sfx:
                    sfxVolume = Mathf.Clamp(v, 0.0F, 1.0F);
                    break;

                case AudioType.Voice:
                    voiceVolume = Mathf.Clamp(v, 0.0F, 1.0F);
                    break;

                default:
                    isVolumeChanged = false;
                    break;
            }

            // Every live ctrl listens to this event and copies its type's volume into its source.
            if (isVolumeChanged && VolumeChangedEvent != null)
            {
                VolumeChangedEvent();
            }
        }

        private void NormalizeVolume()
        {
            float volume = GetVolume(AudioType);

            if (_audioSource.volume != volume)
            {
                _audioSource.volume = volume;
            }
        }

        private void OnVolumeChangedEvent()
        {
            NormalizeVolume();
        }

        private void OnVolumeInitiate()
        {
            NormalizeVolume();
            VolumeChangedEvent += OnVolumeChangedEvent;
        }

        private void OnVolumeDestroy()
        {
            VolumeChangedEvent -= OnVolumeChangedEvent;
        }

        private static float bgmVolume = 1.0F;
        private static float sfxVolume = 1.0F;
        private static float voiceVolume = 1.0F;
        private static AudioCtrl curBgm = null;
        private delegate void VolumeEventHandler();
        private static event VolumeEventHandler VolumeChangedEvent;

        /// <summary>
        /// Whether audio ctrl loops playing
        /// </summary>
        public bool Loop
        {
            get
            {
                return _loop;
            }

            set
            {
                _loop = value;

                // While a playlist runs, each clip plays once and the playlist loop handles
                // repeats, so the source's loop flag is left alone.
                if (!IsPlayingFromPlaylist)
                {
                    _audioSource.loop = value;
                }
            }
        }

        /// <summary>
        /// Determine whether audio ctrl still playing audio clip
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                // True during the gap between playlist clips, when the source itself is silent.
                return _audioSource.isPlaying || IsPlayingFromPlaylist;
            }
        }

        public bool IsPlayingFromPlaylist
        {
            get
            {
                return _playlist != null;
            }
        }

        /// <summary>
        /// Play all loaded audio clips in shuffled order.
        /// </summary>
        public void Play()
        {
            List<string> clipNames = new List<string>();
            foreach (KeyValuePair<string, AssetData> pair in _audioAsset.IterateClipsLoaded())
            {
                clipNames.Add(pair.Key);
            }

            Play(clipNames, true);
        }

        /// <summary>
        /// Play a specific clip name
        /// </summary>
        public void Play(string clipName)
        {
            // Stopping first ends any running playlist coroutine, which would otherwise switch the
            // clip.
            if (IsPlaying)
            {
                Stop();
            }

            if (!HasClip(clipName))
            {
                throw new AudioException(AudioException.NoClipLoaded, clipName);
            }

            AssetData clipData = _audioAsset.GetClipLoaded(clipName);
            _audioSource.clip = clipData.Asset as AudioClip;
            _audioSource.loop = _loop;
            _audioSource.Play();

            if (AudioType == AudioType.Bgm)
            {
                // Only one music ctrl plays at a time: a music ctrl that starts stops the previous
                // one.
                if (curBgm != null && curBgm != this)
                {
                    curBgm.Stop();
                }

                curBgm = this;
            }
        }

        /// <summary>
        /// Play clips by given playlist, repeating it while Loop is set
        /// </summary>
        public void Play(IList<string> playlist, bool suffle)
        {
            if (IsPlaying)
            {
                Stop();
            }

            // All names are checked before anything starts, so a bad name leaves the ctrl stopped.
            for (int i = 0; i < playlist.Count; ++i)
            {
                string clipName = playlist[i];
                if (!HasClip(clipName))
                {
                    throw new AudioException(AudioException.NoClipLoaded, clipName);
                }
            }

            // Copied so later changes to the caller's list do not affect playback.
            _playlist = new List<string>(playlist);
            if (suffle)
            {
                SufflePlaylist(_playlist);
            }

            StartCoroutine(ConsumePlaylist());
        }

        /// <summary>
        /// Stop playing clip
        /// </summary>
        public void Stop()
        {
            if (IsPlayingFromPlaylist)
            {
                StopAllCoroutines();
                _playlist = null;
            }

            if (_audioSource.isPlaying)
            {
                _audioSource.Stop();
            }
        }

        /// <summary>
        /// Get playing clip name
        /// </summary>
        public string GetPlayingClipName()
        {
            if (!IsPlaying)
            {
                return null;
            }

            AudioClip clip = _audioSource.clip;
            if (clip == null)
            {
                return null;
            }

            return clip.name;
        }

        /// <summary>
        /// Get time in the clip that ctrl is playing
        /// </summary>
        public float GetPlayingClipTime()
        {
            if (!IsPlaying)
            {
                return 0.0F;
            }

            return _audioSource.time;
        }

        public IEnumerable<string> IteratePlaylist()
        {
            if (IsPlayingFromPlaylist)
            {
                foreach (string clipName in _playlist)
                {
                    yield return clipName;
                }
            }
        }

        /// <summary>
        /// Suffle play list
        /// </summary>
        private void SufflePlaylist(List<string> playlist)
        {
            // Fisher-Yates: each slot swaps with a random slot from itself to the end, so every
            // order is equally likely.
            for (int i = 0; i < playlist.Count; ++i)
            {
                int randomIndex = UnityEngine.Random.Range(i, playlist.Count);
                string temp = playlist[i];
                playlist[i] = playlist[randomIndex];
                playlist[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Ctrl played clips from playlist
        /// </summary>
        private IEnumerator ConsumePlaylist()
        {
            // Runs the list at least once and repeats it while Loop is set; a pass that plays no
            // clip ends the list.
            bool played;
            do
            {
                played = false;
                for (int i = 0; i < _playlist.Count; ++i)
                {
                    string clipName = _playlist[i];
                    // Clips can be unloaded while playing, so a missing clip is logged and skipped
                    // instead of stopping the list.
                    if (!HasClip(clipName))
                    {
                        AudioException ex = new AudioException(AudioException.NoClipLoaded, clipName);
                        TitanUtil.Log.Error("{0}", ex.ToString());
                    }
                    else
                    {
                        played = true;
                        AssetData clipData = _audioAsset.GetClipLoaded(clipName);
                        _audioSource.clip = clipData.Asset as AudioClip;
                        _audioSource.loop = false;
                        _audioSource.Play();

                        if (AudioType == AudioType.Bgm)
                        {
                            if (curBgm != null && curBgm != this)
                            {
                                curBgm.Stop();
                            }

                            curBgm = this;
                        }

                        yield return new WaitForSeconds(_audioSource.clip.length);

                        // wait until clip is not playing, this is to support when audio clip is not paused accurately by WaitForSeconds
                        while (_audioSource.isPlaying)
                        {
                            yield return new WaitForSeconds(0.5F);
                        }
                    }
                }
            }
            while (_loop && played);

            // Clears the playlist so IsPlaying turns false after the last clip.
            Stop();
        }

        /// <summary>
        /// Attach a hardpoint
        /// </summary>
        /// <param name="hp">Hardpoint</param>
        public void AttachToHp(Hardpoint hp)
        {
            if (hp == null)
            {
                return;
            }

            transform.parent = hp.Hp;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            // Calibration angle is applied after resetting to the hardpoint's own rotation.
            transform.Rotate(hp.AngleToCalibrate);
        }

        /// <summary>
        /// Detach a hardpoint
        /// </summary>
        /// <param name="hp">Hardpoint</param>
        public void DetachFromHp(Hardpoint hp)
        {
            if (hp == null)
            {
                return;
            }

            if (transform.parent == null)
            {
                return;
            }

            // Detaches only when the parent is this exact hardpoint.
            if (transform.parent.GetInstanceID() != hp.Hp.GetInstanceID())
            {
                return;
            }

            transform.parent = null;
        }

        /// <summary>
        /// Detach from any hardpoint
        /// </summary>
        public void DetachFromAnyHp()
        {
            if (transform.parent == null)
            {
                return;
            }

            transform.parent = null;
        }
    }
}
