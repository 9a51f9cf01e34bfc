/*
 * Carries events from RFUIInfo: codes for confirm, selection and long press, with the pressed
 * slot's item attached for long press.
 */
using UnityEngine;
using Game.Core.Event;
using Game.Backpack.Stash;

namespace Game.Backpack.Refine
{
	public class RFUIInfoEvent : EventBase
	{
		public const int REQUEST_CONFIRM = 1;
		public const int REQUEST_SELECTION = 2;
		public const int ITEM_LONG_PRESS = 3;
		
		public VrItem sourceItem;
		
		public RFUIInfoEvent() {}
		public RFUIInfoEvent(VrItem item) { sourceItem = item; }
	}

}
