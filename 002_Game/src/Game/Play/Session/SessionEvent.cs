/*
 * Session notification with an optional payload; logout events carry a SessionLoggedOutEventArgs
 * with the server's reason, while PlayerSession passes null for the others.
 */
using System;

using Game.Core.Async;
using Game.Play.Session;
using Game.Core.Common;
using Game.Core.Event;

namespace Game.Play.Session
{
	public sealed class SessionEvent : EventBase
	{
		public SessionEvent( object eventArgs = null )
		{
			EventArgs = eventArgs;
		}

        public object EventArgs { get; private set; }
	}

    public class SessionLoggedOutEventArgs
    {
        public SessionLoggedOutEventArgs()
        {
        }

        public LogoutReason Reason { get; set; }
    }
}
