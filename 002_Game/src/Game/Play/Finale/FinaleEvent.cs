/*
 * Event carrying an optional FinaleException; the parameterless form signals success with a null
 * exception.
 */
using System;
using Game.Core.Event;

namespace Game.Play.Finale
{
	public class FinaleEvent : EventBase
	{
		public FinaleEvent()
		{
			Exception = null;
		}
		
		public FinaleEvent(FinaleException exception)
		{
			Exception = exception;
		}

		public FinaleException Exception
		{
			get ;
			private set;
		}
	}
}
