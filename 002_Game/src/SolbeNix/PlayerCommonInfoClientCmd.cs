/*
 * Receives common info server commands and forwards the command number, cast to CommonInfoRpcCmd,
 * with the request id and both argument lists to the player's
 * PlayerCommonInfo.OnClientCmdReceived.
 */
using System;
using System.Collections.Generic;
using Game.Play;
using Game.Core.Common;
namespace SolbeNix
{
    public sealed class PlayerCommonInfoClientCmd : PlayerCommonInfoClientCmdRT
    {
        public PlayerCommonInfoClientCmd() { }

        protected override void Invoke(UInt32 p1, UInt64 p2, List<UInt32> p3, List<String> p4)
        {
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerCommonInfo.OnClientCmdReceived((Game.Play.CommonInfo.CommonInfoRpcCmd)p1, p2, p3, p4);
        }
    }
}
