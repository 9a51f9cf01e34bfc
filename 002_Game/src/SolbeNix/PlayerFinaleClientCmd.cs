/*
 * Forwards each finale client command from the RPC runtime, unchanged, to the player's
 * PlayerFinale reply handler.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;

namespace SolbeNix
{
    public sealed class PlayerFinaleClientCmd : PlayerFinaleClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3)
        {
            SingletonBase<Game.Play.Player>.Instance.PlayerFinale.OnClientCmdReceived(p1, p2, p3);
        }
    }
}
