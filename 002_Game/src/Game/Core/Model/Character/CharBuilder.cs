/*
 * Assembles a character's separately authored mesh parts into one skinned model with a CharCtrl
 * attached, either from assets already loaded or by loading them first. A caller configures a
 * CharBuilder with parts, animation clips, an animator controller and option flags, then calls
 * Build with a callback, or the parameterless Build to get a BuildCharRequest. Build turns the
 * configuration into a CharAsset and a resource uid. It clones a pooled prototype when one
 * matches; otherwise it requests every asset, and CbLoadCharAsset files each arrival on a shared
 * CharBuildHandle until the CharAsset reports everything loaded. BuildFromCharAsset then
 * instantiates the parts, merges their meshes onto the Base part and attaches the CharCtrl.
 * Success and failure both reach the caller through CharBuildHandle.Callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TitanUtil;
using UnityEngine;
using Game.Core.Async;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Res;
using Game.Core.Util;

namespace Game.Core.Model.Character {
    /// <summary>
    /// Holds a mutable build configuration. Build reads parts, clips and controller from these
    /// fields at call time into a new CharAsset, so later edits to the builder do not change the
    /// asset list of a request already issued.
    /// </summary>
    public sealed class CharBuilder {
        /// <summary>
        /// Bit flags of CharBuilderOption, combined through BitwiseFlagHelper; starts as None.
        /// </summary>
        private CharBuilderOption _optionFlags;
        /// <summary>
        /// One part name per part type; adding the same type again replaces the name. Build
        /// succeeds only when Base is present.
        /// </summary>
        private Dictionary<CharPartType, string> _partsToBuild;
        /// <summary>
        /// Clip names are loaded from the Base part's animations bundle; as a set, repeated names
        /// are kept once.
        /// </summary>
        private HashSet<string> _animClips;
        /// <summary>
        /// Controller name, or null to load no controller; it comes from the Base part's animations
        /// bundle like the clips.
        /// </summary>
        private string _animCtrller;

        public CharBuilder(CharType charType, string charName) {
            _optionFlags = CharBuilderOption.None;
            _partsToBuild = new Dictionary<CharPartType, string>();
            _animClips = new HashSet<string>();
            _animCtrller = null;

            CharType = charType;
            CharName = charName;
        }

        public CharType CharType { get; private set; }
        public string CharName { get; private set; }

        //
        // Built from an already loaded asset
        //
        public static CharCtrl BuildFromCharAsset(CharAsset charAsset) {
            // Defaults noShadow to true, so flat mesh shadows are stripped. CharCtrl.OnCtrlClone
            // uses this overload.
            return BuildFromCharAsset(charAsset, true);
        }

        /// <summary>
        /// Needs every part in charAsset already loaded, with a Base part among them, because
        /// BuildModel indexes Base directly. On success only the merged Base instance survives; on
        /// any failure every instance created here is destroyed and a CharException is thrown, so
        /// no partial GameObject escapes. The CharAsset itself is not unloaded here; the callers
        /// shown unload it when this throws.
        /// </summary>
        public static CharCtrl BuildFromCharAsset(CharAsset charAsset, bool noShadow) {
            //
            // Instantiate each part
            //

            Dictionary<CharPartType, GameObject> partTbl = new Dictionary<CharPartType, GameObject>();
            // Instantiating copies keeps the loaded prefab assets untouched; only the instances
            // are merged and destroyed.
            foreach (var partPair in charAsset.IteratePartsLoaded()) {
                partTbl[partPair.Key] = UnityEngine.Object.Instantiate(partPair.Value.Asset) as GameObject;
            }

            //
            // Collect each part information
            //

            Dictionary<CharPartType, CharPartInfo> partInfoTbl = new Dictionary<CharPartType, CharPartInfo>();
            foreach (var partPair in partTbl) {
                var charPartConfig = partPair.Value.GetComponent<CharPartConfig>();
                if (charPartConfig == null) {
                    //
                    // If there is no 'CharPartConfig' component, then destroy all of the GameObject instances.
                    //

                    foreach (var partInstance in partTbl.Values) {
                        UnityEngine.Object.Destroy(partInstance);
                    }

                    throw new CharException(CharException.CodeEnum.CharPartConfigNotFound, partPair.Value);
                }

                // Stores the component's Info object itself, so the NoShadow change below writes
                // through to that instance's config.
                partInfoTbl[partPair.Key] = charPartConfig.Info;

                // Clearing the flag before BuildModel runs makes it skip the extra shadow submesh,
                // which BuildModel decides from the Base info alone.
                if (noShadow && partInfoTbl[partPair.Key].FlatMeshShadowEnabled) {
                    partInfoTbl[partPair.Key].FlatMeshShadowEnabled = false;
                }
            }

            //
            // Combine parts to a model and collect part materials
            //

            GameObject model = null;
            // BuildModel fills this with each merged part's main material; CharCtrl later uses it
            // for material swaps.
            Dictionary<CharPartType, Material> partMainMaterialTbl = null;
            try {
                model = BuildModel(partTbl, partInfoTbl, out partMainMaterialTbl);
            } catch (Exception ex) {
                throw new CharException(CharException.CodeEnum.BuildModelFailed, ex.ToString());
            } finally {
                //
                // Destroy used instances of parts, we can build a model without destroying the base part instance
                //

                foreach (var partPair in partTbl) {
                    // BuildModel returns the Base instance as the model, so that instance
                    // survives. When BuildModel throws, model is still null and every instance,
                    // Base included, is destroyed.
                    if (partPair.Value != model) {
                        UnityEngine.Object.Destroy(partPair.Value);
                    }
                }
            }

            //
            // Create a CharCtrl from created model
            //

            CharCtrl charCtrl = null;
            try {
                // The CharCtrl goes onto the merged Base instance. Initiate receives the asset,
                // the part infos and the main materials in the order OnCtrlInitiate casts them.
                charCtrl = model.AddComponent<CharCtrl>();
                charCtrl.Initiate(charAsset, partInfoTbl, partMainMaterialTbl);
            } catch (Exception ex) {
                // Destroying the model also removes the half-initialised CharCtrl component on it.
                UnityEngine.Object.Destroy(model);
                throw new CharException(CharException.CodeEnum.CreateCharCtrlFailed, model, ex.ToString());
            }

            return charCtrl;
        }

        //
        // Built from a callback
        //
        public delegate void CbBuildChar(CharCtrl charCtrl, CharException charException, params object[] args);

        /// <summary>
        /// Every outcome goes through cb, including validation failures, which fire synchronously
        /// before any loading starts. args are handed back to cb unchanged.
        /// </summary>
        public void Build(CbBuildChar cb, params object[] args) {
            //
            // Comutator to hold Character building handle
            //

            CharBuildHandle handle = new CharBuildHandle(cb, args);
            // Flags are copied now, so later SetBuilderOption calls do not change Hiding or
            // PreservePrototype for this request.
            handle.OptionFlags = _optionFlags;

            //
            // Check out parts to build
            //

            if (_partsToBuild.Count == 0) {
                //
                // There is no part to build, we can't build a Character
                //

                handle.Callback(null, new CharException(CharException.CodeEnum.EmptyPartsToBuild));
                return;
            }

            // Base is required because its skeleton and renderer host every other part, and its
            // part name forms the path of the animation bundles.
            if (!_partsToBuild.ContainsKey(CharPartType.Base)) {
                //
                // Base part is not found, we can't build a Character
                //

                handle.Callback(null, new CharException(CharException.CodeEnum.MissedBasePart, CharPartType.Base));
                return;
            }

            //
            // Create loadable character asset
            //

            handle.CharAsset = new CharAsset(CharType, CharName);
            // Each part type maps to one prefab. Animation assets are attached only while visiting
            // Base, so their bundle path always uses the Base part name.
            foreach (var partPair in _partsToBuild) {
                //
                // Add loadable character part assets
                //

                AssetUri au = ToAssetUri(CharType, CharName, CharAssetType.CharPart, partPair.Value);
                // For CharType.Avg, name hero and Base part b01, the prefab is taken from bundle
                // <CharPathDefine.AvgRoot>/hero/b01 with asset name b01. Clips and the controller
                // come from <CharPathDefine.AvgRoot>/hero/b01/animations.
                handle.CharAsset.AddPartToLoad(partPair.Key, au);

                if (partPair.Key == CharPartType.Base) {
                    //
                    // Add loadable animation clips
                    //

                    if (_animClips != null) {
                        foreach (var animClipName in _animClips) {
                            au = ToAssetUri(CharType, CharName, CharAssetType.AnimClip, partPair.Value, animClipName);
                            handle.CharAsset.AddAnimClipToLoad(animClipName, au);
                        }
                    }

                    //
                    // Add a loadable animator controller
                    //

                    if (_animCtrller != null) {
                        au = ToAssetUri(CharType, CharName, CharAssetType.AnimCtrller, partPair.Value, _animCtrller);
                        handle.CharAsset.SetAnimCtrllerToLoad(au);
                    }
                }
            }

            //
            // Set Character asset resource uid
            //

            handle.CharAsset.ResUid = ToResUid();

            //
            // Make sure whether there is already character instance
            //

            UnityEngine.Object charInstance = SingletonBase<ResManager>.Instance.Pool.TryGetResPrototype(handle.CharAsset.ResType, handle.CharAsset.ResUid);
            // The uid encodes type, name, parts, clips and controller, so a pooled entry matches
            // only an identical configuration. A hit is cloned rather than handed out, which
            // leaves the pooled prototype in place for later builds.
            if (charInstance != null) {
                //
                // If there is already character instance, then build a Character from it
                //

                var charCtrl = (CharCtrl)Game.Core.Common.CtrlBase.Clone((Game.Core.Common.CtrlBase)charInstance);

                // A cloned prototype honours the Hiding option the same way a freshly built
                // character does.
                if (BitwiseFlagHelper.HasFlag((int)handle.OptionFlags, (int)CharBuilderOption.Hiding)) {
                    charCtrl.gameObject.SetActive(false);
                }

                // The pooled path answers synchronously inside Build; the load path answers later
                // from CbLoadCharAsset.
                handle.Callback(charCtrl, null);
            } else {
                //
                // If there is no character instance, then load loadable character assets to build one
                //

                LoadCharAsset(handle);
            }
        }

        //
        // Async built
        //
        public BuildCharRequest Build() {
            // Registers a request managed by AsyncOpManager with a timeout of 30. If creation
            // already reports an error, the request is returned unexecuted so the caller can read
            // that error.
            var bcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BuildCharRequest>(30f);

            if (bcReq.Error == null) {
                // Execute passes this builder to OnExecute, which calls the callback form of
                // Build.
                bcReq.Execute(this);
            }

            return bcReq;
        }

        public bool HasBuilderOption(CharBuilderOption option) {
            return BitwiseFlagHelper.HasFlag((int)_optionFlags, (int)option);
        }

        public void SetBuilderOption(CharBuilderOption option) {
            _optionFlags = (CharBuilderOption)BitwiseFlagHelper.SetFlag((int)_optionFlags, (int)option);
        }

        public void UnsetBuilderOption(CharBuilderOption option) {
            _optionFlags = (CharBuilderOption)BitwiseFlagHelper.UnsetFlag((int)_optionFlags, (int)option);
        }

        public bool HasPartToBuild(CharPartType partType) {
            return _partsToBuild.ContainsKey(partType);
        }

        /// <summary>
        /// Replaces any earlier name for the same part type.
        /// </summary>
        public void AddPartToBuild(CharPartType partType, string partName) {
            _partsToBuild[partType] = partName;
        }

        public int CountPartsToBuild() {
            return _partsToBuild.Count;
        }

        /// <summary>
        /// Yields the live dictionary pairs; adding parts during the iteration makes the dictionary
        /// enumerator throw.
        /// </summary>
        public IEnumerable<KeyValuePair<CharPartType, string>> IteratePartsToBuild() {
            foreach (var pair in _partsToBuild) {
                yield return pair;
            }
        }

        /// <summary>
        /// Replaces the whole clip set. Repeated names are kept once, and a null array throws when
        /// its Length is read.
        /// </summary>
        public void SetAnimClips(string[] animClipNames) {
            if (_animClips.Count != 0) {
                _animClips.Clear();
            }

            for (int i = 0; i < animClipNames.Length; ++i) {
                _animClips.Add(animClipNames[i]);
            }
        }

        /// <summary>
        /// Null clears the controller, so none is loaded.
        /// </summary>
        public void SetAnimCtrller(string animCtrllerName) {
            _animCtrller = animCtrllerName;
        }

        /// <summary>
        /// Merges the part meshes into one new mesh on the Base instance's SkinnedMeshRenderer and
        /// returns the Base instance. The Base mesh is merged only when no Body part exists;
        /// otherwise Base supplies just the skeleton and the renderer that hosts the result.
        /// </summary>
        private static GameObject BuildModel(
            Dictionary<CharPartType, GameObject> partTbl,
            Dictionary<CharPartType, CharPartInfo> partInfoTbl,
            out Dictionary<CharPartType, Material> partMainMaterialTbl
            ) {
            var baseInstance = partTbl[CharPartType.Base];
            var baseInfo = partInfoTbl[CharPartType.Base];

            // The first SkinnedMeshRenderer under Base becomes the host of the merged mesh.
            var skMeshR = baseInstance.GetComponentInChildren<SkinnedMeshRenderer>();
            // Every transform under BoneRoot, BoneRoot included, is a candidate target when part
            // bones are rebound by name.
            var allBoneTrans = baseInfo.BoneRoot.GetComponentsInChildren<Transform>();

            //
            // Attach each part to the base part
            //

            Dictionary<CharPartType, SkinnedMeshRenderer> partSkMeshRTbl = new Dictionary<CharPartType, SkinnedMeshRenderer>();
            foreach (var partPair in partTbl) {
                // For example, parts {Base, Body, Head} merge only Body and Head, while parts
                // {Base, Head} merge both.
                if (partPair.Key == CharPartType.Base && partTbl.ContainsKey(CharPartType.Body)) {
                    continue;
                }

                // Each part contributes its first SkinnedMeshRenderer. A part without one leaves
                // null here; the loop below then throws, and BuildFromCharAsset wraps that as
                // BuildModelFailed.
                partSkMeshRTbl[partPair.Key] = partPair.Value.GetComponentInChildren<SkinnedMeshRenderer>();
            }

            var combines = new List<CombineInstance>();
            var bones = new List<Transform>();
            var materials = new List<Material>();

            partMainMaterialTbl = new Dictionary<CharPartType, Material>();

            // One loop fills the submesh list, the bone list and the material list in the same
            // part order.
            foreach (var partName_partSkMeshR in partSkMeshRTbl) {
                Mesh shardMesh = partName_partSkMeshR.Value.sharedMesh;

                // Adds one CombineInstance per submesh. Because the final merge does not merge
                // submeshes, each entry becomes a submesh of its own in the result.
                for (int s = 0; s < shardMesh.subMeshCount; ++s) {
                    CombineInstance combine = new CombineInstance();
                    combine.mesh = shardMesh;
                    combine.subMeshIndex = s;
                    combines.Add(combine);
                }

                // Maps each part bone onto the Base skeleton transform of the same name, so every
                // part moves with Base's bones. The first name match wins, and a bone with no
                // match adds nothing.
                for (int b = 0; b < partName_partSkMeshR.Value.bones.Length; ++b) {
                    var sourceBone = partName_partSkMeshR.Value.bones[b];

                    for (int t = 0; t < allBoneTrans.Length; ++t) {
                        var target = allBoneTrans[t];

                        if (sourceBone.name == target.name) {
                            bones.Add(target);
                            break;
                        }
                    }
                }

                // Renderer.material returns this renderer's own material instance, so later edits
                // through CharCtrl do not alter the shared asset material.
                Material mat = partName_partSkMeshR.Value.material;
                partMainMaterialTbl[partName_partSkMeshR.Key] = mat;
                materials.Add(mat);
            }

            //
            // Process flat mesh shadow
            //

            if (baseInfo.FlatMeshShadowEnabled) {
                // Shader.Find returns null when the shader is unavailable, and the shadow submesh
                // is then left out.
                var shFlatMeshShadow = Shader.Find("Custom/FlatMeshShadow");
                if (shFlatMeshShadow != null) {
                    CombineInstance combine = new CombineInstance();
                    combine.mesh = new Mesh();
                    // mergeSubMeshes true collapses every submesh collected so far into one mesh,
                    // so a single shadow material draws the whole silhouette. useMatrices false
                    // keeps the vertices in their source space.
                    combine.mesh.CombineMeshes(combines.ToArray(), true/*mergeSubMeshes*/, false/*useMatrices*/);
                    combines.Add(combine);

                    bones.AddRange(bones);

                    // Only the Base part's shadow colour and offsets are used, whatever the other
                    // parts specify.
                    var mat = new Material(shFlatMeshShadow);
                    mat.SetColor("_Color", baseInfo.FlatMeshShadowColor);
                    mat.SetFloat("_ShadowPosX", baseInfo.FlatMeshShadowPosX);
                    mat.SetFloat("_ShadowPosZ", baseInfo.FlatMeshShadowPosZ);
                    materials.Add(mat);
                }
            }

            //
            // Adjust base part
            //

            skMeshR.sharedMesh = new Mesh();
            // A new Mesh replaces the renderer's shared mesh, so the Base prefab's mesh asset is
            // not modified. Keeping one submesh per CombineInstance lets materials pair with
            // submeshes by index.
            skMeshR.sharedMesh.CombineMeshes(combines.ToArray(), false/*mergeSubMeshes*/, false/*useMatrices*/);
            // Bones and materials are assigned after the mesh, in the order collected above.
            skMeshR.bones = bones.ToArray();
            skMeshR.materials = materials.ToArray();

            return baseInstance;
        }

        /// <summary>
        /// Maps a character type, name and asset kind to a bundle path plus asset name. args[0] is
        /// always the part name; for AnimClip and AnimCtrller, args[1] is the clip or controller
        /// name. An unknown character type or asset kind throws CharException.
        /// </summary>
        private static AssetUri ToAssetUri(CharType charType, string charName, CharAssetType assetType, params object[] args) {
            string charAssetPath;
            switch (charType) {
                case CharType.Avg: {
                        charAssetPath = CharPathDefine.AvgRoot;
                        break;
                    }
                case CharType.Bat: {
                        charAssetPath = CharPathDefine.BatRoot;
                        break;
                    }
                case CharType.Sdx: {
                        charAssetPath = CharPathDefine.SdxRoot;
                        break;
                    }
                default: {
                        throw new CharException(CharException.CodeEnum.UnhandledCharTypeConverted, charType);
                    }
            }

            switch (assetType) {
                case CharAssetType.CharPart: {
                        string partName = (string)args[0];
                        // For example, Bat, name knight and part k_body give bundle
                        // <CharPathDefine.BatRoot>/knight/k_body and asset k_body, loaded as a
                        // Prefab.
                        string assetBundlePath = string.Format("{0}/{1}/{2}", charAssetPath, charName, (string)args[0]);
                        return new AssetUri(assetBundlePath, partName, Game.Core.Asset.TypeControl.Prefab);
                    }
                case CharAssetType.AnimClip: {
                        string partName = (string)args[0];
                        string animClipName = (string)args[1];
                        // Clips and the controller share the part's animations sub-bundle and
                        // differ only in asset name and type.
                        string assetBundlePath = string.Format("{0}/{1}/{2}/animations", charAssetPath, charName, partName);
                        return new AssetUri(assetBundlePath, animClipName, Game.Core.Asset.TypeControl.AnimatorClip);
                    }
                case CharAssetType.AnimCtrller: {
                        string partName = (string)args[0];
                        string animCtrllerName = (string)args[1];
                        string assetBundlePath = string.Format("{0}/{1}/{2}/animations", charAssetPath, charName, partName);
                        return new AssetUri(assetBundlePath, animCtrllerName, Game.Core.Asset.TypeControl.AnimatorController);
                    }
                default: {
                        throw new CharException(CharException.CodeEnum.UnhandledCharAssetTypeConverted, assetType);
                    }
            }
        }

        /// <summary>
        /// Builds the pool key. For example, Avg, hero, Base b01, Head h02, clips idle and run, and
        /// controller main give Avg,hero,Base(b01),Head(h02),AnimClips(idle,run),AnimCtrller(main)
        /// when Base has the lower enum value. The clips appear in the set's enumeration order.
        /// </summary>
        private string ToResUid() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0},{1}", CharType, CharName);

            // Walking the enum values rather than the dictionary orders parts by enum value,
            // whatever order AddPartToBuild was called in.
            CharPartType[] partTypes = (CharPartType[])Enum.GetValues(typeof(CharPartType));
            foreach (var partType in partTypes) {
                string partName = null;
                _partsToBuild.TryGetValue(partType, out partName);

                if (partName != null) {
                    sb.AppendFormat(",{0}({1})", partType.ToString(), partName);
                }
            }

            // The AnimClips(...) section is always written, even when empty, while AnimCtrller
            // appears only when a controller is set.
            sb.Append(",AnimClips(");
            int animClipIdx = 0;
            foreach (var animClipName in _animClips) {
                if (animClipIdx != 0) {
                    sb.Append(",");
                }

                sb.Append(animClipName);

                ++animClipIdx;
            }
            sb.Append(")");

            if (_animCtrller != null) {
                sb.AppendFormat(",AnimCtrller({0})", _animCtrller);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Issues one AssetsManager request per part, one per clip and one for the controller, all
        /// sharing CbLoadCharAsset and this handle. The build runs in whichever callback completes
        /// the set.
        /// </summary>
        private void LoadCharAsset(CharBuildHandle handle) {
            //
            // Load character part asset
            //

            foreach (var partPair in handle.CharAsset.IteratePartsToLoad()) {
                // The trailing arguments come back to CbLoadCharAsset as args: the handle, the
                // asset kind, then the part type or clip name used to file the result.
                SingletonBase<AssetsManager>.Instance.GetObject(
                    partPair.Value,
                    CbLoadCharAsset,
                    handle,
                    CharAssetType.CharPart, partPair.Key);
            }

            //
            // Load animation clips if needed
            //

            foreach (var animClipPair in handle.CharAsset.IterateAnimClipsToLoad()) {
                SingletonBase<AssetsManager>.Instance.GetObject(
                    animClipPair.Value,
                    CbLoadCharAsset,
                    handle,
                    CharAssetType.AnimClip, animClipPair.Key);
            }

            //
            // Load an animator controller if needed
            //

            var animCtrllerAssetUri = handle.CharAsset.GetAnimCtrllerToLoad();
            if (animCtrllerAssetUri != null) {
                // The controller request carries no third argument, since there is only one
                // controller.
                SingletonBase<AssetsManager>.Instance.GetObject(
                    animCtrllerAssetUri,
                    CbLoadCharAsset,
                    handle,
                    CharAssetType.AnimCtrller);
            }
        }

        /// <summary>
        /// Runs once per requested asset. The first failure marks the handle interrupted and
        /// reports it; that call and each later call then unload the CharAsset and return, so the
        /// caller hears about a failure only once.
        /// </summary>
        private void CbLoadCharAsset(AssetData assetData, AssetException assetException, params object[] args) {
            CharBuildHandle handle = (CharBuildHandle)args[0];

            //
            // Interrupt character building if there is an 'AssetException' error
            //

            if (assetException != null && !handle.Interrupted) {
                handle.Interrupted = true;
                handle.Callback(null, new CharException(CharException.CodeEnum.FailedToLoadCharAsset, assetException.Message));
            }


            if (handle.Interrupted) {
                //
                // Just unload loaded memory
                //
                handle.CharAsset.Unload();
                return;
            }

            // args[1] carries the CharAssetType and args[2] the part type or clip name, as passed
            // in LoadCharAsset.
            CharAssetType charAssetType = (CharAssetType)((int)args[1]);
            switch (charAssetType) {
                case CharAssetType.CharPart: {
                        CharPartType charPartType = (CharPartType)((int)args[2]);
                        handle.CharAsset.AddPartLoaded(charPartType, assetData);
                        break;
                    }
                case CharAssetType.AnimClip: {
                        string animClipName = (string)args[2];
                        handle.CharAsset.AddAnimClipLoaded(animClipName, assetData);
                        break;
                    }
                case CharAssetType.AnimCtrller: {
                        handle.CharAsset.SetAnimCtrllerLoaded(assetData);
                        break;
                    }
                default: {
                        // Do nothing
                        break;
                    }
            }

            // Only the callback that delivers the last missing asset passes this check and builds.
            if (handle.CharAsset.IsLoaded()) {
                //
                // If all assets are loaded, then build a character
                //

                CharCtrl charCtrl = null;
                CharException charException = null;

                try {
                    // Any exception is reduced to one CharException. On failure the CharAsset is
                    // unloaded and charCtrl stays null.
                    charCtrl = BuildFromCharAsset(handle.CharAsset, HasBuilderOption(CharBuilderOption.NoShadow));

                    // Hiding deactivates the GameObject before the caller sees it, the same as on
                    // the pooled-clone path.
                    if (BitwiseFlagHelper.HasFlag((int)handle.OptionFlags, (int)CharBuilderOption.Hiding)) {
                        charCtrl.gameObject.SetActive(false);
                    }
                } catch (CharException ex) {
                    charException = ex;
                } catch (Exception ex) {
                    charException = new CharException(CharException.CodeEnum.FailedToBuildCharFromLoadedAsset, ex.ToString());
                } finally {
                    if (charException != null) {
                        handle.CharAsset.Unload();
                    }
                }

                // Delivery goes through the handle, which discards the result and destroys the
                // CharCtrl if the scene has changed since Build.
                handle.Callback(charCtrl, charException);

                // With PreservePrototype, the delivered CharCtrl is also stored in the pool under
                // the uid, where a later Build finds it and clones it.
                if (BitwiseFlagHelper.HasFlag((int)handle.OptionFlags, (int)CharBuilderOption.PreservePrototype)) {
                    //
                    // If caching the resource is needed, then cache it
                    //

                    SingletonBase<ResManager>.Instance.Pool.Cache(handle.CharAsset.ResType, handle.CharAsset.ResUid, charCtrl, new Dictionary<string, UnityEngine.Object>());
                }
            }
        }

        //
        // Character building handle is for commutating between Character building callback and 
        // its async operation
        //
        private sealed class CharBuildHandle {
            /// <summary>
            /// Records the scene active at creation, so Callback can tell whether the requester's
            /// scene is still loaded.
            /// </summary>
            public CharBuildHandle(CbBuildChar cb, object[] cbArgs) {
                _loadedSceneUid = GameRuntime.LoadedSceneUid;
                _loadedSceneName = GameRuntime.LoadedSceneName;

                _cb = cb;
                _cbArgs = cbArgs;

                OptionFlags = CharBuilderOption.None;
                CharAsset = null;

                Interrupted = false;
            }

            public CharBuilderOption OptionFlags { get; set; }
            public CharAsset CharAsset { get; set; }
            /// <summary>
            /// Set by the first failed load; later load callbacks then only unload.
            /// </summary>
            public bool Interrupted { get; set; }

            /// <summary>
            /// An exception thrown by the user callback is logged rather than propagated, and the
            /// CharCtrl it received is destroyed.
            /// </summary>
            public void Callback(CharCtrl charCtrl, CharException charException) {
                //
                // CharBuildHandle is only valid in the same scene that it's created
                //

                if (_loadedSceneUid != GameRuntime.LoadedSceneUid) {
                    //
                    // Ignore user callback since the loaded scene has already changed, and destroy the 'CharCtrl' instance immediately
                    //

                    if (charCtrl != null) {
                        charCtrl.Destroy();
                    }

                    Log.Warn("Ignore user callback since the scene has been changed from '{0}' to '{1}'", _loadedSceneName, GameRuntime.LoadedSceneName);
                    return;
                }

                if (_cb == null) {
                    return;
                }

                try {
                    _cb(charCtrl, charException, _cbArgs);
                } catch (Exception ex) {
                    if (charCtrl != null) {
                        charCtrl.Destroy();
                    }

                    Log.Error("Failed to invoke user callback: {0}", ex.ToString());
                }
            }

            private Guid _loadedSceneUid;
            private string _loadedSceneName;

            private CbBuildChar _cb;
            private object[] _cbArgs;
        }

        //
        // Character asset type to load
        //
        private enum CharAssetType {
            /// <summary>
            /// These values travel through AssetsManager as boxed arguments and are cast back in
            /// CbLoadCharAsset.
            /// </summary>
            CharPart,       // Optional, used to distinguish loaded asset type in callback
            AnimClip,       // Optional, used to distinguish loaded asset type in callback
            AnimCtrller,    // Optional, used to distinguish loaded asset type in callback
        }
    }

    //
    // Async result of Character building
    //
    public sealed class BuildCharRequest : AsyncOpBase {
        /// <summary>
        /// Both stay null until Done; a CharException can also be synthesised from the base
        /// InternalError.
        /// </summary>
        private CharCtrl _charCtrl;
        private CharException _charException;

        public BuildCharRequest(ulong id, float timeout) : base(id, timeout) {
            _charCtrl = null;
            _charException = null;
        }

        public CharCtrl CharCtrl {
            get {
                return _charCtrl;
            }
        }

        /// <summary>
        /// Converts a base-class error into a CharException on first read: TIMEOUT becomes
        /// BuildCharRequestTimeout, and any other code becomes InternalErrorOccrrured with the
        /// error text. The converted value is cached and returned on later reads.
        /// </summary>
        public CharException CharException {
            get {
                if (_charException == null && InternalError != null) {
                    switch (InternalError.No) {
                        case AsyncOpException.TIMEOUT: {
                                _charException = new CharException(CharException.CodeEnum.BuildCharRequestTimeout);
                                break;
                            }
                        default: {
                                _charException = new CharException(CharException.CodeEnum.InternalErrorOccrrured, InternalError.ToString());
                                break;
                            }
                    }
                }

                return _charException;
            }
        }

        public override ExceptionBase Error {
            get {
                // External monitor should consider with 'CharException' only
                return CharException;
            }
        }

        /// <summary>
        /// Stores the outcome first, then completes the base operation with no base error, so Error
        /// reflects only charException.
        /// </summary>
        public void Done(CharCtrl charCtrl, CharException charException) {
            _charCtrl = charCtrl;
            _charException = charException;

            Done(null);
        }

        protected override void OnExecute(params object[] args) {
            CharBuilder charBuilder = args[0] as CharBuilder;
            // Build returns at once. Completion comes through CbBuildCharRequest, synchronously
            // for validation failures and pooled clones.
            charBuilder.Build(CbBuildCharRequest);
        }

        private void CbBuildCharRequest(CharCtrl charCtrl, CharException charException, params object[] args) {
            // A result that arrives after the request is no longer managed has no owner, so it is
            // destroyed here instead of being stored.
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(Id)) {
                //
                // If the BuildCharRequest object is already destroyed, the build character asset shouldn't not be returned to outside.
                // In this case, we should destroy the character asset manually
                //

                if (charCtrl != null) {
                    charCtrl.Destroy();
                }

                return;
            }

            Done(charCtrl, charException);
        }
    }
}
