/*
 * Receives mission-client RPC calls and forwards them to PlayerMission.OnClientCmdReceived on the
 * Player singleton, changing only the cast of p1 to MissionRpcCmd. There, p2 is matched to the
 * waiting request and p3 starts with the errno.
 */
using System;
using System.Collections.Generic;
using SolbeNix;
using Game.Core.Common;
using Game.Play.Mission;
using Game.Play;

namespace SolbeNix
{
    /// <summary>
    /// mission client RPC cmd receiver
    /// </summary>
    public sealed class PlayerMissionClientCmd : PlayerMissionClientCmdRT
    {
        protected override void Invoke(UInt32 p1, UInt64 p2, System.Collections.Generic.List<UInt32> p3, System.Collections.Generic.List<System.String> p4){
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerMission.OnClientCmdReceived((Game.Play.Mission.MissionRpcCmd)p1,p2,p3,p4);
        }
    }
}
