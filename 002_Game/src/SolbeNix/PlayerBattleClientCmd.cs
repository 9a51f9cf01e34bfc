/*
 * Receives battle commands from the server and forwards the command, id, integer arguments and
 * JSON string to the player's battle handler.
 */
using Game.Core.Common;
using Game.Play;
using Game.Play.Battle;
using System.Collections.Generic;

namespace SolbeNix
{
    public sealed class PlayerBattleClientCmd : PlayerBattleClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, string p4)
        {
            SingletonBase<Player>.Instance.PlayerBattle.OnClientCmdReceived((BattleRpcCmd)p1, p2, p3, p4);
        }
    }
}
