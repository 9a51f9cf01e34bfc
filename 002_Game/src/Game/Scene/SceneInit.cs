/*
 * Startup scene that runs three setup calls when it wakes and then asks the scene manager to
 * switch to the "prelogin" scene. All of its work happens in OnSceneAwake, and every other scene
 * hook has an empty body.
 */
using UnityEngine;
using Game.Core.Scene;
using Game.Core.Audio;
using Game.Core.Common;
using CodeStage.AdvancedFPSCounter;
using Prime31;

namespace Game.Scene
{
	public sealed class SceneInit : SceneBase
	{
		public SceneInit ()
		{
		}
		
		protected override void OnSceneAwake ()
		{
            // The setup calls run in this order, before any scene switch is requested.
            GameRuntime.Touch();
            FacebookCombo.init();
            AudioSetting.LoadVolumeSetting();
			
			// The switch is requested last, so all three setup calls have finished before the
			// prelogin scene is asked for.
			SceneManager.Instance.SwitchScene("prelogin", false);
		}
		
		/// <summary>
		/// The start and update hooks do nothing, because the scene's only job is done on awake.
		/// </summary>
		protected override void OnSceneStart()
		{
	    }
	    
	    protected override void OnSceneUpdate()
		{
	    }
		
		protected override void OnSceneEnabled ()
		{
		}
		
		protected override void OnSceneDisabled ()
		{
		}
		
		protected override void OnSceneDestroy ()
		{
		}
		
		protected override void OnScenePreload ()
		{
		}
		
		protected override void OnSceneSwitched()
		{
		}
		
        private void InitAdvancedFpsCounter()
        {
            AFPSCounter.Instance.keepAlive = true;
            AFPSCounter.Instance.OperationMode = AFPSCounterOperationMode.Normal;
            AFPSCounter.Instance.fpsCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperLeft;
            AFPSCounter.Instance.fpsCounter.UpdateInterval = 0.2f;
            AFPSCounter.Instance.fpsCounter.resetAverageOnNewScene = true;
            AFPSCounter.Instance.fpsCounter.resetMinMaxOnNewScene = true;
            AFPSCounter.Instance.memoryCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperRight;
            AFPSCounter.Instance.deviceInfoCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.LowerLeft;
            AFPSCounter.Instance.gameObject.layer = LayerMask.NameToLayer("System");
        }
		
	}
}
