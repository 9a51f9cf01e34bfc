/*
 * Base for scene controllers with a create-once, destroy-once lifecycle, leaving subclasses the
 * hooks for setup, teardown, naming and copying. Initiate runs setup and naming a single time.
 * Destroy queues Unity destruction and marks the object as destroying until OnDestroy marks it
 * destroyed. Clone copies only a live, initiated controller.
 */
using UnityEngine;

namespace Game.Core.Common
{
    public abstract class CtrlBase : MonoBehaviour
    {
        #region Interface Method

        public bool IsDestroying { get { return this._destroying; } }
        /// <summary>
        /// this == null uses Unity's overloaded equality, which is true once the native object is
        /// gone, so it also covers destruction not made through Destroy.
        /// </summary>
        public bool IsDestroyed { get { return (this == null || this._destroyed); } }

        /// <summary>
        /// 克隆对象，自动获取克隆目标的位置与方向然后实例化
        /// </summary>
        /// <param name="ctrl"></param>
        public static CtrlBase Clone(CtrlBase ctrl)
        {
            if (!ctrl.IsInitiated)
            {
                return null;
            }

            if (ctrl.IsDestroying)
            {
                return null;
            }

            if (ctrl.IsDestroyed)
            {
                return null;
            }

            var clone = ctrl.OnCtrlClone();
            if (clone == null)
            {
                return null;
            }

            // Position and rotation are copied in world space, and scale as local scale.
            clone.transform.position = ctrl.transform.position;
            clone.transform.rotation = ctrl.transform.rotation;
            clone.transform.localScale = ctrl.transform.localScale;

            return clone;
        }

        public void Initiate(params object[] args)
        {
            if (this.IsInitiated)
            {
                return;
            }

            this.OnCtrlInitiate(args);
            // The name is set after OnCtrlInitiate so that ToCtrlName can use state set there.
            this.name = this.ToCtrlName();
            this._initiated = true;
        }

        public void Destroy()
        {
            if (this.IsDestroyed)
            {
                return;
            }

            if (this.IsDestroying)
            {
                return;
            }

            // Unity destroys the object later, so _destroying covers the gap and makes a second
            // call return early.
            Object.Destroy(this.gameObject);
            this._destroying = true;
        }
        #endregion

        #region Private

        private bool _initiated;

        protected bool IsInitiated { get { return this._initiated; } }
        
        private bool _destroying;
        private bool _destroyed;

        private void OnDestroy()
        {
            // During application quit OnCtrlDestroy is skipped and both flags keep their values.
            if (!GameRuntime.IsShuttingDown)
            {
                this.OnCtrlDestroy();
                this._destroying = false;
                this._destroyed = true;
            }
        }

        /// <summary>
        /// 创建后调用
        /// </summary>
        /// <param name="args"></param>
        protected abstract void OnCtrlInitiate(params object[] args);

        /// <summary>
        /// 销毁后调用
        /// </summary>
        protected abstract void OnCtrlDestroy();

        protected abstract CtrlBase OnCtrlClone();

        /// <summary>
        /// 控制体命名规则
        /// </summary>
        /// <returns></returns>
        protected abstract string ToCtrlName();

        #endregion
    }
}
