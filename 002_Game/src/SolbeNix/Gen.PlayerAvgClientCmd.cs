/*
 * Receives AVG commands from the server and forwards them, with the cookie id, to the player's AVG
 * component. During shutdown it drops them before touching the Player singleton.
 */
namespace SolbeNix
{
    using System.Collections.Generic;
    using ProtoBuf;

    public sealed class PlayerAvgClientCmd : PlayerAvgClientCmdRT
    {
        public PlayerAvgClientCmd()
        {
        }

        // id : client cookie id
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            if (Game.Core.Common.GameRuntime.IsShuttingDown)
            {
                return;
            }

            Game.Play.Avg.AvgRpcCmd cmd = (Game.Play.Avg.AvgRpcCmd)p1;
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerAvg.OnAsyncOpClientCmd(cmd, p2, p3, p4);
        }
    }
}
