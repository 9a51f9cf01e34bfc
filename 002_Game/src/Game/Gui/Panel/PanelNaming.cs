/*
 * Drives a name-entry panel in which each change to the input is measured with NamingUnicode and
 * then either kept or rolled back. The confirm button is enabled only while the kept name is wide
 * enough. On confirm, every character is checked again and one Confirm event is dispatched
 * carrying true or false. Listeners subscribe to Event, which exists only after OnPanelAwake has
 * run.
 */
using UnityEngine;

using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Play.Naming;

namespace Game.Gui.Panel
{
	public sealed class PanelNaming : PanelBase
	{
		[SerializeField] private UIInput _nameInput;
		[SerializeField] private UIButton _confirmButton;
		/// <summary>
		/// The last input value that passed the width check; OnChangeNameInput restores it when an
		/// edit pushes the width past 16.
		/// </summary>
		private string _lastNameText;
		
		#region Public Properties
		public UIInput NameInput
		{
			get
			{
				return _nameInput;
			}
		}
		
		public UIButton ConfirmButton
		{
			get
			{
				return _confirmButton;
			}
		}
		
		public EventDispatcher<PanelNamingEvent>	Event
        {
            get;
            private set;
        }
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Also called from OnPanelAwake, so the confirm button starts disabled until a name of
		/// width 2 or more is typed.
		/// </summary>
		public void Reset()
		{
			_nameInput.value = string.Empty;
			_lastNameText = string.Empty;
			_confirmButton.isEnabled = false;
		}
		#endregion
		
		#region Panel Life Cycle Methods
		protected override void OnPanelAwake()
		{
			Reset();
			Event = new EventDispatcher<PanelNamingEvent>();
			EventDelegate.Add(_nameInput.onChange, OnChangeNameInput);
			_confirmButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickConfirmButton;
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelDestroy()
		{
		}
		#endregion
		
		#region Event Handlers
		private char OnValidateNameInput(string text, int charIndex, char addedChar)
		{
			if (NamingUnicode.IsCharValid(addedChar))
				return addedChar;
			return '\0';
		}
		
		private void OnChangeNameInput()
		{
			int width = NamingUnicode.GetNameWidth(_nameInput.value);
			// Example: an edit that takes the width from 16 to 17 restores the previous text and
			// leaves the button as it was, while a width of 1 keeps the text but disables confirm.
			if (width > 16)
			{
				_nameInput.value = _lastNameText;
				return;
			}
			
			_lastNameText = _nameInput.value;
			_confirmButton.isEnabled = (width >= 2);
		}
		
		private void OnClickConfirmButton(GameObject button)
		{
			// The first invalid character stops the scan and sends false; an empty value sends
			// true because the loop never runs.
			for (int i = 0; i < _nameInput.value.Length; ++i)
			{
				if (!NamingUnicode.IsCharValid(_nameInput.value[i]))
				{
					Event.Dispatch((int)PanelNamingEvent.EventType.Confirm, new PanelNamingEvent(false));
					return;
				}
			}
			
			Event.Dispatch((int)PanelNamingEvent.EventType.Confirm, new PanelNamingEvent(true));
		}
		#endregion
	}
	
	/// <summary>
	/// Carries one untyped Value; for Confirm it is a boxed bool.
	/// </summary>
	public sealed class PanelNamingEvent : EventBase
	{
		public enum EventType
		{
			Confirm = 1
		}
		
		public PanelNamingEvent()
		{
			
		}
		
		public PanelNamingEvent(object value)
		{
			_value = value;
		}
		
		private object _value;
		public object Value
		{
			get
			{
				return _value;
			}
		}
	}
}
