/*
 * Event ids for the fade-in and fade-out effects.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class FxFadeEvent : EventBase {
		public const int FADE_IN = 1;
		public const int FADE_OUT = 2;
	}
}
