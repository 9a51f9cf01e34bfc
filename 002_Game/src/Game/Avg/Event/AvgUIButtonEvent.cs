/*
 * Button event ids for click, press, roll-in and roll-out, carrying the GameObject that raised the
 * event.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class AvgUIButtonEvent : EventBase {
		public const int CLICK = 1;
		public const int PRESS = 2;
		public const int ROLLIN = 3;
		public const int ROLLOUT = 4;

		public GameObject Sender { get; private set; }

		public AvgUIButtonEvent(GameObject sender) {
			Sender = sender;
		}
	}
}
