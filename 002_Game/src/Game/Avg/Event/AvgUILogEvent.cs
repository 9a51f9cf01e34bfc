/*
 * Event ids raised when the log view opens or closes.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class AvgUILogEvent : EventBase {
		public const int LOG_OPEN = 1;
		public const int LOG_CLOSE = 2;
	}
}
