/*
 * Receives ownership replies from the SolbeNix runtime and forwards the command, op id, error
 * number and JSON text to the player's PlayerOwnership handler.
 */
using SolbeNix;
using Game.Core.Common;
using Game.Play;

namespace SolbeNix
{
	public sealed class PlayerOwnershipClientCmd : PlayerOwnershipClientCmdRT
	{
		public PlayerOwnershipClientCmd()
		{
		}

		protected override void Invoke(uint p1, ulong p2, uint p3, string p4)
		{
			var cmd = (Game.Play.Ownership.OwnershipRpcCmd)p1;
			SingletonBase<Game.Play.Player>.Instance.PlayerOwnership.OnClientCmdReceived(cmd, p2, p3, p4);
		}
	}
}
