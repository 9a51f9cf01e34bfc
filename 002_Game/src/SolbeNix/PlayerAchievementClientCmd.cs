/*
 * Hands each achievement command arriving through this receiver to the player singleton's
 * PlayerAchievement as command, operation ID, error number and JSON payload.
 */
using Game.Core.Common;
using Game.Play;

namespace SolbeNix
{
    public sealed class PlayerAchievementClientCmd : PlayerAchievementClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, uint p3, string p4)
        {
            // p1 is cast to AchievementRpcReplyCmd without a range check; unlisted values reach
            // the default branch there and are logged.
            SingletonBase<Player>.Instance.PlayerAchievement.OnClientCmdReceived((Game.Play.Achievement.AchievementRpcReplyCmd)p1, p2, p3, p4);
        }
    }
}
