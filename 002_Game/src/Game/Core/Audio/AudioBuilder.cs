using System;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Util;
using UnityEngine;

namespace Game.Core.Audio
{
    /// <summary>
    /// Audio builder is used to build AudioCtrl object.
    /// Theoretically, all audio ctrls are built from AudioAsset object
    /// </summary>
    public sealed class AudioBuilder
    {
        private AudioBuilderOption _optionFlags;
        private HashSet<string> _clipsToBuild;

        /// <summary>
        /// Initial a audio builder
        /// </summary>
        public AudioBuilder(AudioType audioType)
        {
            _optionFlags = AudioBuilderOption.None;
            _clipsToBuild = new HashSet<string>();
            AudioType = audioType;
        }

        /// <summary>
        /// Gets audio type
        /// </summary>
        public AudioType AudioType
        {
            get;
            private set;
        }

        /// <summary>
        /// On failure the new game object is destroyed before rethrowing, but the asset is left for
        /// the caller to unload.
        /// </summary>
        public static AudioCtrl BuildFromAudioAsset(AudioAsset audioAsset)
        {
            GameObject gameObject = new GameObject();

            AudioCtrl audioCtrl = null;
            try
            {
                audioCtrl = gameObject.AddComponent<AudioCtrl>();
                audioCtrl.Initiate(audioAsset);
            }
            catch (Exception ex)
            {
                UnityEngine.Object.Destroy(gameObject);
                throw new AudioException(AudioException.FailInitCtrl, gameObject, ex.ToString());
            }

            return audioCtrl;
        }

        /// <summary>
        /// Build a audio ctrl by using callback
        /// </summary>
        public void Build(CbBuildAudio cb, params object[] args)
        {
            // Options are copied into the handle now, so changes to the builder after this call do
            // not affect this build.
            AudioBuildHandle handle = new AudioBuildHandle(cb, args);
            handle.OptionFlags = _optionFlags;

            // An empty builder reports the error through the callback at once and never loads
            // anything.
            if (_clipsToBuild.Count == 0)
            {
                handle.Callback(null, new AudioException(AudioException.ZeroClipToBuild));
                return;
            }

            handle.AudioAsset = new AudioAsset(AudioType);
            foreach (string clipName in _clipsToBuild)
            {
                AssetUri clipUri = ToClipUri(AudioType, clipName);
                handle.AudioAsset.AddClipToLoad(clipName, clipUri);
            }

            LoadAudioAsset(handle);
        }

        /// <summary>
        /// Build a audio ctrl by using audio build request
        /// </summary>
        public BuildAudioRequest Build()
        {
            // The request is managed with a 30-second timeout; when creation already failed, it is
            // returned without running.
            BuildAudioRequest buildAudioRequest = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BuildAudioRequest>(30.0F);
            if (buildAudioRequest.Error == null)
            {
                buildAudioRequest.Execute(this);
            }

            return buildAudioRequest;
        }

        /// <summary>
        /// Determine whether audio option flags has audio option
        /// </summary>
        public bool HasBuilderOption(AudioBuilderOption option)
        {
            return BitwiseFlagHelper.HasFlag((int)_optionFlags, (int)option);
        }

        /// <summary>
        /// Add an audio option
        /// </summary>
        public void SetBuilderOption(AudioBuilderOption option)
        {
            _optionFlags = (AudioBuilderOption)BitwiseFlagHelper.SetFlag((int)_optionFlags, (int)option);
        }

        /// <summary>
        /// Remove a audio option
        /// </summary>
        public void UnsetBuilderOption(AudioBuilderOption option)
        {
            _optionFlags = (AudioBuilderOption)BitwiseFlagHelper.UnsetFlag((int)_optionFlags, (int)option);
        }

        /// <summary>
        /// Determine whether builder has a clip to build
        /// </summary>
        public bool HasClipToBuild(string clipName)
        {
            return _clipsToBuild.Contains(clipName);
        }

        /// <summary>
        /// Add a clip to build
        /// </summary>
        public void AddClipToBuild(string clipName)
        {
            // Throws on a null name; the empty name is rejected with a warning. Duplicate names
            // are kept once by the set.
            if (clipName.Equals(string.Empty))
            {
                TitanUtil.Log.Warn("AudioBuilder : You can't add empty clipName to Builder.");
                return;
            }

            _clipsToBuild.Add(clipName);
        }

        /// <summary>
        /// Count total clips to build
        /// </summary>
        public int CountClipsToBuild()
        {
            return _clipsToBuild.Count;
        }

        /// <summary>
        /// Iterate all clips to build
        /// </summary>
        public IEnumerable<string> IterateClipsToBuild()
        {
            foreach (string clipName in _clipsToBuild)
            {
                yield return clipName;
            }
        }

        /// <summary>
        /// Transform a clip name to a clip uri, using the audio root of its type:
        /// # Bgm clips: AudioPathDefine.BgmRoot
        /// # Sfx clips: AudioPathDefine.SfxRoot
        /// # Voice clips: AudioPathDefine.VoiceRoot
        /// </summary>
        private static AssetUri ToClipUri(AudioType audioType, string clipName)
        {
            // The pattern gives the type's audio root as the address, and the clip name is the file
            // name: root "audio/bgm" and clip "bgm029" load "audio/bgm/bgm029.ogg".
            const string DefaultAudioAddressPattern = "{0}";

            switch (audioType)
            {
                case AudioType.Bgm:
                    {
                        string address = string.Format(DefaultAudioAddressPattern, AudioPathDefine.BgmRoot, clipName);
                        return new AssetUri(address, clipName, TypeControl.Audio);
                    }

                case AudioType.Sfx:
                    {
                        string address = string.Format(DefaultAudioAddressPattern, AudioPathDefine.SfxRoot, clipName);
                        return new AssetUri(address, clipName, TypeControl.Audio);
                    }

                case AudioType.Voice:
                    {
                        string address = string.Format(DefaultAudioAddressPattern, AudioPathDefine.VoiceRoot, clipName);
                        return new AssetUri(address, clipName, TypeControl.Audio);
                    }
            }

            // Reached only for types without a root, such as Main.
            throw new AudioException(AudioException.UnknownAudioType, audioType);
        }

        private void LoadAudioAsset(AudioBuildHandle handle)
        {
            // One load is started per clip; each completion comes back through CbLoadAudioAsset
            // with the handle and the clip name.
            foreach (KeyValuePair<string, AssetUri> pair in handle.AudioAsset.IterateClipsToLoad())
            {
                SingletonBase<AssetsManager>.Instance.GetObject(pair.Value, CbLoadAudioAsset, handle, pair.Key);
            }
        }

        private void CbLoadAudioAsset(AssetData assetData, AssetException assetException, params object[] args)
        {
            AudioBuildHandle handle = (AudioBuildHandle)args[0];

            // interrupt this handle on the first asset error
            if (assetException != null && !handle.Interrupted)
            {
                handle.Interrupted = true;
                handle.Callback(null, new AudioException(AudioException.InternalAssetError, assetException.Message));
            }

            // Every completion after an interrupt unloads the asset again, releasing any clips
            // loaded so far.
            if (handle.Interrupted)
            {
                handle.AudioAsset.Unload();
                return;
            }

            string clipName = (string)args[1];
            handle.AudioAsset.AddClipLoaded(clipName, assetData);
            // Only the completion that loads the last clip builds the ctrl and calls back.
            if (handle.AudioAsset.IsLoaded())
            {
                AudioCtrl audioCtrl = null;
                AudioException audioException = null;
                try
                {
                    audioCtrl = BuildFromAudioAsset(handle.AudioAsset);

                    // process all audio options
                    if (BitwiseFlagHelper.HasFlag((int)handle.OptionFlags, (int)AudioBuilderOption.Looping))
                    {
                        audioCtrl.Loop = true;
                    }
                }
                catch (AudioException ex)
                {
                    audioException = ex;
                }
                catch (System.Exception ex)
                {
                    audioException = new AudioException(AudioException.InternalUnhandledError, ex.ToString());
                }
                finally
                {
                    // On a build failure the loaded clips are released here, and the callback gets
                    // a null ctrl.
                    if (audioException != null)
                    {
                        handle.AudioAsset.Unload();
                    }
                }

                handle.Callback(audioCtrl, audioException);
            }
        }

        /// <summary>
        /// Callback for building audio asset
        /// </summary>
        /// <param name="audioCtrl">Audio ctrl object</param>
        /// <param name="audioException">Audio exception object</param>
        /// <param name="args">An array object of user custom arguments</param>
        public delegate void CbBuildAudio(AudioCtrl audioCtrl, AudioException audioException, params object[] args);

        /// <summary>
        /// This class is used to avoid callback invalid handle issues.
        /// Building is async, so the scene may change before the audio asset is loaded.
        /// In that case the user callback is ignored and the built audio ctrl is destroyed.
        /// </summary>
        private sealed class AudioBuildHandle
        {
            private Guid _loadedSceneUid;
            private string _loadedSceneName;

            private CbBuildAudio _cb;
            private object[] _cbArgs;

            public AudioBuildHandle(CbBuildAudio cb, object[] cbArgs)
            {
                _loadedSceneUid = GameRuntime.LoadedSceneUid;
                _loadedSceneName = GameRuntime.LoadedSceneName;

                _cb = cb;
                _cbArgs = cbArgs;

                OptionFlags = AudioBuilderOption.None;
                AudioAsset = null;
                Interrupted = false;
            }

            public AudioBuilderOption OptionFlags
            {
                get;
                set;
            }

            public AudioAsset AudioAsset
            {
                get;
                set;
            }

            public bool Interrupted
            {
                get;
                set;
            }

            public void Callback(AudioCtrl audioCtrl, AudioException audioException)
            {
                // A scene change since the build started drops the result, and destroys a ctrl the
                // caller would never receive.
                if (_loadedSceneUid != GameRuntime.LoadedSceneUid)
                {
                    if (audioCtrl != null)
                    {
                        audioCtrl.Destroy();
                    }

                    TitanUtil.Log.Warn("Ignore user callback since the scene has been changed from '{0}' to '{1}'", _loadedSceneName, GameRuntime.LoadedSceneName);
                    return;
                }

                if (_cb != null)
                {
                    try
                    {
                        _cb(audioCtrl, audioException, _cbArgs);
                    }
                    catch (Exception ex)
                    {
                        // A throwing user callback is logged, not rethrown, and the ctrl it was
                        // handed is destroyed.
                        if (audioCtrl != null)
                        {
                            audioCtrl.Destroy();
                        }

                        TitanUtil.Log.Error("Failed to invoke user callback: {0}", ex.ToString());
                    }
                }
            }
        }
    }
}
