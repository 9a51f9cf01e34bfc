/*
 * Wraps PanelBuilder's callback-based build in an async operation that AsyncOpManager tracks.
 * OnExecute starts the build. The result is kept only while the manager still tracks this
 * operation's id; otherwise a panel that arrives late is destroyed at once. Errors from the async
 * layer are turned into a PanelException when the property is first read, and that object is kept
 * for later reads.
 */
using Game.Core.Async;
using Game.Core.Common;

using Type = System.Type;

namespace Game.Core.Gui.Panel
{
    public sealed class BuildPanelRequest : AsyncOpBase
    {
        #region Constructor

        public BuildPanelRequest( ulong id, float timeout ) : base( id, timeout )
        {
            _panelCtrl = null;
            _panelException = null;
        }

        #endregion //Constructor

        #region Public Members

        public PanelCtrl PanelCtrl
        {
            get
            {
                return _panelCtrl;
            }
        }

        public PanelException PanelException
        {
            get
            {
                // Converts only when no panel error was set by Done. Internal error number 4
                // becomes the timeout code, and any other number becomes the generic error
                // carrying the internal error's text.
                if ( ( _panelException == null ) && ( InternalError != null ) )
                {
                    switch ( InternalError.No )
                    {
                         case 4:
                            {
                                _panelException = new PanelException( PanelException.ASYNCOPERATION_TIMEOUT );
                            }
                            break;

                         default:
                            {
                                _panelException = new PanelException( PanelException.ASYNCOPERATION_ERROR,
                                                                      InternalError.ToString() );
                            }
                            break;                        
                    }
                }

                return _panelException;
            }
        }

        public override ExceptionBase Error
        {
            // Callers of the base Error get the panel-specific exception, including the converted
            // async errors.
            get { return PanelException; }
        }

        #endregion //Public Members

        #region Public Methods

        /// <summary>
        /// The results are stored before the base Done(null) runs, so they are already readable
        /// when completion is signalled.
        /// </summary>
        public void Done( PanelCtrl panelCtrl, PanelException panelException )
        {
            _panelCtrl = panelCtrl;
            _panelException = panelException;

            Done( null );
        }

        #endregion

        #region Async Op Base Overrides

        protected override void OnExecute( params object[] args )
        {
            // The first execute argument must be a PanelBuilder. PanelBuilder.Build() passes
            // itself here.
            PanelBuilder panelBuilder = args[0] as PanelBuilder;
            panelBuilder.Build( CbBuildPanelRequest );
        }
        
        #endregion //Async Op Base Overrides

        #region Callbacks

        private void CbBuildPanelRequest( PanelCtrl panelCtrl, PanelException panelException, params object[] args )
        {
            // The operation is no longer tracked by the manager, so no one will read the result.
            // Destroying the panel here keeps it from staying alive unseen.
            if ( !SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp( Id ) )
            {
                if ( panelCtrl != null )
                {
                    panelCtrl.Destroy();
                }
                return;
            }

            Done( panelCtrl, panelException );
        }

        #endregion //Callbacks

        #region Members

        private PanelCtrl _panelCtrl;
        
        private PanelException _panelException;

        #endregion //Members
    }
}
