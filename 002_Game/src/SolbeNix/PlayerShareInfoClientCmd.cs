/*
 * Receives share-info commands from the server and drops them while the game is shutting down.
 * Otherwise it forwards them, with raw byte string arguments, to the player's PlayerShareInfo.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Play;
using Game.Play.ShareInfo;

namespace SolbeNix
{
	public sealed class PlayerShareInfoClientCmd : PlayerShareInfoClientCmdRT
	{
		public PlayerShareInfoClientCmd()
		{
		}

		protected override void Invoke(uint cmd, ulong id, List<uint> intArgs, List<byte[]> strArgs)
		{
			if (GameRuntime.IsShuttingDown)
			{
				return;
			}

			RpcCmd rpcCmd = (RpcCmd)cmd;
			SingletonBase<Player>.Instance.PlayerShareInfo.OnAsyncOpPlayerShareInfoClientCmd(rpcCmd, id, intArgs, strArgs);
		}
	}
}
