/*
 * Event id for one finished asset load during a cache's preload.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Avg.Event {
	public class AssetsBaseEvent : EventBase {
		public const int LOAD_PROGRESS = 1;
	}
}
