/*
 * Builds panel instances from prefabs under the panel root. Build(cb) puts the callback and a
 * fresh PanelAsset into a handle and loads the prefab through AssetsManager. When the load
 * finishes, CbLoadPanelToBuild takes a reference on the asset and instantiates it via
 * BuildFromLoadedAsset, gives the reference back if that fails, and reports either the PanelCtrl
 * or a PanelException. Build() wraps the same path in a managed BuildPanelRequest.
 * BuildFromLoadedAsset is also used when a PanelCtrl clones itself.
 */
using UnityEngine;

using TitanUtil;

using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Async;
using Game.Core.Asset;

namespace Game.Core.Gui.Panel
{
    public class PanelBuilder
    {
        public PanelBuilder( string panelName )
        {
            PanelName = panelName;
        }

        #region Public Members

        public string PanelName
        {
            get;
            private set;
        }

        #endregion //Public Members



        #region Public Methods

        /// <summary>
        /// Expects panelAsset to be loaded already. The PanelCtrl receives the asset and its name
        /// in the order OnCtrlInitiate reads them. If that fails, the new instance is destroyed and
        /// the error is rethrown as FAILED_TO_INITIATE_CTRL with the object and the error text.
        /// </summary>
        public static PanelCtrl BuildFromLoadedAsset( PanelAsset panelAsset )
        {
            AssetData panelData = panelAsset.GetPanelLoaded();

            GameObject gameObject = Object.Instantiate( panelData.Asset ) as GameObject;
            PanelCtrl panelCtrl = null;

            try
            {
                panelCtrl = gameObject.GetAddComponent<PanelCtrl>();
                panelCtrl.Initiate( panelAsset, panelAsset.PanelName );
            }
            catch ( System.Exception e )
            {
                Object.Destroy( gameObject );

                throw new PanelException( PanelException.FAILED_TO_INITIATE_CTRL,
                                         gameObject,
                                         e.ToString() );
            }

            return panelCtrl;
        }

        public delegate void CbBuildPanel( PanelCtrl panelCtrl,
                                           PanelException panelException,
                                           params object[] args );

        public void Build( CbBuildPanel cb,
                           params object[] args )
        {
            PanelBuildHandle handle = new PanelBuildHandle( cb,
                                                            args );
            // Each build gets its own PanelAsset, so each instance owns a separate reference.
            handle.PanelAsset = new PanelAsset( PanelName );
            handle.PanelAsset.SetPanelToLoad( ToPanelUri( PanelName ) );
            LoadPanelToBuild( handle );
        }

        public BuildPanelRequest Build()
        {
            // The operation executes only if creating it produced no error. Execute(this) hands
            // this builder to OnExecute as args[0].
            BuildPanelRequest buildOp = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BuildPanelRequest>( 30f );
            if ( buildOp.Error == null )
            {
                buildOp.Execute( this );
            }

            return buildOp;
        }

        #endregion //Public Methods
        
        #region Private Static Methods

        private static AssetUri ToPanelUri( string panelName )
        {
            // For example, "Shop" becomes a prefab uri under the panel root named "Shop".
            string assetName = panelName;
            string path = GuiPathDefine.PANELROOT;
            AssetUri panelUri = new AssetUri( path, assetName, TypeControl.Prefab );



            return panelUri;
        }

        #endregion //Private Static Methods

        #region Private Methods

        private void LoadPanelToBuild( PanelBuildHandle handle )
        {
            // The handle is the single extra argument, read back as args[0] in the callback.
            SingletonBase<AssetsManager>.Instance.GetObject( handle.PanelAsset.GetPanelToLoad(),
                                                             CbLoadPanelToBuild,
                                                             handle );
        }

        private void CbLoadPanelToBuild( AssetData assetData,
                                         AssetException assetException,
                                         params object[] args )
        {
            PanelBuildHandle handle = ( PanelBuildHandle ) args[ 0 ];

            // The load failed, so no reference was taken and nothing needs releasing.
            if ( assetData == null )
            {
                handle.Callback( null, new PanelException( PanelException.RELATED_ASSET_FAIL,
                                                           assetException.Message ) );
                return;
            }

            // The reference is taken before instantiating, so the finally block can release it on
            // failure. On success it passes to the PanelCtrl, which unloads it in OnCtrlDestroy.
            handle.PanelAsset.SetPanelLoaded( assetData );

            PanelCtrl panelCtrl = null;
            PanelException panelException = null;

            try 
            {
                panelCtrl = BuildFromLoadedAsset( handle.PanelAsset );
            }
            catch ( PanelException e )
            {
                panelException = e;
            }
            catch ( System.Exception e )
            {
                panelException = new PanelException( PanelException.UNHANDLED_INTERNAL_EXCEPTION,
                                                     e.ToString() );
            }
            finally
            {
                if ( panelException != null )
                {
                    handle.PanelAsset.UnloadPanel();
                }                
            }

            // Exactly one of panelCtrl and panelException is non-null here.
            handle.Callback( panelCtrl, panelException );
        }

        #endregion //Private Methods



        #region

        /// <summary>
        /// Carries the caller's callback, its args and the PanelAsset through the asynchronous
        /// prefab load.
        /// </summary>
        private sealed class PanelBuildHandle
        {
            public PanelBuildHandle( CbBuildPanel cb,
                                     object[] cbArgs )
            {
                PanelAsset = null;

                _cb = cb;
                _cbArgs = cbArgs;
            }

            #region Public Members

            public PanelAsset PanelAsset
            {
                get;
                set;
            }

            #endregion //Public Members

            #region Public Methods

            public void Callback( PanelCtrl panelCtrl,
                                  PanelException panelException )
            {
                // A null callback is allowed, but the built panel is then not handed to anyone.
                if ( _cb == null )
                {
                    return;
                }

                try
                {
                    _cb( panelCtrl,
                         panelException,
                         _cbArgs );
                }
                catch ( System.Exception e )
                {
                    // Exceptions from the caller's callback are logged here, so they do not
                    // propagate into the asset manager's callback.
                    Log.Error( "Failed to invoke user callback: {0}",
                               e.ToString() );
                }
            }

            #endregion //Public Methods

            #region Members

            // Class.
            private CbBuildPanel _cb;
            private object[] _cbArgs;

            #endregion
        }

        #endregion
    }
}
