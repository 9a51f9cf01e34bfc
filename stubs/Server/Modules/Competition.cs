// Stand-in for the game's server: the Competition module (index 19), the martial competition day: its phase, competitors and stories.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>CompetitionPhase: 0 NotCompetition, 1 Opening, 2 FirstBattlePass, 3 SecondBattlePass, 4 BattleEnd, 5 Ending.</summary>
        public uint CompetitionPhase;
        /// <summary>The competitors, one battle each from Opening to SecondBattlePass.</summary>
        public List<uint> Competitors = new List<uint>();
        /// <summary>The player's place among them, from 1.</summary>
        public uint CompetitionPosition = 1;
        /// <summary>The story to play in each phase, by phase; none when missing.</summary>
        public Dictionary<uint, uint> CompetitionAvgs = new Dictionary<uint, uint>();
    }

    public static partial class PlayerModules
    {
        /// <summary>ScheduleIdDefine.MatialCompetition.</summary>
        public const uint ScheduleCompetition = 0x18;

        // CompetitionRpcErrno.
        private const uint CompetitionScheduleError = 1;

        // Competition: replies [errno, ...] and a second list.
        // GetStatusReq 0x01 -> 0x02 [errno, phase];
        // GetCompetitorReq 0x11 -> 0x12 [errno, phase, phase's story, place] [competitors]: today must be the competition
        // (else ScheduleError, day);
        // CheckNextDayReq 0x21 -> 0x22 [errno, phase, phase's story]: the next day must be the competition (else
        // ScheduleError, day); it starts, at Opening;
        // CompetitionEndingReq 0x31 -> 0x32 [errno]: on the competition day, ends it.
        private static rpc.Rpc Competition(PlayerState p, Request req)
        {
            uint avg;
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success, p.CompetitionPhase).U32();
                case 0x11:
                    if (p.ScheduleOf(p.Day) != ScheduleCompetition)
                    {
                        return Reply(req, 0x12).U32(CompetitionScheduleError, p.Day).U32();
                    }
                    p.CompetitionAvgs.TryGetValue(p.CompetitionPhase, out avg);
                    return Reply(req, 0x12).U32(Success, p.CompetitionPhase, avg, p.CompetitionPosition)
                        .U32(p.Competitors.ToArray());
                case 0x21:
                    if (p.ScheduleOf(p.Day + 1) != ScheduleCompetition)
                    {
                        return Reply(req, 0x22).U32(CompetitionScheduleError, p.Day + 1).U32();
                    }
                    p.SetDay(p.Day + 1);
                    p.CompetitionPhase = 1;
                    p.CompetitionAvgs.TryGetValue(p.CompetitionPhase, out avg);
                    return Reply(req, 0x22).U32(Success, p.CompetitionPhase, avg).U32();
                case 0x31:
                    if (p.ScheduleOf(p.Day) != ScheduleCompetition)
                    {
                        return Reply(req, 0x32).U32(CompetitionScheduleError, p.Day).U32();
                    }
                    p.CompetitionPhase = 5;
                    return Reply(req, 0x32).U32(Success).U32();
                default:
                    return null;
            }
        }

        /// <summary>From Opening to SecondBattlePass, asking for the battle's status starts the battle against the next competitor.</summary>
        private static void StartCompetitionBattle(PlayerState p)
        {
            int next = (int)p.CompetitionPhase - 1;
            if (p.CompetitionPhase >= 1 && p.CompetitionPhase <= 3 && next < p.Competitors.Count)
            {
                p.Battle = new BattleState { Enemy = p.Competitors[next] };
            }
        }

        /// <summary>A competition's battle, won or lost, moves it to the next phase.</summary>
        private static void EndCompetitionBattle(PlayerState p)
        {
            if (p.CompetitionPhase >= 1 && p.CompetitionPhase <= 3)
            {
                p.CompetitionPhase++;
            }
        }
    }
}
