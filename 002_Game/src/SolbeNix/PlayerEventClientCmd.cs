/*
 * Forwards server event commands to PlayerEvent: p1 command, p2 event id, p3 UID, p4 JSON result.
 */
using Game.Core.Common;
using Game.Play.Event;

namespace SolbeNix
{
	public sealed class PlayerEventClientCmd : PlayerEventClientCmdRT
	{
		protected override void Invoke(uint p1, uint p2, string p3, string p4)
		{
			SingletonBase<Game.Play.Player>.Instance.PlayerEvent.OnClientCmdReceived((RpcReplyCmd)p1, p2, p3, p4);
		}
	}
}
