/*
 * Overrides Invoke to pass the command number, request id and both argument lists to the player's
 * PlayerCompetition.OnClientCmdReceived, casting the number to CompetitionRpcCmd.
 */
using System.Collections.Generic;

using Game.Core.Common;
using Game.Play;


namespace SolbeNix
{
	public sealed class PlayerCompetitionClientCmd : PlayerCompetitionClientCmdRT
	{
		public PlayerCompetitionClientCmd()
        {
        }
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<uint> p4)
        {
            SingletonBase<Player>.Instance.PlayerCompetition.OnClientCmdReceived((Game.Play.Competition.CompetitionRpcCmd)p1, p2, p3, p4);
        }
	}
}
