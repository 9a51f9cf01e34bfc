/*
 * Event id raised when an option is selected.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class AvgUIOptionsEvent : EventBase {
		public const int SELECTED = 1;
	}
}
