/*
 * Receives backpack commands from the server and hands them to the player's backpack, doing
 * nothing once the game runtime is shutting down.
 */
using Game.Core.Common;
using Game.Play;
using Game.Play.Backpack;
using System.Collections.Generic;

namespace SolbeNix
{
    public sealed class PlayerBackpackClientCmd : PlayerBackpackClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            // Change and extension commands go to the plain handler without p2. All other commands
            // also pass the ulong p2 to the async-op handler.
            var cmd = (BackpackRpcCmd)p1;
            switch (cmd)
            {
                case BackpackRpcCmd.BackpackChange:
                case BackpackRpcCmd.BackpackExtended:
                    SingletonBase<Player>.Instance.PlayerBackpack.OnPlayerBackpackClientCmd(cmd, p3, p4);
                    break;
                default:
                    SingletonBase<Player>.Instance.PlayerBackpack.OnAsyncOpPlayerBackpackClientCmd(cmd, p2, p3, p4);
                    break;
            }
        }
    }
}
