/*
 * Controls a merged character model and holds the CharAsset it was built from, each part's
 * CharPartInfo and each part's main material. CharBuilder adds it and passes those three through
 * Initiate. OnCtrlInitiate stores them and attaches any loaded animator controller, OnCtrlDestroy
 * unloads the asset, and OnCtrlClone builds a new character from a copy of the asset. The other
 * members read or edit that state: they swap animation clips on the Animator, alter part
 * materials, parent the model to hardpoints, and expose hardpoints and colliders taken from the
 * Base part's info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Async;
using Game.Core.Asset;
using Game.Core.Common;

namespace Game.Core.Model.Character {
    public sealed class CharCtrl : CtrlBase, IHardpointAttachable {
        /// <summary>
        /// OnCtrlDestroy unloads this asset; a clone gets a copied CharAsset instead of this one.
        /// </summary>
        private CharAsset _charAsset;
        private Dictionary<CharPartType, CharPartInfo> _partInfoTbl;
        /// <summary>
        /// These are the material instances collected while merging; edits through this class
        /// change those objects in place.
        /// </summary>
        private Dictionary<CharPartType, Material> _partMainMaterialTbl;
        private Animator _animator;
        /// <summary>
        /// Starts false, so the controller attached during initiation is used without clip
        /// overrides until this is set to true.
        /// </summary>
        private bool _animCtrllerClipsOverridability;

        public CharCtrl() {
            //
            // Mono behaviour, don't need to move
            //
        }

        /// <summary>
        /// Type name, cached once for ToCtrlName.
        /// </summary>
        static string _ctrlName = typeof(CharCtrl).Name;

        public CharType CharType {
            get {
                return _charAsset.CharType;
            }
        }

        public string CharName {
            get {
                return _charAsset.CharName;
            }
        }

        public int ResType {
            get {
                return _charAsset.ResType;
            }
        }

        public string ResUid {
            get {
                return _charAsset.ResUid;
            }
        }

        public bool IsComposedBy(CharPartType partType) {
            return _charAsset.HasPartLoaded(partType);
        }

        /// <summary>
        /// Returns the name of the loaded prefab asset for the part, not of the instantiated
        /// object.
        /// </summary>
        public string GetPartName(CharPartType partType) {
            AssetData assetData = _charAsset.GetPartLoaded(partType);
            return assetData.Asset.name;
        }

        /// <summary>
        /// The argument order must match the Initiate call in CharBuilder.BuildFromCharAsset:
        /// asset, part infos, main materials. A loaded controller asset that is not a
        /// RuntimeAnimatorController is ignored.
        /// </summary>
        protected override void OnCtrlInitiate(params object[] args) {
            _charAsset = (CharAsset)args[0];
            _partInfoTbl = (Dictionary<CharPartType, CharPartInfo>)args[1];
            _partMainMaterialTbl = (Dictionary<CharPartType, Material>)args[2];

            AssetData assetData = _charAsset.GetAnimCtrllerLoaded();
            if (assetData != null) {
                RuntimeAnimatorController animCtrller = assetData.Asset as RuntimeAnimatorController;
                if (animCtrller != null) {
                    AttachAnimCtrller(animCtrller);
                }
            }
        }

        /// <summary>
        /// After this, members that read _charAsset or the tables throw, because the references are
        /// nulled.
        /// </summary>
        protected override void OnCtrlDestroy() {
            _charAsset.Unload();
            _charAsset = null;

            _partInfoTbl = null;
            _partMainMaterialTbl = null;
        }

        /// <summary>
        /// Builds a fresh character from a copy of the asset with the one-argument
        /// BuildFromCharAsset, so a clone always lacks the flat mesh shadow. If building fails, the
        /// copy is unloaded before the exception is rethrown.
        /// </summary>
        protected override CtrlBase OnCtrlClone() {
            CharCtrl charCtrl = null;
            CharAsset charAssetCopied = null;
            try {
                charAssetCopied = _charAsset.Clone();
                charCtrl = CharBuilder.BuildFromCharAsset(charAssetCopied);
            } catch (Exception ex) {
                if (charAssetCopied != null) {
                    charAssetCopied.Unload();
                }

                throw ex;
            }

            return charCtrl;
        }

        /// <summary>
        /// For example, CharCtrl(Avg,hero,b01), where the last item is the Base prefab's name.
        /// </summary>
        protected override string ToCtrlName() {
            return string.Format("{0}({1},{2},{3})",
                _ctrlName,
                this.CharType,
                CharName,
                GetPartName(CharPartType.Base));
        }

        /// <summary>
        /// Throwing variant of TryGetPartInfo, for callers that need the part to exist.
        /// </summary>
        private CharPartInfo GetPartInfo(CharPartType partType) {
            var partInfo = TryGetPartInfo(partType);
            if (partInfo == null) {
                throw new CharException(CharException.CodeEnum.PartInfoNotFound, partType, this);
            }

            return partInfo;
        }

        private CharPartInfo TryGetPartInfo(CharPartType partType) {
            CharPartInfo partInfo = null;
            _partInfoTbl.TryGetValue(partType, out partInfo);
            return partInfo;
        }

        public Animator Animator {
            get {
                // A missing Animator is looked up again on each access, since a null result is not
                // cached.
                if (_animator == null) {
                    _animator = this.GetComponent<Animator>();
                }

                return _animator;
            }
        }

        public bool AnimCtrllerClipsOverridability {
            get {
                return _animCtrllerClipsOverridability;
            }
            set {
                // Changing the flag reapplies the current controller so the new setting takes
                // effect; without an Animator or a controller, only the flag changes.
                if (_animCtrllerClipsOverridability == value) {
                    return;
                }

                _animCtrllerClipsOverridability = value;
                if (Animator == null) {
                    return;
                }

                if (Animator.runtimeAnimatorController == null) {
                    return;
                }

                AttachAnimCtrller(Animator.runtimeAnimatorController);
            }
        }

        /// <summary>
        /// With overridability off, the controller is assigned as given. With it on, the controller
        /// is wrapped in an AnimatorOverrideController that keeps the original but substitutes
        /// loaded clips. Without an Animator nothing happens.
        /// </summary>
        public void AttachAnimCtrller(RuntimeAnimatorController animCtrller) {
            if (Animator == null) {
                return;
            }

            //
            // Reference to http://docs.unity3d.com/Documentation/ScriptReference/AnimatorOverrideController.html
            //   and http://forum.unity3d.com/threads/72467-Assigning-Animations-at-Runtime-or-changing-them-using-the-Animator-(Mechanim).
            //

            if (AnimCtrllerClipsOverridability) {
                //
                // Copy the animator controller before making any state
                //

                AnimatorOverrideController copiedCtrller = new AnimatorOverrideController();
                copiedCtrller.name = animCtrller.name;
                copiedCtrller.runtimeAnimatorController = animCtrller;

                //
                // Override original animation clips with Character animation clips
                //

                for (int c = 0; c < copiedCtrller.clips.Length; ++c) {
                    // A clip is replaced only when the character loaded a clip with the same name
                    // as the controller's original clip. For example, a controller clip named run
                    // is swapped for the loaded run, while unmatched clips keep their originals.
                    string managedClipName = copiedCtrller.clips[c].originalClip.name;
                    if (_charAsset.HasAnimClipLoaded(managedClipName)) {
                        AssetData assetData = _charAsset.GetAnimClipLoaded(managedClipName);
                        var newClip = assetData.Asset as AnimationClip;
                        copiedCtrller[managedClipName] = newClip;
                    }
                }

                animCtrller = copiedCtrller;
            }

            Animator.runtimeAnimatorController = animCtrller;
        }

        /// <summary>
        /// Returns false rather than throwing when the part has no info.
        /// </summary>
        public bool HasMaterialToAlter(CharPartType partType, string materialName) {
            var partInfo = TryGetPartInfo(partType);
            return partInfo == null ? false : partInfo.HasMaterial(materialName);
        }

        public string GetMainMaterialName(CharPartType partType) {
            Material mat = GetPartMainMaterial(partType);
            return mat.name;
        }

        /// <summary>
        /// Copies the named alternative material's properties into the part's existing main
        /// material and renames it, so the renderer keeps the same material object. Throws
        /// CharException when the part has no info or no main material. With defaultRenderQueue
        /// false, the current render queue is kept, including any value set by
        /// OverrideMaterialRenderQueue.
        /// </summary>
        public void AlterMainMaterial(CharPartType partType, string materialName, bool defaultRenderQueue = true) {
            CharPartInfo partInfo = GetPartInfo(partType);
            Material  mainMat = GetPartMainMaterial(partType);
            Material newMat = partInfo.GetMaterial(materialName);

            mainMat.name = materialName;
            mainMat.CopyPropertiesFromMaterial(newMat);

            if (defaultRenderQueue) {
                mainMat.renderQueue = newMat.renderQueue;
            }
        }

        /// <summary>
        /// Throws CharException when the part has no main material.
        /// </summary>
        public void OverrideMaterialRenderQueue(CharPartType partType, int renderQueue) {
            Material  mainMat = GetPartMainMaterial(partType);
            mainMat.renderQueue = renderQueue;
        }

        private Material GetPartMainMaterial(CharPartType partType) {
            Material  mainMat = TryGetPartMainMaterial(partType);
            if (mainMat == null) {
                throw new CharException(CharException.CodeEnum.PartMainMaterialNotFound, partType, this);
            }

            return mainMat;
        }

        private Material TryGetPartMainMaterial(CharPartType partType) {
            Material mainMaterial = null;
            _partMainMaterialTbl.TryGetValue(partType, out mainMaterial);
            return mainMaterial;
        }

        /// <summary>
        /// These hardpoints, and the colliders below, come only from the Base part info and are
        /// null when that info is absent.
        /// </summary>
        public Hardpoint HpHandR {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.HpHandR;
            }
        }

        public Hardpoint HpHandL {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.HpHandL;
            }
        }

        public Hardpoint HpMount {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.HpMount;
            }
        }

        public bool HasHp(string hpName) {
            var partInfo = TryGetPartInfo(CharPartType.Base);
            return partInfo == null ? false : partInfo.HasHp(hpName);
        }

        /// <summary>
        /// Unlike HasHp, this assumes Base info exists, so check HasHp first.
        /// </summary>
        public Hardpoint GetHp(string hpName) {
            var partInfo = TryGetPartInfo(CharPartType.Base);
            return partInfo.GetHp(hpName);
        }

        /// <summary>
        /// Parents the character to hp.Hp, zeroes its local position and rotation, then applies the
        /// hardpoint's calibration rotation on top. Unity keeps the world pose when the parent
        /// changes, so the reset is what snaps the character onto the hardpoint.
        /// </summary>
        public void AttachToHp(Hardpoint hp) {
            //
            // Reset transform
            //

            this.transform.parent = hp.Hp;
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity;

            //
            // Rotate to calibrate
            //

            this.transform.Rotate(hp.AngleToCalibrate);
        }

        public void DetachFromHp(Hardpoint hp) {
            //
            // If this Character is not attach on the target hardpoint, then this call will be suppressed
            //

            if (this.transform.parent == null) {
                return;
            }

            // Comparing instance IDs checks for that exact Transform, so a character under any
            // other parent stays attached.
            if (this.transform.parent.GetInstanceID() != hp.Hp.GetInstanceID()) {
                return;
            }

            this.transform.parent = null;
        }

        /// <summary>
        /// Clears any parent, whether or not it is a hardpoint.
        /// </summary>
        public void DetachFromAnyHp() {
            //
            // If this Character is not attach on the target hardpoint, then this call will be suppressed
            //

            if (this.transform.parent == null) {
                return;
            }

            this.transform.parent = null;
        }

        public Collider ColliderHead {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.ColliderHead;
            }
        }

        public Collider ColliderFace {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.ColliderFace;
            }
        }

        public Collider ColliderChest {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.ColliderChest;
            }
        }

        public Collider ColliderHandR {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.ColliderHandR;
            }
        }

        public Collider ColliderHandL {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.ColliderHandL;
            }
        }

        public Collider ColliderSkirt {
            get {
                var partInfo = TryGetPartInfo(CharPartType.Base);
                return partInfo == null ? null : partInfo.ColliderSkirt;
            }
        }
    }
}
