/*
 * Controller attached to each panel instance built by PanelBuilder. It owns the PanelAsset
 * reference it receives at initiation and gives it back when destroyed, except during shutdown.
 * Cloning makes a new PanelAsset with its own reference and builds a new instance from it,
 * releasing that reference if the build fails.
 */
using UnityEngine;

using Game.Core.Common;

namespace Game.Core.Gui.Panel
{
    public class PanelCtrl : CtrlBase
    {
        public PanelCtrl()
        {

        }



        #region Unity

        private void Awake()
        {

        }

        private void Start()
        {

        }

        private void Update()
        {

        }

        #endregion //Unity



        #region CtrlBase Overrides
        
        protected override void OnCtrlInitiate( params object[] args )
        {
            // The argument order is fixed by PanelBuilder.BuildFromLoadedAsset: the asset first,
            // then the name.
            _panelAsset = args[ 0 ] as PanelAsset;
            _panelName = args[ 1 ] as string;
        }

        protected override void OnCtrlDestroy()
        {
            if ( GameRuntime.IsShuttingDown )
            {
                return;
            }

            // Gives back the reference taken in PanelBuilder or in Clone. During shutdown it is
            // left alone.
            _panelAsset.UnloadPanel();
            _panelAsset = null;
        }

        protected override CtrlBase OnCtrlClone()
        {
            PanelCtrl clonePanelCtrl = null;
            PanelAsset clonePanelAsset = null;

            try 
            {
                clonePanelAsset = _panelAsset.Clone();
                clonePanelCtrl = PanelBuilder.BuildFromLoadedAsset( clonePanelAsset );
            }
            catch ( System.Exception e )
            {
                // BuildFromLoadedAsset has already destroyed any half-built object. Only the
                // clone's extra reference is released here before rethrowing.
                if ( clonePanelAsset != null )
                {
                    clonePanelAsset.UnloadPanel();
                }

                // Promote the exception.
                throw e;
            }

            return clonePanelCtrl;
        }
        
        protected override string ToCtrlName()
        {
            return _panelName;
        }

        #endregion //CtrlBase

        #region Members

        // Class.
        // This member points to the asset of the panel. It MUST BE destroyed manually!!!
        private PanelAsset _panelAsset;
        private string _panelName;

        #endregion
    }
}
