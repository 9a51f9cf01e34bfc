using System.Collections.Generic;
using Game.Core.Common;
using Game.Play.CharacterCards;
using Game.Play;

namespace SolbeNix
{
	/// <summary>
	/// This is a RPC client method cmd
	/// </summary>
	public sealed class PlayerCharCardsClientCmd : PlayerCharCardsClientCmdRT
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PlayerCharCardsClientCmd()
		{
		}
				
		/// <summary>
		/// Invoked when this RPC client method command is received from server
		/// </summary>
        protected override void Invoke(uint p1, ulong p2, uint p3, System.Collections.Generic.List<string> p4)
        {
            // p1 is the command, p2 the async op id, p3 the errno and p4 the string reply, passed
            // on unchanged.
            SingletonBase<Player>.Instance.PlayerCharacterCards.OnClientCmdReceived((CharCardsRpcCmd)p1, p2, p3, p4);
		}
	}
}
