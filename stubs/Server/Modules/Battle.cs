// Stand-in for the game's server: the Battle module (index 7), a battle of three rounds of strategies against one enemy.
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    /// <summary>The battle in progress.</summary>
    public sealed class BattleState
    {
        public uint Enemy;
        /// <summary>The friend's assist on offer, 0 for none.</summary>
        public uint FriendAssist;
        /// <summary>The points of each round played.</summary>
        public List<uint> Points = new List<uint>();
        public List<uint> UsedSelfAssists = new List<uint>();
        public List<uint> UsedFriendAssists = new List<uint>();
        public List<uint> UsableSkills = new List<uint>();
        public int Wins;
    }

    public sealed partial class PlayerState
    {
        /// <summary>The battle in progress, null for none.</summary>
        public BattleState Battle;
    }

    public static partial class PlayerModules
    {
        public const int BattleRounds = 3;
        public const uint BattleRoundPoints = 100;
        /// <summary>Gold (item 2, CurrencyType Gold) for each round won.</summary>
        public const uint BattleGoldPerWin = 100;

        // BattleRpcErrno.
        private const uint BattleProgressError = 1;
        private const uint BattleAssistError = 3;
        private const uint BattleModeError = 4;

        // Battle: replies [errno, ...] plus one JSON string {"1": base, "2": round, "3": rewards}.
        // StatusVerifyReq 0x01 -> 0x02 {"1": [enemy (0 for none), [points], friend assist, [own assists used],
        // [friend assists used], [usable skills], {buffed attributes}]}; a competition's battle starts here.
        // AssistSelectedReq 0x11 [strategy, assist, assist type] -> 0x12 {"1", "2": [result, points, strategy, enemy
        // strategy, [damage dealt], [damage taken], restraint, [evaluations], assist], "3" after the last round:
        // [score, rank, {item: amount}, {attribute: amount}]}. No battle is ProgressError; a strategy not 1 to 3 is
        // ModeError (strategy); an assist used before is AssistError (assist).
        private static rpc.Rpc Battle(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    if (p.Battle == null)
                    {
                        StartCompetitionBattle(p);
                    }
                    if (p.Battle != null)
                    {
                        p.Battle.FriendAssist = AssistBattleAid(p);
                    }
                    return Reply(req, 0x02).U32(Success).Str("{\"1\":" + BattleBase(p.Battle) + "}");
                case 0x11:
                    BattleState b = p.Battle;
                    uint strategy = req.Ints[0], assist = req.Ints[1], assistType = req.Ints[2];
                    if (b == null)
                    {
                        return Reply(req, 0x12).U32(BattleProgressError).Str(string.Empty);
                    }
                    if (strategy < 1 || strategy > 3)
                    {
                        return Reply(req, 0x12).U32(BattleModeError, strategy).Str(string.Empty);
                    }
                    List<uint> used = assistType == 2 ? b.UsedFriendAssists : b.UsedSelfAssists;
                    if (assist != 0 && used.Contains(assist))
                    {
                        return Reply(req, 0x12).U32(BattleAssistError, assist).Str(string.Empty);
                    }
                    return Reply(req, 0x12).U32(Success).Str(BattleRound(p, b, strategy, assist, used));
                default:
                    return null;
            }
        }

        // A round: the enemy plays Attack, Precision, Dodge in turn; Attack beats Precision, Precision Dodge, Dodge
        // Attack. A win scores the round's points, and an assist turns a draw into a win. After the last round the
        // battle ends: WinNormal for more wins than losses, else LossNormal, rank C plus one per win, gold per win.
        private static string BattleRound(PlayerState p, BattleState b, uint strategy, uint assist, List<uint> used)
        {
            int round = b.Points.Count + 1;
            uint enemyStrategy = (uint)((round - 1) % 3 + 1);
            uint restraint = enemyStrategy == strategy % 3 + 1 ? 1u : enemyStrategy == strategy ? 2u : 3u;
            bool won = restraint == 1 || (restraint == 2 && assist != 0);
            if (assist != 0)
            {
                used.Add(assist);
            }
            b.Points.Add(won ? BattleRoundPoints : 0);
            b.Wins += won ? 1 : 0;
            bool last = b.Points.Count == BattleRounds;
            uint result = last ? (b.Wins * 2 > BattleRounds ? 0x02u : 0x12u) : (won ? 0x01u : 0x11u);
            string json = string.Format("{{\"1\":{0},\"2\":[{1},{2},{3},{4},{5},{6},{7},{8},{9}]", BattleBase(b), result,
                b.Points[round - 1], strategy, enemyStrategy, won ? "[100]" : "[]", won ? "[]" : "[100]", restraint,
                won ? "[1]" : "[]", assist);
            if (!last)
            {
                return json + "}";
            }
            uint gold = BattleGoldPerWin * (uint)b.Wins;
            p.Deposit(CurrencyTypeGold, gold);
            p.Battle = null;
            EndCompetitionBattle(p);
            return json + string.Format(",\"3\":[{0},{1},{2},{{}}]}}", b.Points.Sum(x => x), 1 + b.Wins,
                gold > 0 ? "{\"2\":" + gold + "}" : "{}");
        }

        /// <summary>A story's InvokeBattle action starts the battle against its enemy.</summary>
        private static void StartStoryBattle(PlayerState p, uint enemy)
        {
            p.Battle = new BattleState { Enemy = enemy };
        }

        private static string BattleBase(BattleState b)
        {
            if (b == null)
            {
                return "[0,[],0,[],[],[],{}]";
            }
            return string.Format("[{0},{1},{2},{3},{4},{5},{{}}]", b.Enemy, RoutineJson.List(b.Points), b.FriendAssist,
                RoutineJson.List(b.UsedSelfAssists), RoutineJson.List(b.UsedFriendAssists), RoutineJson.List(b.UsableSkills));
        }
    }
}
