/*
 * Loads an fx prefab by name through AssetsManager, instantiates it with an FxCtrl attached and
 * hands the control to a caller's callback. Build(cb, args) packs the callback, a copy of the
 * option flags and a fresh FxAsset into an FxBuildHandle. That handle travels as the load
 * callback's argument to CbLoadFxAsset, which instantiates, applies options, unloads the asset on
 * failure and reports through the handle. Build() wraps the same flow in a BuildFxRequest with a
 * timeout value of 30. The handle drops results that arrive after the loaded scene changed.
 */
namespace Game.Core.Fx
{
    using Game.Core.Async;
    using Game.Core.Asset;
    using Game.Core.Common;
    using Game.Core.Util;
    using System;
    using TitanUtil;
    using UnityEngine;

    public sealed class FxBuilder
    {
        public delegate void CbBuildFx(FxCtrl fxCtrl, FxException fxException, params object[] args);

        /// <summary>
        /// Per-build state that survives the asynchronous load: the scene identity at request time,
        /// the user callback with its arguments, and the option flags and asset for this build.
        /// </summary>
        private sealed class FxBuildHandle
        {
            private Guid _loadedSceneUid;

            private string _loadedSceneName;

            private FxBuilder.CbBuildFx _cb;

            private object[] _cbArgs;

            public FxBuilderOption OptionFlags
            {
                get;
                set;
            }

            public FxAsset FxAsset
            {
                get;
                set;
            }

            public FxBuildHandle(FxBuilder.CbBuildFx cb, params object[] cbArgs)
            {
                // Recording the scene uid at creation lets Callback tell whether the scene changed
                // while the asset was loading. The name is kept only for the warning.
                this._loadedSceneUid = GameRuntime.LoadedSceneUid;
                this._loadedSceneName = GameRuntime.LoadedSceneName;
                this._cb = cb;
                this._cbArgs = cbArgs;
                this.OptionFlags = FxBuilderOption.None;
                this.FxAsset = null;
            }

            public void Callback(FxCtrl fxCtrl, FxException fxException)
            {
                // After a scene change the control is destroyed and the user callback is skipped,
                // so the caller never receives an effect built for a scene that is gone.
                if (this._loadedSceneUid != GameRuntime.LoadedSceneUid)
                {
                    if (fxCtrl != null)
                    {
                        fxCtrl.Destroy();
                    }
                    Log.Warn("Ignore user callback since the scene has been changed from '{0}' to '{1}'", new object[]
                    {
                        this._loadedSceneName,
                        GameRuntime.LoadedSceneName
                    });
                }
                else if (this._cb != null)
                {
                    // If the user callback throws, the control it was given is destroyed and the
                    // error is logged instead of propagating back into the asset load callback.
                    try
                    {
                        this._cb(fxCtrl, fxException, this._cbArgs);
                    }
                    catch (Exception ex)
                    {
                        if (fxCtrl != null)
                        {
                            fxCtrl.Destroy();
                        }
                        Log.Error("Failed to invoke user callback: {0}", new object[]
                        {
                            ex.ToString()
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builder-level options, copied into each handle when Build starts.
        /// </summary>
        private FxBuilderOption _optionFlags = FxBuilderOption.None;

        public string FxName
        {
            get;
            private set;
        }

        public FxBuilder(string fxName)
        {
            this.FxName = fxName;
        }

        /// <summary>
        /// Instantiates the loaded prefab, adds an FxCtrl and initiates it with the asset; FxCtrl
        /// keeps that asset and unloads it on destroy. A failure while adding or initiating
        /// destroys the new instance and throws FxException 1 with the instance and the error text.
        /// Failures in GetFxLoaded or Instantiate pass through unwrapped. This method serves both
        /// fresh builds and FxCtrl clones.
        /// </summary>
        public static FxCtrl BuildFromFxAsset(FxAsset fxAsset)
        {
            FxCtrl fxCtrl = null;
            AssetData fxLoaded = fxAsset.GetFxLoaded();
            GameObject gameObject = UnityEngine.Object.Instantiate(fxLoaded.Asset) as GameObject;
            try
            {
                fxCtrl = gameObject.AddComponent<FxCtrl>();
                fxCtrl.Initiate(new object[]
                {
                    fxAsset
                });
            }
            catch (Exception ex)
            {
                UnityEngine.Object.Destroy(gameObject);
                throw new FxException(1, new object[]
                {
                    gameObject,
                    ex.ToString()
                });
            }
            return fxCtrl;
        }

        public void Build(FxBuilder.CbBuildFx cb, params object[] args)
        {
            FxBuilder.FxBuildHandle fxBuildHandle = new FxBuilder.FxBuildHandle(cb, args);
            // The option flags are copied now, so Set/UnsetBuilderOption calls made while the load
            // is in flight do not affect this build.
            fxBuildHandle.OptionFlags = this._optionFlags;
            // Each build gets its own FxAsset. That asset ends up held by the resulting control,
            // or it is unloaded in CbLoadFxAsset on failure.
            fxBuildHandle.FxAsset = new FxAsset(this.FxName);
            fxBuildHandle.FxAsset.SetFxToLoad(FxBuilder.ToFxUri(this.FxName));
            this.LoadFxAsset(fxBuildHandle);
        }

        public BuildFxRequest Build()
        {
            // The request's Error is checked before Execute. When creation already carries an
            // internal error, the build is never started and the failed request is returned as is.
            BuildFxRequest buildFxRequest = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BuildFxRequest>(30f);
            if (buildFxRequest.Error == null)
            {
                buildFxRequest.Execute(new object[]
                {
                    this
                });
            }
            return buildFxRequest;
        }

        /// <summary>
        /// Option flags are a bit set stored as an int; these three methods test, add and clear
        /// bits through BitwiseFlagHelper.
        /// </summary>
        public bool HasBuilderOption(FxBuilderOption option)
        {
            return BitwiseFlagHelper.HasFlag((int)this._optionFlags, (int)option);
        }

        public void SetBuilderOption(FxBuilderOption option)
        {
            this._optionFlags = (FxBuilderOption)BitwiseFlagHelper.SetFlag((int)this._optionFlags, (int)option);
        }

        public void UnsetBuilderOption(FxBuilderOption option)
        {
            this._optionFlags = (FxBuilderOption)BitwiseFlagHelper.UnsetFlag((int)this._optionFlags, (int)option);
        }

        private static AssetUri ToFxUri(string fxName)
        {
            // Fx prefabs are looked up directly under FxPathDefine.Root, with the fx name as the
            // asset name.
            string format = "{0}";
            string directory = string.Format(format, FxPathDefine.Root);
            return new AssetUri(directory, fxName, TypeControl.Prefab);
        }

        private void LoadFxAsset(FxBuilder.FxBuildHandle handle)
        {
            SingletonBase<AssetsManager>.Instance.GetObject(handle.FxAsset.GetFxToLoad(), new AssetsManager.CbGetObjectOrGetFile(this.CbLoadFxAsset), new object[]
            {
                handle
            });
        }

        /// <summary>
        /// args[0] is the handle passed by LoadFxAsset. An asset error is reported as FxException 4
        /// without building. Otherwise the loaded data is stored on the handle's asset before
        /// BuildFromFxAsset reads it back.
        /// </summary>
        private void CbLoadFxAsset(AssetData assetData, AssetException assetException, params object[] args)
        {
            FxBuilder.FxBuildHandle fxBuildHandle = (FxBuilder.FxBuildHandle)args[0];
            if (assetException != null)
            {
                fxBuildHandle.Callback(null, new FxException(4, new object[]
                {
                    assetException.Message
                }));
            }
            else
            {
                fxBuildHandle.FxAsset.SetFxLoaded(assetData);
                FxCtrl fxCtrl = null;
                FxException fxException = null;
                try
                {
                    fxCtrl = FxBuilder.BuildFromFxAsset(fxBuildHandle.FxAsset);
                    // When option bit 1 is set, the instance is deactivated before the caller
                    // receives it.
                    if (BitwiseFlagHelper.HasFlag((int)fxBuildHandle.OptionFlags, 1))
                    {
                        fxCtrl.gameObject.SetActive(false);
                    }
                }
                catch (FxException ex)
                {
                    fxException = ex;
                }
                catch (Exception ex2)
                {
                    // Non-Fx exceptions are wrapped as FxException 5, so the callback gets a
                    // single exception type.
                    fxException = new FxException(5, new object[]
                    {
                        ex2.ToString()
                    });
                }
                finally
                {
                    // On failure the asset is unloaded here. On success its unloading is left to
                    // the control it was handed to.
                    if (fxException != null)
                    {
                        fxBuildHandle.FxAsset.Unload();
                    }
                }
                fxBuildHandle.Callback(fxCtrl, fxException);
            }
        }
    }
}
