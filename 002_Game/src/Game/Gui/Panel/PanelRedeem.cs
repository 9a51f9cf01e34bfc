/*
 * Collects an account string and a redeem code and reports Confirm or Cancel through Event with no
 * payload. The owner reads AccInput and CodeInput and applies CheckAccInput and CheckCodeInput.
 * Both inputs are cleared and both buttons enabled on Awake and again on every enable.
 */
using UnityEngine;

using Game.Core;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;

namespace Game.Gui.Panel
{
	public sealed class PanelRedeem : PanelBase
	{
		[SerializeField] private UIInput _accInput;
		[SerializeField] private UIInput _codeInput;
		[SerializeField] private UIButton _confirmButton;
		[SerializeField] private UIButton _cancelButton;
		
		#region Public Properties
		public UIInput AccInput
		{
			get
			{
				return _accInput;
			}
		}
		
		public UIInput CodeInput
		{
			get
			{
				return _codeInput;
			}
		}
		
		public UIButton ConfirmButton
		{
			get
			{
				return _confirmButton;
			}
		}
		
		public UIButton CancelButton
		{
			get
			{
				return _cancelButton;
			}
		}
		
		public EventDispatcher<PanelRedeemEvent>	Event
        {
            get;
            private set;
        }
		#endregion
		
		#region Public Methods
		public void Reset()
		{
			_accInput.value = string.Empty;
			_codeInput.value = string.Empty;
			_confirmButton.isEnabled = true;
			_cancelButton.isEnabled = true;
		}
		
		/// <summary>
		/// Accepts lengths 9 to 16 inclusive. Example: 8 or 17 characters return false, and 9
		/// returns true; the length counts UTF-16 code units.
		/// </summary>
		public bool CheckAccInput()
		{
			int accLength = _accInput.value.Length;
			if (accLength < 9 || accLength > 16)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Only a length of exactly 16 passes, since the lower and upper bounds are both 16.
		/// </summary>
		public bool CheckCodeInput()
		{
			int codeLength = _codeInput.value.Length;
			if (codeLength < 16 || codeLength > 16)
			{
				return false;
			}
			
			return true;
		}
		#endregion
		
		#region Panel Life Cycle Methods
		protected override void OnPanelAwake()
		{
			Reset();
			Event = new EventDispatcher<PanelRedeemEvent>();
			_confirmButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickConfirmButton;
			_cancelButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickCancelButton;
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{
			Reset();
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelDestroy()
		{
		}
		#endregion

		#region Event Handlers
		private void OnChangeAccOrCodeInput()
		{
			int accLength = _accInput.value.Length;
			if (accLength < 9 || accLength > 16)
			{
				_confirmButton.isEnabled = false;
				return;
			}
			
			int codeLength = _codeInput.value.Length;
			if (codeLength < 16 || codeLength > 16)
			{
				_confirmButton.isEnabled = false;
				return;
			}
			
			_confirmButton.isEnabled = true;
		}
		
		private void OnClickConfirmButton(GameObject button)
		{
			// Nothing is checked here; any validation of the two inputs is left to the listener.
			Event.Dispatch((int)PanelRedeemEvent.EventType.Confirm, new PanelRedeemEvent());
		}
		
		private void OnClickCancelButton(GameObject button)
		{
			Event.Dispatch((int)PanelRedeemEvent.EventType.Cancel, new PanelRedeemEvent());
		}
		#endregion
	}
	
	/// <summary>
	/// Carries no data; the EventType passed to Dispatch is the only thing that separates Confirm
	/// from Cancel.
	/// </summary>
	public sealed class PanelRedeemEvent : EventBase
	{
		public enum EventType
		{
			Confirm = 1,
			Cancel = 2
		}
		
		public PanelRedeemEvent()
		{
		}
	}
}
