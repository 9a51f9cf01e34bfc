/*
 * Shows the volume panel while the scene is enabled and finishes when the panel's home button is
 * clicked; Escape reaches the same path by calling the panel's Home. Enabling loads and switches
 * to the panel and subscribes to the global Escape event, and disabling removes that listener
 * together with the panel's home listener. While _loading is set, the panel callback sets Progress
 * to 1 and the next update asks the scene manager to enable the scene.
 */
using Game.Core.Common;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Gui.Panel;

using UnityEngine;

namespace Game.Scene.SubScene
{
    public class SubSceneVolume : SceneBase
    {
        [SerializeField]
        private Transform topAnchor;

        private bool _loading;

        private PanelVolume _panelVolume;

        protected override void OnSceneAwake()
        {
            SceneName = "volume";
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
            // Clearing _loading first means EnableScene is requested only once per load.
            if (_loading && Progress >= 1f)
            {
                _loading = false;
                SingletonBase<SceneManager>.Instance.EnableScene();
            }
        }

        protected override void OnSceneEnabled()
        {
            SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_volume", topAnchor,
                OnPanelLoaded);

            SingletonBase<SceneGlobal>.Instance.Event.AddListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnSceneDisabled()
        {
            if (_panelVolume)
            {
                _panelVolume.Event.RemoveListener(PanelVolumeEventType.HOME_ON_CLICK, HomeOnClick);
            }

            SingletonBase<SceneGlobal>.Instance.Event.RemoveListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnSceneDestroy()
        {
            if (GameRuntime.IsShuttingDown) return;

            _panelVolume = null;
        }

        protected override void OnSceneSwitched()
        {
        }

        private void OnPanelLoaded(string panelName, GameObject panelGo,
            PanelException exception, params object[] args)
        {
            switch (panelName)
            {
                case "panel_volume":

                    _panelVolume = SingletonBase<PanelManager>.Instance.GetPanel<PanelVolume>("panel_volume");

                    // Added on every panel load; OnSceneDisabled removes it.
                    _panelVolume.Event.AddListener(PanelVolumeEventType.HOME_ON_CLICK, HomeOnClick);

                    if (_loading)
                        Progress = 1f;
                    break;
            }
        }

        private void HomeOnClick(PanelVolumeEvent e)
        {
            IsDone = true;
            // Leaving also releases the global input key lock if it is held.
            if (SingletonBase<SceneGlobal>.Instance.InputKey.Lock)
            {
                SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }
        }

        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            // The Escape listener is global, so an instance whose object is inactive ignores it.
            if (!gameObject.activeInHierarchy)
                return;

            if (_panelVolume)
            {
                _panelVolume.Home();
            }
        }
    }
}
