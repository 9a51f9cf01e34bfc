/*
 * Event wrapping an optional payload; PlayerEnergy sends EnergyChangedEventArgs, whose Delta is
 * the change in energy points.
 */
using System;
using Game.Core.Event;

namespace Game.Play.Energy
{
	public sealed class EnergyEvent : EventBase
	{
		public EnergyEvent(object eventArgs = null)
		{
			EventArgs = eventArgs;
		}
		
		public object EventArgs
		{
			get;
			private set;
		}
	}
	
	public class EnergyChangedEventArgs
	{
		public EnergyChangedEventArgs()
		{
		}
		
		public int Delta
		{
			get;
			set;
		}
	}
}
