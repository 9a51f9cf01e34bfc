/*
 * Routes token system client commands to the player's PlayerTokenSystem, casting the command and
 * errno numbers to their enums.
 */
using UnityEngine;
using Game.Play;
using Game.Core.Common;

namespace SolbeNix
{
	public sealed class PlayerTokenSystemClientCmd : PlayerTokenSystemClientCmdRT
	{
		public PlayerTokenSystemClientCmd () { }

		protected override void Invoke(uint p1, ulong p2, uint p3, string p4)
        {
            SingletonBase<Player>.Instance.PlayerTokenSystem.OnClientCmdReceived((Game.Play.TokenSystem.TokenSystemRpc)p1, p2, (Game.Play.TokenSystem.TokenSystemRpcErrno)p3, p4);
        }	
	}
}
