// Stand-in for the game's server: the LoginBonus module (index 35), one bonus a day and the streak of login days.
namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The login bonus group (login_group table) and the days logged in so far; the bonus is given once a day.</summary>
        public uint LoginBonusGroup = 1;
        public uint LoginStreak = 0;
        public bool LoginBonusTaken = false;
    }

    public static partial class PlayerModules
    {
        // LoginBonus: LoginBonusReq 0x01 -> 0x02 [errno, bonus given (1/0), group, streak].
        private static rpc.Rpc LoginBonus(PlayerState p, Request req)
        {
            if (req.Cmd != 0x01)
            {
                return null;
            }
            uint given = 0;
            if (!p.LoginBonusTaken)
            {
                p.LoginBonusTaken = true;
                p.LoginStreak++;
                given = 1;
            }
            return Reply(req, 0x02).U32(Success, given, p.LoginBonusGroup, p.LoginStreak).Str();
        }
    }
}
