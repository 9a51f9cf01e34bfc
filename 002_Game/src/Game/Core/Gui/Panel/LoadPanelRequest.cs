/*
 * Tracks one asynchronous panel load. OnExecute starts a PanelBuilder, and CbBuildPanelRequest
 * turns its result into a PanelBase or an error. Done then registers the panel with PanelManager,
 * applies the requested after-load action, clears the loading entry and runs every queued
 * PanelLoaded callback. PanelManager creates these requests through AsyncOpManager and sets the
 * after-load action and callbacks before Execute. It keeps the request in its loading map until
 * Done removes it. Errors from the base operation are exposed lazily as a PanelException.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;


namespace Game.Core.Gui.Panel
{
    public sealed class LoadPanelRequest : AsyncOpBase
    {
        private PanelBase _panel;
        private PanelException _panelException;

        private List<PanelLoadedCb> _cbStructs;

        /// <summary>
        /// After-load action that Done applies. Requests that DoLoadPanel creates for an already
        /// loaded panel never set it, so it keeps the enum's default value.
        /// </summary>
        private AfterPanelLoaded _afterLoadedToDo;

        public LoadPanelRequest(ulong id, float timeout)
            : base(id, timeout)
        {
            _panel = null;
            _panelException = null;
        }

        public PanelBase Panel
        {
            get { return _panel; }
        }

        public PanelException PanelException
        {
            get
            {
                // Converted from the base InternalError on the first read and then cached. An
                // exception passed to Done is returned as is.
                if (_panelException == null && InternalError != null)
                {
                    // Code 4 gets its own exception code; any other base error is wrapped together
                    // with its text.
                    switch (InternalError.No)
                    {
                        case 4:
                            _panelException = new PanelException(38);
                            break;
                        default:
                            _panelException = new PanelException(
                                39, InternalError.ToString());
                            break;
                    };
                }

                return _panelException;
            }
        }

        /// <summary>
        /// Routes the base error through PanelException, so reading Error also converts and caches
        /// a base error.
        /// </summary>
        public override ExceptionBase Error
        {
            get
            {
                return PanelException;
            }
        }

        /// <summary>
        /// Takes the AfterPanelLoaded value as an int, as PanelManager passes (int)state. It must
        /// be set before the build completes for Done to act on it.
        /// </summary>
        public void AfterPanelLoadedToDoState(int state)
        {
            _afterLoadedToDo = (AfterPanelLoaded)(state);
        }

        /// <summary>
        /// Callbacks are kept in the order they are added, and duplicates are allowed. A null cb is
        /// stored but skipped by Done. The list is created on first use.
        /// </summary>
        public void AddLoadedPanelCb(PanelManager.PanelLoaded cb, object[] args)
        {
            if (_cbStructs == null)
            {
                _cbStructs = new List<PanelLoadedCb>();
            }

            PanelLoadedCb pcb = new PanelLoadedCb();
            pcb.cb = cb;
            pcb.args = args;
            _cbStructs.Add(pcb);
        }

        /// <summary>
        /// 设置异步请求完成
        /// </summary>
        public void Done(PanelBase panel, UnityEngine.Transform parent, string panelName,
            PanelException panelException)
        {
            _panel = panel;
            _panelException = panelException;

            PanelManager panelManager = SingletonBase<PanelManager>.Instance;
            // The panel is reparented and registered only when it exists, a parent was given and
            // no panel is yet registered under the name. Otherwise the existing registration stays
            // and this panel is not added.
            if (_panel != null && parent != null
                && panelManager.GetPanel(panelName) == null)
            {
                panelManager.SetInitPositionAfterSetParent(_panel.gameObject, parent.gameObject);
                panelManager.AddPanel(panelName, _panel);
            }

            // SetPanelActive and SwitchPanel look the panel up by name, so they rely on the
            // AddPanel step above having run.
            if (_panel != null)
            {
                if (_afterLoadedToDo == AfterPanelLoaded.activePanel)
                {
                    panelManager.SetPanelActive(panelName, true);
                }
                else if (_afterLoadedToDo == AfterPanelLoaded.switchPanel)
                {
                    panelManager.SwitchPanel(panelName);
                }
                else if (_afterLoadedToDo == AfterPanelLoaded.dontDo)
                {
                    _panel.gameObject.SetActive(false);
                }
            }

            // Removed before the callbacks run, so a callback that asks for the same panel no
            // longer finds it loading.
            panelManager.RemoveLoadingPanel(panelName);

            // Every callback receives the same name, GameObject (null on failure) and exception,
            // plus the args it was registered with.
            if (_cbStructs != null)
            {
                for (int i = 0; i < _cbStructs.Count; ++i)
                {
                    PanelLoadedCb pcb = _cbStructs[i];
                    if (pcb.cb != null)
                    {
                        pcb.cb(panelName, (_panel != null) ? _panel.gameObject : null, _panelException, pcb.args);
                    }
                }
            }

            // Completes through the single-argument Done overload, and only after all callbacks
            // have run.
            Done(null);
        }

        protected override void OnExecute(params object[] args)
        {
            // These args come from PanelManager's Execute(builder, parent): args[0] is the
            // PanelBuilder and args[1] the parent Transform. The parent is passed back, together
            // with the panel name, as the build callback's args.
            PanelBuilder builder = args[0] as PanelBuilder;
            builder.Build(CbBuildPanelRequest,
                new object[] { args[1], builder.PanelName });
        }

        private void CbBuildPanelRequest(PanelCtrl panelCtrl, PanelException panelException, params object[] args)
        {
            // If AsyncOpManager no longer manages this operation, the freshly built panel is
            // destroyed and no completion or callback runs.
            if (!AsyncOpManager.Instance.HasManagedAsyncOp(Id))
            {
                if (panelCtrl != null)
                {
                    panelCtrl.Destroy();
                }

                return;
            }

            // A build failure logs a warning and completes the request with the error, so the
            // pending entry is removed and its callbacks receive the error.
            if (panelCtrl == null)
            {
                TitanUtil.Log.Warn(panelException.Message);
                Done(null, args[0] as UnityEngine.Transform, args[1] as string, panelException);
                return;
            }

            // A built object with no PanelBase component becomes an error completion, using code
            // 35 with the panel name.
            PanelBase panel = panelCtrl.gameObject.GetComponent<PanelBase>();
            UnityEngine.Transform parent = args[0] as UnityEngine.Transform;
            string panelName = args[1] as string;

            if (panel == null)
            {
                panelException = new PanelException(35, panelName);
                Done(null, parent, panelName, panelException);
            }
            else
            {
                Done(panel, parent, panelName, panelException);
            }
        }
    }

    internal class PanelLoadedCb
    {
        public PanelManager.PanelLoaded cb;
        public object[] args;
    }
}
