/*
 * Routes VIP client commands to the player's PlayerVip, casting the command number to RpcCmd.
 * Calls that arrive while the game is shutting down are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using rpc;
using Game.Play;

using Game.Play.Vip;
using Game.Core.Common;

namespace SolbeNix
{
    public sealed class PlayerVipClientCmd : PlayerVipClientCmdRT
    {
        public PlayerVipClientCmd() : base() { }

        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            if (GameRuntime.IsShuttingDown)
                return;
             RpcCmd cmd = (RpcCmd)(int)p1;
             SingletonBase<Game.Play.Player>.Instance.PlayerVip.OnRpcReceived(cmd, p2, p3, p4);
        }
    }
}
