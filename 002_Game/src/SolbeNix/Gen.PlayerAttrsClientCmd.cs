/*
 * Receives attribute commands from the server and hands them to the player's attribute component.
 * The numeric command becomes AttrRpcCmd, and the cookie id is passed through so the matching
 * request op is completed.
 */
namespace SolbeNix
{
    using System.Collections.Generic;
    using SolbeNix;
    using ProtoBuf;

    public sealed class PlayerAttributeClientCmd : PlayerAttributeClientCmdRT
    {
        public PlayerAttributeClientCmd()
        {
        }

        // id : client cookie id
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            Game.Play.Attrs.AttrRpcCmd cmd = (Game.Play.Attrs.AttrRpcCmd)p1;
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerAttrs.OnClientCmdReceived(cmd, p2, p3, p4);
        }
    }
}
