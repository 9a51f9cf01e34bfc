/*
 * Event type raised by RFUIResultInfo when its full-screen collider is tapped.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Backpack.Refine
{
	public class RFUIResultInfoEvent : EventBase {

		public const int TOUCH = 1;
	}

}
