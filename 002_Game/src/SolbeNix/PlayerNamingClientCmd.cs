/*
 * Receives naming replies from the SolbeNix runtime, casts the numeric command to NamingRpcCmd,
 * and passes the op id and argument lists to the player's PlayerNaming handler.
 */
using SolbeNix;
using Game.Core.Common;
using Game.Play;

namespace SolbeNix
{
	public sealed class PlayerNamingClientCmd : PlayerNamingClientCmdRT
	{
		public PlayerNamingClientCmd()
		{
		}

		protected override void Invoke(uint p1, ulong p2, System.Collections.Generic.List<uint> p3, System.Collections.Generic.List<byte[]> p4)
		{
			var cmd = (Game.Play.Naming.NamingRpcCmd)p1;
			SingletonBase<Game.Play.Player>.Instance.PlayerNaming.OnClientCmdReceived(cmd, p2, p3, p4);
		}
	}
}
