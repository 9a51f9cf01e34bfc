/*
 * Receives session commands from the RPC runtime and forwards them, cast to SessionRpcCmd, to the
 * Player singleton's PlayerSession.
 */
using System.Collections.Generic;

using Game.Core.Common;
using Game.Play;


namespace SolbeNix
{
	public sealed class PlayerSessionClientCmd : PlayerSessionClientCmdRT
	{
		public PlayerSessionClientCmd()
		{
		}

		protected override void Invoke(uint p1, ulong p2, List<uint> p3)
		{
			SingletonBase<Player>.Instance.PlayerSession.OnClientCmdReceived( (Game.Play.Session.SessionRpcCmd)p1, p2, p3 );
		}
	}
}
