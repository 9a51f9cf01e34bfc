/*
 * A component on an instantiated fx object that holds the FxAsset it was built from. It unloads
 * that asset when the control is destroyed, clones it to build copies, and can parent itself to a
 * hardpoint.
 */
namespace Game.Core.Fx
{
    using System;
    using Game.Core.Common;
    using UnityEngine;

    public sealed class FxCtrl : CtrlBase, IHardpointAttachable
    {
        private static string _ctrlName = typeof(FxCtrl).Name;

        private FxAsset _fxAsset;

        public string FxName
        {
            get
            {
                return this._fxAsset.FxName;
            }
        }

        protected override void OnCtrlInitiate(params object[] args)
        {
            this._fxAsset = (FxAsset)args[0];
        }

        protected override void OnCtrlDestroy()
        {
            this._fxAsset.Unload();
            this._fxAsset = null;
        }

        /// <summary>
        /// Clones the asset and builds a new instance from it. If that fails, the cloned asset is
        /// unloaded before the exception is rethrown.
        /// </summary>
        protected override CtrlBase OnCtrlClone()
        {
            FxCtrl fxCtrl = null;
            FxAsset fxAsset = null;
            try
            {
                fxAsset = this._fxAsset.Clone();
                fxCtrl = FxBuilder.BuildFromFxAsset(fxAsset);
            }
            catch (Exception ex)
            {
                if (fxAsset != null)
                {
                    fxAsset.Unload();
                }
                throw ex;
            }
            return fxCtrl;
        }

        protected override string ToCtrlName()
        {
            // For an fx named smoke this gives FxCtrl(smoke).
            return string.Format("{0}({1})", FxCtrl._ctrlName, this.FxName);
        }

        /// <summary>
        /// Parents under the hardpoint transform, resets local position and rotation, then applies
        /// the hardpoint's calibration angle in local space. A null hardpoint is ignored.
        /// </summary>
        public void AttachToHp(Hardpoint hp)
        {
            if (hp == null)
            {
                return;
            }
            base.transform.parent = hp.Hp;
            base.transform.localPosition = Vector3.zero;
            base.transform.localRotation = Quaternion.identity;
            base.transform.Rotate(hp.AngleToCalibrate, Space.Self);
        }

        public void DetachFromHp(Hardpoint hp)
        {
            if (hp == null)
            {
                return;
            }
            if (base.transform.parent == null)
            {
                return;
            }
            // Detaches only when the current parent is this hardpoint's transform, compared by
            // instance id; any other parent is left alone.
            if (base.transform.parent.GetInstanceID() != hp.Hp.GetInstanceID())
            {
                return;
            }
            base.transform.parent = null;
        }

        public void DetachFromAnyHp()
        {
            if (base.transform.parent == null)
            {
                return;
            }
            base.transform.parent = null;
        }
    }
}
