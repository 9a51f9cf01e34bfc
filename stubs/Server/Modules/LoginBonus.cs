// Stand-in for the game's server: the LoginBonus module (index 35), one bonus a day and the streak of login days.
namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The login bonus group (login_group table), the days logged in so far and the player's day the bonus
        /// was last given on (0 for never); the bonus is given once a day.</summary>
        public uint LoginBonusGroup = 1;
        public uint LoginStreak = 0;
        public uint LoginBonusDay = 0;
    }

    public static partial class PlayerModules
    {
        /// <summary>What a day's bonus gives (the client's login_group table holds it): one advanced schedule ticket
        /// (ItemID.AdvancedSchedule), to the ElseItem backpack.</summary>
        public const uint LoginBonusItem = 10101;

        // LoginBonus: LoginBonusReq 0x01 -> 0x02 [errno, bonus given (1/0), group, streak]; a day is the player's day.
        private static rpc.Rpc LoginBonus(PlayerState p, Request req)
        {
            if (req.Cmd != 0x01)
            {
                return null;
            }
            uint given = 0;
            if (p.LoginBonusDay != p.Day)
            {
                p.LoginBonusDay = p.Day;
                p.LoginStreak++;
                GiveElseItem(p, LoginBonusItem, 1);
                given = 1;
            }
            return Reply(req, 0x02).U32(Success, given, p.LoginBonusGroup, p.LoginStreak).Str();
        }
    }
}
