/*
 * Event payload sent by RFUISelection: SELECT_DONE carries the mode and the picked uids, and
 * ITEM_LONG_PRESS carries the pressed item. Fields the chosen constructor does not set stay null
 * or default.
 */
using Game.Backpack.Stash;
using Game.Core.Event;

namespace Game.Backpack.Refine
{
	public class RFUISelectionEvent : EventBase
	{
		public const int SELECT_DONE = 1;
		public const int ITEM_LONG_PRESS = 2;

		public VrItem sourceItem;

		public RFUISelectionEvent(RFUISelection.SelectionType selectionType, string[] selectedItems)
		{
			this.selectionType = selectionType;
			this.selectedItems = selectedItems;
		}

		public RFUISelectionEvent(VrItem item)
		{
			this.sourceItem = item;
		}

		public RFUISelection.SelectionType selectionType { get; private set; }

		public string[] selectedItems { get; private set; }
	}
}
