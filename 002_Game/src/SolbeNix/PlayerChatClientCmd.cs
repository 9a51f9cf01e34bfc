using System.Collections.Generic;
using Game.Core.Common;
using Game.Play.Chat;
using Game.Play;

namespace SolbeNix
{
	/// <summary>
	/// This is a RPC client method cmd
	/// </summary>
	public sealed class PlayerChatClientCmd : PlayerChatClientCmdRT
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PlayerChatClientCmd()
		{
		}
				
		/// <summary>
		/// Invoked when this RPC client method command is received from server
		/// </summary>
        protected override void Invoke(uint p1, System.Collections.Generic.List<uint> p2, System.Collections.Generic.List<byte[]> p3)
        {
            // p1 is the command, p2 the integer args with the errno first, and p3 the UTF-8 string
            // args.
            SingletonBase<Player>.Instance.PlayerChat.OnClientCmdReceived((ChatRpcCmd)p1, p2, p3);
		}
	}
}
