/*
 * Receives schedule commands from the RPC runtime and forwards them, with the command cast to
 * ScheduleRpcCmd, to the Player singleton's PlayerSchedule.
 */
using System.Collections.Generic;

using Game.Core.Common;
using Game.Play;


namespace SolbeNix
{
	public sealed class PlayerScheduleClientCmd : PlayerScheduleClientCmdRT
	{
		public PlayerScheduleClientCmd()
		{
		}

		protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
		{
			SingletonBase<Player>.Instance.PlayerSchedule.OnClientCmdReceived( (Game.Play.Schedule.ScheduleRpcCmd)p1, p2, p3, p4 );
		}
	}
}
