/*
 * Receives channel commands from the server RPC layer and forwards them to the player's
 * PlayerChannel. Commands are dropped while the game is shutting down.
 */
using Game.Core.Common;
using Game.Play;
using Game.Play.Channel;
using System;
using System.Collections.Generic;

namespace SolbeNix {
    public sealed class PlayerChannelClientCmd : PlayerChannelClientCmdRT
    {
        protected override void Invoke(UInt32 p1, System.Collections.Generic.List<UInt32> p2, System.Collections.Generic.List<string> p3) {
            if(GameRuntime.IsShuttingDown) {
                return;
            }
            // The raw command number is cast to RpcCmd; values with no handler are logged by
            // OnRpcReceived.
            var cmd = (Game.Play.Channel.RpcCmd)((Int32)p1);
            SingletonBase<Player>.Instance.PlayerChannel.OnRpcReceived(cmd, p2, p3);
        }
    }
}
