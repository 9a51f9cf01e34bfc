/*
 * Runs once the scene is switched to. It first removes leftover manager objects one per frame,
 * then loads all configs and applies the frame-rate and disk-cache limits. When
 * GameRuntime.LoadFromAbd is set, it also waits for the download transitions panel to fly in
 * before switching to the "login" scene. OnSceneStart only marks progress complete, enables the
 * scene and restricts rotation to landscape. A config load error shows a fatal message and stops
 * the flow without switching.
 */
using Game.Common;
using Game.Conf;
using Game.Conf.Setup;
using Game.Core.Asset;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Res;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Play;
using System;
using System.Collections;
using SolbeNix;
using UnityEngine;

namespace Game.Scene
{
  /// <summary>
  /// 预登录场景，用于销毁之前场景中残留的DontDestroyOnLoad对象，并加载随后会用到的全局配置
  /// </summary>
  public sealed class ScenePrelogin : SceneBase
  {
    public ScenePrelogin()
    {
    }

    protected override void OnSceneAwake()
    {
    }

    protected override void OnSceneStart()
    {
      this.Progress = 1f;
      SingletonBase<SceneManager>.Instance.EnableScene();
      this.DisableRotatePortrait();
    }

    protected override void OnSceneUpdate()
    {
    }

    protected override void OnSceneEnabled()
    {
    }

    protected override void OnSceneDisabled()
    {
    }

    protected override void OnSceneDestroy()
    {
    }

    protected override void OnScenePreload()
    {
    }

    protected override void OnSceneSwitched()
    {
      this.StartCoroutine(this.PreloginProcedure());
    }

    /// <summary>
    /// 预登录流程
    /// </summary>
    private IEnumerator PreloginProcedure()
    {
      // The destroy routine is stepped by hand so each of its yields becomes one frame of this
      // coroutine; config loading starts only after every listed type is gone.
      IEnumerator routine = this.DestroySingletons();
      while (routine.MoveNext())
      {
        yield return null;
      }
      yield return new WaitForSeconds(0.1f);
      SingletonBase<SceneGlobal>.Instance.OnPreloginToDoSomething();
      // The handler is registered before configs load, so it is in place for any update request
      // that follows.
      SingletonBase<DesignTableManager>.Instance.RegisterDesignNeedUpdateHandler(new DesignTableManager.DesignNeedUpdateHandler(this.DesingTableHandler));
      SingletonBase<ConfigManager>.Instance.LoadAllConfigs();
      while (SingletonBase<ConfigManager>.Instance.IsLoading)
        yield return null;
      // On failure the error number is shown to the player and the scene never switches to login.
      if (SingletonBase<ConfigManager>.Instance.Error != null)
      {
        TitanUtil.Log.Error("{0}", SingletonBase<ConfigManager>.Instance.Error.ToString());
        SingletonBase<SceneGlobal>.Instance.ShowErrorMsg(SysMsgID.FatalErrorDetail, null, SingletonBase<ConfigManager>.Instance.Error.No);
      }
      else
      {
        ConfigGeneral config = SingletonBase<ConfigManager>.Instance.GetConfig<ConfigGeneral>();
        Application.targetFrameRate = config.TargetFrameRate;
        // The config value is in megabytes, so 512 becomes 536,870,912 bytes; the long literals
        // keep the product from overflowing int.
        Caching.maximumAvailableDiskSpace = config.MaximumAvailableDiskSpace * 1024L * 1024L;
        if (GameRuntime.LoadFromAbd)
        {
          PanelTransitions transitionsPanel = SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanelWithDownlad() as PanelTransitions;
          SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
          // Polled once per frame until the panel has finished flying in.
          while (transitionsPanel.WaitFlyedIn())
          {
            yield return null;
          }
        }
        SingletonBase<SceneManager>.Instance.SwitchScene("login", false);
      }
    }

    /// <summary>
    /// Destroys the whole GameObject of the first instance found, and does nothing when none
    /// exists.
    /// </summary>
    private void SafeFindAndDestroyGameObject<T>() where T : MonoBehaviour
    {
      T monoBehaviour = UnityEngine.Object.FindObjectOfType<T>();
      if (monoBehaviour != null)
      {
        UnityEngine.Object.Destroy(monoBehaviour.gameObject);
      }
    }

    private IEnumerator DestroySingletons()
    {
      Type[] typesToDestroy = new Type[] { typeof(AsyncOpManager), typeof(ConfigManager), typeof(ConfigSetupAgent), typeof(Player), typeof(StackCore),
                                           typeof(ResManager), typeof(DesignTableManager), typeof(PanelManager), typeof(SceneManager), typeof(GameRuntime),
                                           typeof(AssetsManager), typeof(AssetsAgent)};

      for (int i = 0; i < typesToDestroy.Length; i++)
      {
        while (true)
        {
          MonoBehaviour behavior = UnityEngine.Object.FindObjectOfType(typesToDestroy[i]) as MonoBehaviour;
          if (behavior == null)
            break;
          UnityEngine.Object.Destroy(behavior.gameObject);
          yield return null;
        }
      }
    }

    private void DisableRotatePortrait()
    {
      Screen.autorotateToPortrait = false;
      Screen.autorotateToPortraitUpsideDown = false;
      // A portrait device is first forced to landscape, so autorotation resumes only among
      // landscape orientations now that portrait rotation is off.
      if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        Screen.orientation = ScreenOrientation.LandscapeLeft;
      Screen.orientation = ScreenOrientation.AutoRotation;
    }
    
    private bool DesingTableHandler(string fileName)
    {
      // Acts only after all tables are preloaded and ready, and returns false in every case.
      if (SingletonBase<DesignTableManager>.Instance.PreloadedAll && SingletonBase<DesignTableManager>.Instance.Ready)
      {
        TitanUtil.Log.Warn("DesignTableManager: The table ({0}) need update.", fileName);
        SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
      }
      return false;
    }
  }
}
