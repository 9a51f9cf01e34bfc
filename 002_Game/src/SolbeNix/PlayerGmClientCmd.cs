/*
 * Passes GM client replies, a success flag and output text, to the player's PlayerGm.
 */
using Game.Core.Async;
using Game.Core.Common;

namespace SolbeNix
{
    public sealed class PlayerGmClientCmd : PlayerGmClientCmdRT
    {
        protected override void Invoke(uint p1, string p2)
        {
            SingletonBase<Game.Play.Player>.Instance.PlayerGm.OnClientCmdReceived(p1, p2);
        }
    }
}
