/*
 * Event ids for preload progress and completion across all asset caches.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class AssetsMgrEvent : EventBase {
		public const int PRELOAD_PROGRESS = 1;
		public const int PRELOAD_COMPLETE = 2;
	}
}
