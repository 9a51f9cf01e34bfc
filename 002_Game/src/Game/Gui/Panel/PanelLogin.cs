/*
 * Title-screen panel whose start and redeem button clicks become events on its own dispatcher; it
 * acts on nothing itself. Awake makes both buttons visible, creates the dispatcher and wires the
 * click listeners, so callers subscribe after Awake.
 */
using Game.Core.Gui.Panel;
using Game.Core.Event;
using Game.Core.Extension;
using UnityEngine;

namespace Game.Gui.Panel
{
	public sealed class PanelLoginEvent : EventBase
	{
	}

	public sealed class PanelLogin : PanelBase
	{
		[SerializeField] private UIButton _startButton;

		[SerializeField] private UIButton _redeemButton;

		/// <summary>
		/// The buttons are exposed so other code can change them, and Reset makes both visible
		/// again.
		/// </summary>
		public UIButton StartButton
		{
			get { return _startButton; }
		}

		public UIButton RedeemButton
		{
			get { return _redeemButton; }
		}

		public EventDispatcher<PanelLoginEvent> Event { get; private set; }

		public void Reset()
		{
			_startButton.gameObject.SetActive(true);
			_redeemButton.gameObject.SetActive(true);
		}

		//-------------------------------------------------------------------------------------------------
		// Panel logic
		//-------------------------------------------------------------------------------------------------

		protected override void OnPanelAwake()
		{
			// Reset comes first so both buttons start visible whatever their saved state.
			Reset();

			Event = new EventDispatcher<PanelLoginEvent>();

			_startButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickStartButton;
			_redeemButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnClickRedeemButton;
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

		private void OnClickStartButton(GameObject button)
		{
			// The event carries no data; only the event type tells a start click from a redeem
			// click.
			Event.Dispatch(PanelLoginEventType.CLICK_START_BUTTON, new PanelLoginEvent());
		}

		private void OnClickRedeemButton(GameObject button)
		{
			Event.Dispatch(PanelLoginEventType.CLICK_REDEEM_BUTTON, new PanelLoginEvent());
		}
	}
}
