/*
 * Receives map-client RPC calls and forwards them to the player's map module, casting the raw
 * command number to MapRpcCmd; p2 is the request id and p4 a single string.
 */
using System;
using System.Collections.Generic;
using SolbeNix;
using Game.Core.Common;
using Game.Play.Map;

namespace SolbeNix
{
    /// <summary>
    /// map client RPC cmd receiver
    /// </summary>
    public sealed class PlayerMapClientCmd : PlayerMapClientCmdRT
    {
        protected override void Invoke(UInt32 p1, UInt64 p2, System.Collections.Generic.List<UInt32> p3, System.String p4){
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerMap.OnClientCmdReceived((Game.Play.Map.MapRpcCmd)p1,p2,p3,p4);
        }
    }
}
