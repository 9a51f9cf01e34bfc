using System.Collections;
using Game.Core.Common;
using Game.Core.Gui.Interface;
using TitanUtil;
using UnityEngine;

namespace Game.Core.Scene
{
    /// <summary>
    /// Switches the main scenes: loads the level of the given name, hands the arguments to the
    /// level's main scene and, when asked, covers the switch with the transitions panel. The
    /// switch ends when the scene calls EnableScene or its progress reaches 1; the scene is then
    /// told by SceneSwitched.
    /// </summary>
    public sealed class SceneManager : SingletonBase<SceneManager>
    {
        private object[] _args;
        private bool _sceneRegistered;
        private bool _sceneEnabled;
        private Coroutine _switching;

        /// <summary>
        /// True from SwitchScene until the new scene's SceneSwitched.
        /// </summary>
        public bool isLoading { get; private set; }

        /// <summary>
        /// The loading panel of the last switch, null when it was made without one.
        /// </summary>
        public ILoadingBehavior CurLoadingPanel { get; private set; }

        public SceneBase CurScene { get; private set; }

        public void SwitchScene(string sceneName)
        {
            SwitchScene(sceneName, true, new object[0]);
        }

        public void SwitchScene(string sceneName, bool showLoading)
        {
            SwitchScene(sceneName, showLoading, new object[0]);
        }

        public void SwitchScene(string sceneName, params object[] args)
        {
            SwitchScene(sceneName, true, args);
        }

        /// <summary>
        /// A switch asked for while another runs replaces it.
        /// </summary>
        public void SwitchScene(string sceneName, bool showLoading, params object[] args)
        {
            if (_switching != null)
            {
                StopCoroutine(_switching);
            }
            isLoading = true;
            _args = args ?? new object[0];
            _sceneRegistered = false;
            _sceneEnabled = false;
            CurLoadingPanel = showLoading ? SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanel() : null;
            _switching = StartCoroutine(DoSwitchScene(sceneName));
        }

        /// <summary>
        /// Called by each main scene in its Awake. The kept SceneGlobal is never the current scene.
        /// </summary>
        public void RegisterCurScene(SceneBase scene)
        {
            if (scene is SceneGlobal)
            {
                SingletonBase<SceneGlobal>.Touch();
                return;
            }
            CurScene = scene;
            if (isLoading)
            {
                _sceneRegistered = true;
                scene.SetArgsFromLastScene(_args);
                scene.Preload();
            }
        }

        /// <summary>
        /// The current scene has preloaded what it needs, so the running switch can end.
        /// </summary>
        public void EnableScene()
        {
            if (isLoading && _sceneRegistered)
            {
                _sceneEnabled = true;
            }
        }

        public void SetRanderSettingAndLightMap(SceneRenderSettingConfig config)
        {
            if (config == null)
            {
                return;
            }
            RenderSettings.fog = config.Fog;
            RenderSettings.fogColor = config.FogColor;
            RenderSettings.fogMode = config.FogMode;
            RenderSettings.fogDensity = config.FogDensity;
            RenderSettings.fogStartDistance = config.FogStartDistance;
            RenderSettings.fogEndDistance = config.FogEndDistance;
            RenderSettings.ambientLight = config.AmbientLight;

            int count = config.LightmapFar != null ? config.LightmapFar.Length : 0;
            LightmapData[] lightmaps = new LightmapData[count];
            for (int i = 0; i < count; i++)
            {
                lightmaps[i] = new LightmapData();
                lightmaps[i].lightmapFar = config.LightmapFar[i];
                if (config.LightmapNear != null && i < config.LightmapNear.Length)
                {
                    lightmaps[i].lightmapNear = config.LightmapNear[i];
                }
            }
            LightmapSettings.lightmaps = lightmaps;
        }

        private IEnumerator DoSwitchScene(string sceneName)
        {
            if (CurLoadingPanel != null)
            {
                while (CurLoadingPanel.WaitFlyedIn())
                {
                    yield return null;
                }
            }

            if (CurScene != null)
            {
                CurScene.Unload();
            }

            AsyncOperation operation = Application.LoadLevelAsync(sceneName);
            while (!operation.isDone)
            {
                yield return null;
            }
            if (!_sceneRegistered)
            {
                Log.Error("Level '{0}' has no main scene.", sceneName);
                isLoading = false;
                _switching = null;
                yield break;
            }

            while (!_sceneEnabled && CurScene.Progress < 1f)
            {
                if (CurLoadingPanel != null)
                {
                    CurLoadingPanel.UpdateProgressBar(CurScene.Progress);
                }
                yield return null;
            }

            if (CurLoadingPanel != null)
            {
                CurLoadingPanel.UpdateProgressBar(1f);
                while (!CurLoadingPanel.RunDone())
                {
                    yield return null;
                }
                CurLoadingPanel.DoFlyOut();
                while (CurLoadingPanel.WaitFlyedOut())
                {
                    yield return null;
                }
            }

            isLoading = false;
            _switching = null;
            CurScene.SceneSwitched();
        }
    }
}
