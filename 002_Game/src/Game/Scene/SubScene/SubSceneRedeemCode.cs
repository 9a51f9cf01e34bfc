/*
 * Runs the redeem-code sub-scene. It preloads the "panel_redeem_code" panel, and on enable it
 * wires the panel and Esc listeners, then asks the backend for the current code status. The panel
 * opens in layout 1 when no cooldown remains, or in layout 2 with the existing code. The generate
 * button starts a second request that fills in the code, lifetime and cooldown. The scene finishes
 * by setting IsDone, either when the Leaving tween ends or through Reset after an error. The panel
 * is looked up by name at each use, so it must be preloaded before any handler runs.
 */
using System;
using System.Collections;
using UnityEngine;
using TitanUtil;
using Game.Common;
using Game.Conf;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Acc;

namespace Game.Scene.SubScene
{
	public sealed class SubSceneRedeemCode : SceneBase
	{
		#region Inspector field

		/// <summary>
		/// Its transform is the parent under which PreloadRedeemCodePanel loads the panel.
		/// </summary>
		[SerializeField]
		private UIAnchor _panelRedeemCodeAnchor;
		
		#endregion
		
		#region Private member fields

		/// <summary>
		/// When true, OnSceneEnabled shows the RedeemDisabled message and ends the scene through
		/// Reset, without adding listeners or contacting the backend.
		/// </summary>
		private bool _disabled;
		
		/// <summary>
		/// Set only when the Entering tween group finishes, and cleared on every enable, so Esc is
		/// ignored until the panel has fully entered.
		/// </summary>
		private bool _entered;

		#endregion
		
		#region Scene class methods

		protected override void OnSceneAwake()
		{
			SceneName = "redeem_code";
			LoginType loginType = LoginType.ThroughFrontend;
			_disabled = !(LoginType.ThroughFrontend == loginType);
		}

		protected override void OnSceneStart()
		{
		}

		protected override void OnSceneUpdate()
		{
		}

		protected override void OnSceneEnabled()
		{
			_entered = false;
			if (_disabled)
			{
				Log.Warn("Redeem code feature is now disabled");
				SceneGlobal.Instance.ShowErrorMsg(SysMsgID.RedeemDisabled, Reset);
				return;
			}
			
			// The panel must already be loaded by OnScenePreload; if it is missing, the scene
			// stays enabled with no listeners and sends no request.
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			if (null == _panelRedeemCode)
			{
				Log.Error("Panel '{0}' not preloaded yet", "panel_redeem_code");
				return;
			}
			
			// Listen to button events
			_panelRedeemCode.Event.AddListener(PanelRedeemCodeEventType.CLICK_HOME_BUTTON, OnClickHomeButtonEvent);
			// Each listener added here is removed in OnSceneDisabled, so the handlers stop acting
			// on the panel once the scene is off.
			_panelRedeemCode.Event.AddListener(PanelRedeemCodeEventType.CLICK_GENERATE_BUTTON, OnClickGenerateButtonEvent);
			_panelRedeemCode.Event.AddListener(PanelRedeemCodeEventType.GENERATE_COOLDOWN_OVER, OnGenerateCooldownOver);
			_panelRedeemCode.Event.AddListener(PanelRedeemCodeEventType.PLAY_TWEEN_GROUP_FINISHED, OnPlayTweenGroupFinished);
			
			// Update Acc
			_panelRedeemCode.SetAcc(Player.Instance.PlayerAcc.Acc);
			
			// Deactivate at begining
			_panelRedeemCode.SetActive(false);
			
			// Listen to key esc down event			
			SceneGlobal.Instance.Event.AddListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);

			// Connect to the backend
			StartCoroutine(AskRedeemCodeStatus());
		}

		protected override void OnSceneDisabled()
		{
			// Mirrors OnSceneEnabled and hides the panel again; if the panel was never loaded
			// there is nothing to detach.
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			if (null == _panelRedeemCode) { return; }
			// Remove listener to button events
			_panelRedeemCode.Event.RemoveListener(PanelRedeemCodeEventType.CLICK_HOME_BUTTON, OnClickHomeButtonEvent);
			_panelRedeemCode.Event.RemoveListener(PanelRedeemCodeEventType.CLICK_GENERATE_BUTTON, OnClickGenerateButtonEvent);
			_panelRedeemCode.Event.RemoveListener(PanelRedeemCodeEventType.GENERATE_COOLDOWN_OVER, OnGenerateCooldownOver);
			_panelRedeemCode.Event.RemoveListener(PanelRedeemCodeEventType.PLAY_TWEEN_GROUP_FINISHED, OnPlayTweenGroupFinished);
			
			// Deactivate
			_panelRedeemCode.SetActive(false);
			
			// Remove listener to key esc down event			
			SceneGlobal.Instance.Event.RemoveListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
		}

		protected override void OnSceneDestroy()
		{
		}

		protected override void OnSceneSwitched()
		{
		}

		protected override void OnScenePreload()
		{
			PreloadRedeemCodePanel();
		}

		protected override void OnSceneUnload()
		{
		}

		private void OnClickHomeButtonEvent(PanelRedeemCodeEvent e)
		{
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			// Only starts the exit; IsDone is set later, when OnPlayTweenGroupFinished sees the
			// Leaving group finish.
			_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.Leaving, true);
		}
		
		private void OnClickGenerateButtonEvent(PanelRedeemCodeEvent e)
		{
			// Send a request to the backend for redeem code
			StartCoroutine(AskRedeemCode());
		}
		
		private void OnGenerateCooldownOver(PanelRedeemCodeEvent e)
		{
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			// Once the cooldown ends, the panel returns to layout 1 so a new code can be
			// generated.
			_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.InitLayout1, true);
		}
		
		private void OnPlayTweenGroupFinished(PanelRedeemCodeEvent e)
		{
			// Assumes this event always carries PlayTweenGroupFinishedEventArgs, whose Group is
			// compared as an int against the tween group enum.
			PlayTweenGroupFinishedEventArgs eventArgs = (PlayTweenGroupFinishedEventArgs)e.EventArgs;
			if ((int)PanelRedeemCodeTweenGroup.Leaving == eventArgs.Group)
			{
				// Releases the input lock taken in OnSceneGlobalKeyEscDown before the scene is
				// marked done.
				if (SceneGlobal.Instance.InputKey.Lock) { SceneGlobal.Instance.InputKey.Lock = false; }
				IsDone = true;
			}
			else if ((int)PanelRedeemCodeTweenGroup.Entering == eventArgs.Group)
			{
				_entered = true;
			}
		}

		private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
		{
			// Esc is handled only while this scene's object is active and its Entering tween has
			// finished.
			if ( ! gameObject.activeInHierarchy) { return; }
			if (_entered == false) { return; }
			
			// The lock stays on until the Leaving tween finishes, where OnPlayTweenGroupFinished
			// clears it.
			SceneGlobal.Instance.InputKey.Lock = true;
			OnClickHomeButtonEvent(null);
		}

		private void PreloadRedeemCodePanel()
		{
			// CbPreloadRedeemCodePanel receives the result and reports preload progress.
			PanelManager.Instance.LoadPanel("panel_redeem_code", _panelRedeemCodeAnchor.transform, CbPreloadRedeemCodePanel);
		}

		private void CbPreloadRedeemCodePanel(
			string panelName, 
			GameObject panelGo, 
			PanelException exception, 
			params object[] args)
		{
			// A load failure is only logged; Progress still reaches 1 below, so preloading
			// completes either way.
			if (null != exception)
			{
				Log.Error("{0}", exception.ToString());
			}
			else
			{
				PanelRedeemCode _panelRedeemCode = panelGo.GetComponent<PanelRedeemCode>();
				if (null != _panelRedeemCode) { _panelRedeemCode.SetActive(false); }
			}
			Progress = 1f;
		}

		private IEnumerator AskRedeemCode()
		{
			// On the success and error paths this indicator is switched off again.
			SceneGlobal.Instance.ConnectingWordActive(true);
			
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			
			// Disable generate button
			_panelRedeemCode.GenerateButton.isEnabled = false;
			
			// Send a request
			PlayerAcc playerAcc = Player.Instance.PlayerAcc;
			string auid = playerAcc.Auid;
			string duid = playerAcc.Duid;
			// Polled once per frame until the request reports IsDone.
			AskRedeemCodeRequest req = Player.Instance.PlayerAcc.AskRedeemCode(auid, duid);
			while (!req.IsDone) { yield return null; }
			
			// This could not be happened normally
			if (true == req.TimeOut)
			{
				SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
			
			// Transit to fail layout
			if (null != req.Error)
			{
				Log.Error("Failed to ask redeem code: {0}", req.Error.ToString());
				// When the message is dismissed, the button is re-enabled and the panel returns to
				// layout 1 so the user can retry.
				SceneGlobal.Instance.ShowErrorMsg(SysMsgID.AskRedeemCodeError, () => 
				{
					_panelRedeemCode.GenerateButton.isEnabled = true;
					_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.InitLayout1, true);
					SceneGlobal.Instance.ConnectingWordActive(false);
				});
				yield break;
			}
			
			// Update data in panel
			_panelRedeemCode.GenerateButton.isEnabled = true;
			_panelRedeemCode.SetRedeemCode(req.Code);
			_panelRedeemCode.SetRedeemCodeLifetime(req.Lifetime);
			_panelRedeemCode.SetRedeemCodeCooldown(req.Cooldown);
			// The Transiting group moves the panel to show the new code.
			_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.Transiting, true);
			SceneGlobal.Instance.ConnectingWordActive(false);
		}
		
		private IEnumerator AskRedeemCodeStatus()
		{
			SceneGlobal.Instance.ConnectingWordActive(true);
			
			// Send a request
			PlayerAcc playerAcc = Player.Instance.PlayerAcc;
			string auid = playerAcc.Auid;
			string duid = playerAcc.Duid;
			AskRedeemCodeStatusRequest req = Player.Instance.PlayerAcc.AskRedeemCodeStatus(auid, duid);
			// Polled once per frame until the request reports IsDone.
			while (!req.IsDone) { yield return null; }
			
			// This could not be happened normally
			if (true == req.TimeOut)
			{
				SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
			
			// Show error message
			if (null != req.Error)
			{
				Log.Error("Failed to ask redeem code status: {0}", req.Error.ToString());
				// Passes the backend error number to the message; on dismissal Reset ends the
				// scene.
				SceneGlobal.Instance.ShowErrorMsg(SysMsgID.AskRedeemCodeStatusError, () => 
				{
					Reset();
					SceneGlobal.Instance.ConnectingWordActive(false);
				}, req.Error.No);
				yield break;
			}
			
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			_panelRedeemCode.SetActive(true);
			_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.Entering, true);
			
			// Entering always plays first. A cooldown of zero or less shows layout 1 with no code.
			// For example, Cooldown 30 means a code was issued recently, so that code, its
			// lifetime and its cooldown are shown in layout 2.
			if (req.Cooldown <= 0)
			{
				_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.InitLayout1, true);
			}
			else
			{
				// Update data in panel
				_panelRedeemCode.SetRedeemCode(req.Code);
				_panelRedeemCode.SetRedeemCodeLifetime(req.Lifetime);
				_panelRedeemCode.SetRedeemCodeCooldown(req.Cooldown);
				_panelRedeemCode.PlayTweenGroup(PanelRedeemCodeTweenGroup.InitLayout2, true);
			}
			SceneGlobal.Instance.ConnectingWordActive(false);
		}

		private void Reset()
		{	
			// Shared by the disabled path and the status-error path. It tolerates a missing panel
			// and sets IsDone in every case.
			PanelRedeemCode _panelRedeemCode = PanelManager.Instance.GetPanel<PanelRedeemCode>("panel_redeem_code");
			if (null != _panelRedeemCode)
			{
				_panelRedeemCode.Reset();
				_panelRedeemCode.SetActive(false);
			}
			IsDone = true;
		}

		#endregion
	}
}
