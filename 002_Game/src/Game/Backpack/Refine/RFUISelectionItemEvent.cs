/*
 * Event payload from a pick-list cell, naming the cell that was toggled or long pressed.
 */
using Game.Core.Event;

namespace Game.Backpack.Refine
{
	public class RFUISelectionItemEvent : EventBase
	{
		public const int SELECTED_CHANGE = 1;
		public const int ITEM_LONG_PRESS = 2;

		public RFUISelectionItemEvent(RFUISelectionItem target)
		{
			this.target = target;
		}

		public RFUISelectionItem target { get; private set; }
	}
}
