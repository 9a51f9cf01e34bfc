/*
 * Panel that holds a serialized Animation reference and otherwise leaves every lifecycle hook
 * empty. Its only behaviour is to log an error at awake when that reference has not been assigned
 * in the inspector.
 */
namespace Game.Gui.Panel
{
    using UnityEngine;
    using TitanUtil;

    public class PanelConnecting : Game.Core.Gui.Panel.PanelBase
    {
        public PanelConnecting()
        {
        }

        #region prefab
        [SerializeField]
        private Animation _animation;
        #endregion

        protected override void OnPanelAwake()
        {
            if (this._animation == null)
            {
                Log.Error("This animation is null");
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
    }
}
