/*
 * Event id raised when a camera shake finishes.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class FxCameraShakeEvent : EventBase {
		public const int FINISH = 1;
	}
}
