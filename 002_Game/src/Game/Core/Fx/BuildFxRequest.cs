/*
 * Wraps one fx build as a managed async operation that carries a result and an error.
 * FxBuilder.Build() creates it through AsyncOpManager and calls Execute with the builder.
 * OnExecute then starts the callback-based build. When the build replies, CbBuildFxRequest either
 * completes the request through Done or, when the manager no longer holds its id, destroys the
 * unclaimed control.
 */
namespace Game.Core.Fx
{
    using Game.Core.Async;
    using Game.Core.Common;

    public sealed class BuildFxRequest : AsyncOpBase
    {
        private FxCtrl _fxCtrl;

        private FxException _fxException;

        public FxCtrl FxCtrl
        {
            get
            {
                return this._fxCtrl;
            }
        }

        public FxException FxException
        {
            get
            {
                // Builds the error lazily from the base internal error and caches it. An
                // FxException passed to Done therefore takes precedence, and later reads return
                // the same object.
                if (this._fxException == null && base.InternalError != null)
                {
                    switch (base.InternalError.No)
                    {
                        // Internal error 4 becomes FxException 2, whose message reads as a builder
                        // timeout. Every other internal error becomes FxException 3 carrying the
                        // internal error's text.
                        case 4:
                            this._fxException = new FxException(2, new object[0]);
                            break;
                        default:
                            this._fxException = new FxException(3, new object[]
                            {
                                InternalError.ToString()
                            });
                            break;
                    }
                }
                return this._fxException;
            }
        }

        /// <summary>
        /// Exposes the Fx-specific error through the base Error property, which FxBuilder.Build()
        /// checks before executing.
        /// </summary>
        public override ExceptionBase Error
        {
            get
            {
                return this.FxException;
            }
        }

        public BuildFxRequest(ulong id, float timeout) : base(id, timeout)
        {
            this._fxCtrl = null;
            this._fxException = null;
        }

        public void Done(FxCtrl fxCtrl, FxException fxException)
        {
            // The result fields are set before the base Done(null), so they are already in place
            // once the request is marked done.
            this._fxCtrl = fxCtrl;
            this._fxException = fxException;
            this.Done(null);
        }

        protected override void OnExecute(params object[] args)
        {
            FxBuilder fxBuilder = args[0] as FxBuilder;
            fxBuilder.Build(new FxBuilder.CbBuildFx(this.CbBuildFxRequest), new object[0]);
        }

        private void CbBuildFxRequest(FxCtrl fxCtrl, FxException fxException, params object[] args)
        {
            // A reply for an id the manager no longer holds has no receiver, so the control is
            // destroyed here instead of staying in the scene.
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(base.Id))
            {
                if (fxCtrl != null)
                {
                    fxCtrl.Destroy();
                }
            }
            else
            {
                this.Done(fxCtrl, fxException);
            }
        }
    }
}
