// Stand-in for the game's server: the Mission module (index 41), the assist mission and its poke round, daily missions and part-time jobs.
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    /// <summary>A mission as the client reads it (MissionInfo); Status is MissionStatus: 0 Proceeding, 1 Success, 3 Rewarded, 4 Poked.</summary>
    public sealed class MissionEntry
    {
        public uint Id;
        public uint Prog;
        public uint Status;
        public uint Start;
        public uint Deadline;
        public uint Type;
        public uint Goal;

        public string Json()
        {
            return string.Format("{{\"id\":{0},\"prog\":{1},\"status\":{2},\"start\":{3},\"deadline\":{4},\"type\":{5},\"goal\":{6}}}",
                Id, Prog, Status, Start, Deadline, Type, Goal);
        }
    }

    /// <summary>A part-time job: offered until Start (the day it is taken) is set by taking it, then done once its days pass.</summary>
    public sealed class JobEntry
    {
        public uint Id;
        public uint Start;
    }

    public sealed partial class PlayerState
    {
        /// <summary>The assist mission (Id 0 for none) and whether an assist poll has reported it.</summary>
        public MissionEntry AssistMission = new MissionEntry { Type = 1 };
        public bool AssistMissionPolled = false;
        /// <summary>The assist mission ids still to give, in turn.</summary>
        public List<uint> AssistPool = new List<uint>();
        /// <summary>Pokes a rewarded assist grants, the slots (1 to 9) poked in this round, the item each poke gives in turn
        /// and the grand prize that ends the round: none by default.</summary>
        public uint AssistPokes = 3;
        public List<uint> PokedSlots = new List<uint>();
        public List<KeyValuePair<uint, uint>> PokePrizes = new List<KeyValuePair<uint, uint>>();
        public KeyValuePair<uint, uint> PokeGrandPrize = new KeyValuePair<uint, uint>(0, 0);
        public List<MissionEntry> DailyMissions = new List<MissionEntry>();
        /// <summary>The job of each job type (3 home, 4 health center, 5 stables) and the job ids still to offer, in turn.</summary>
        public Dictionary<uint, JobEntry> Jobs = new Dictionary<uint, JobEntry>();
        public List<uint> JobPool = new List<uint>();
    }

    public static partial class PlayerModules
    {
        /// <summary>Days a taken job lasts (the client's schedule table holds them, ScheduleDesignData.deadline): the day
        /// it is taken, so it is complete from the next day on.</summary>
        public const uint JobDays = 1;
        /// <summary>Gold a completed job pays. SubSceneJob charges half of a job's gold to abort it, and the client's one
        /// named abort fee is MissionJobOperateCurrency.Abort, 10000 gold: so a job pays twice that.</summary>
        public const long JobRewardGold = 20000;
        /// <summary>Gems to refresh an offered job: the client's system cost row CurrencyJobFresh, named
        /// MissionJobOperateCurrency.Refresh in its code.</summary>
        public const long JobRefreshPrice = 15;
        /// <summary>Days an assist mission takes from the day it is given; then it has succeeded.</summary>
        public const uint AssistMissionDays = 1;
        /// <summary>What a mission's reward gives (the client's mission table holds it): one advanced schedule ticket
        /// (ItemID.AdvancedSchedule), to the ElseItem backpack.</summary>
        public const uint MissionRewardItem = 10101;

        private const uint MissionProceeding = 0;
        private const uint MissionSucceeded = 1;
        private const uint MissionRewarded = 3;
        private const uint MissionPoked = 4;
        private const uint MissionAssistRewardError = 0x11;
        private const uint MissionAssistPokeError = 0x12;
        private const uint MissionDailyRewardError = 0x20;
        private const uint MissionJobOpError = 0x31;
        private const uint MissionJobFetchError = 0x32;
        private const uint MissionJobReceiveError = 0x33;
        private const uint MissionJobRefreshError = 0x34;
        private const uint MissionJobAbortError = 0x35;

        // Mission: replies are [cmd] [id] [errno, ...] [strings]. AssistPollReq 0x01 -> 0x02 [errno, new assist id or 0];
        // AssistInfoReq 0x11 -> 0x12 ["MissionInfo"]; AssistPokeInfoReq 0x21 -> 0x22 ["PokeInfo"];
        // AssistPokeReq 0x31 [slot] -> 0x32 [errno, slot] [attrs, items], slot 0 ends the round with the grand prize;
        // AssistRewardReq 0x41 -> 0x42 [attrs, items], for a successful assist, and opens the poke round;
        // DailyInfoReq 0x51 -> 0x52 ["[MissionInfo]"]; DailyRewardReq 0x61 [id] -> 0x62 [missions, attrs, items];
        // JobOperateReq 0x71 [operation (0 poll, 1 take or collect, 2 refresh, 3 abort), type] -> 0x72
        // [errno, id, start, abortable, refreshable, complete]; JobCheckReq 0x81 -> 0x82 [errno, id, complete].
        // A poll gives the next assist mission of the pool while none is given or the last is poked. The assist mission
        // succeeds, and a taken job completes, as the player's days pass; a mission's reward is the reward item, a
        // collected job pays its gold, an aborted one costs half of it.
        private static rpc.Rpc Mission(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    if ((p.AssistMission.Id == 0 || p.AssistMission.Status == MissionPoked) && p.AssistPool.Count > 0)
                    {
                        p.AssistMission = new MissionEntry { Id = p.AssistPool[0], Type = 1, Start = p.Day, Goal = AssistMissionDays };
                        p.AssistPool.RemoveAt(0);
                        p.AssistMissionPolled = false;
                    }
                    uint newAssist = p.AssistMission.Id != 0 && !p.AssistMissionPolled ? p.AssistMission.Id : 0;
                    p.AssistMissionPolled = true;
                    return Reply(req, 0x02).U32(Success, newAssist).Str();
                case 0x11:
                    AssistProgress(p);
                    return Reply(req, 0x12).U32(Success).Str(p.AssistMission.Json());
                case 0x21:
                    return Reply(req, 0x22).U32(Success).Str(PokeInfoJson(p));
                case 0x31:
                    return AssistPoke(p, req);
                case 0x41:
                    AssistProgress(p);
                    if (p.AssistMission.Status != MissionSucceeded)
                    {
                        return Reply(req, 0x42).U32(MissionAssistRewardError).Str();
                    }
                    p.AssistMission.Status = MissionRewarded;
                    p.PokedSlots.Clear();
                    return Reply(req, 0x42).U32(Success).Str("[]", MissionReward(p));
                case 0x51:
                    return Reply(req, 0x52).U32(Success).Str(DailyJson(p));
                case 0x61:
                    MissionEntry daily = p.DailyMissions.FirstOrDefault(m => req.Ints.Count > 0 && m.Id == req.Ints[0]);
                    if (daily == null || daily.Status != 1)
                    {
                        return Reply(req, 0x62).U32(MissionDailyRewardError).Str();
                    }
                    daily.Status = MissionRewarded;
                    return Reply(req, 0x62).U32(Success).Str(DailyJson(p), "[]", MissionReward(p));
                case 0x71:
                    return Reply(req, 0x72).U32(JobOperate(p, req.Ints)).Str();
                case 0x81:
                    JobEntry taken = p.Jobs.OrderBy(j => j.Key).Select(j => j.Value).FirstOrDefault(j => j.Start != 0);
                    return Reply(req, 0x82).U32(Success, taken != null ? taken.Id : 0, taken != null && JobComplete(p, taken) ? 1u : 0u).Str();
                default:
                    return null;
            }
        }

        private static rpc.Rpc AssistPoke(PlayerState p, Request req)
        {
            uint slot = req.Ints.Count > 0 ? req.Ints[0] : 0;
            if (p.AssistMission.Status != MissionRewarded || p.PokedSlots.Contains(slot)
                || (slot != 0 && p.PokedSlots.Count >= p.AssistPokes))
            {
                return Reply(req, 0x32).U32(MissionAssistPokeError).Str();
            }
            KeyValuePair<uint, uint> prize;
            if (slot == 0)
            {
                p.AssistMission.Status = MissionPoked;
                prize = p.PokeGrandPrize;
            }
            else
            {
                p.PokedSlots.Add(slot);
                int turn = p.PokedSlots.Count - 1;
                prize = turn < p.PokePrizes.Count ? p.PokePrizes[turn] : new KeyValuePair<uint, uint>(0, 0);
            }
            if (prize.Key != 0)
            {
                GiveElseItem(p, prize.Key, prize.Value);
            }
            return Reply(req, 0x32).U32(Success, slot).Str("[]", PrizesJson(new[] { prize }));
        }

        private static uint[] JobOperate(PlayerState p, List<uint> args)
        {
            if (args.Count < 2)
            {
                return new uint[] { MissionJobOpError };
            }
            uint type = args[1];
            JobEntry job;
            p.Jobs.TryGetValue(type, out job);
            switch (args[0])
            {
                case 0:
                    break;
                case 1:
                    if (job == null || job.Id == 0)
                    {
                        return new uint[] { MissionJobFetchError };
                    }
                    if (job.Start == 0)
                    {
                        job.Start = p.Day;
                    }
                    else if (JobComplete(p, job))
                    {
                        p.Jobs.Remove(type);
                        p.Deposit(CurrencyTypeGold, JobRewardGold);
                    }
                    else
                    {
                        return new uint[] { MissionJobReceiveError };
                    }
                    break;
                case 2:
                    if (job == null || job.Start != 0 || !p.Withdraw(CurrencyTypeGem, JobRefreshPrice))
                    {
                        return new uint[] { MissionJobRefreshError };
                    }
                    p.JobPool.Add(job.Id);
                    p.Jobs.Remove(type);
                    break;
                case 3:
                    if (job == null || job.Start == 0 || JobComplete(p, job) || !p.Withdraw(CurrencyTypeGold, JobRewardGold / 2))
                    {
                        return new uint[] { MissionJobAbortError };
                    }
                    p.Jobs.Remove(type);
                    break;
                default:
                    return new uint[] { MissionJobOpError };
            }
            if (!p.Jobs.ContainsKey(type) && p.JobPool.Count > 0)
            {
                p.Jobs[type] = new JobEntry { Id = p.JobPool[0] };
                p.JobPool.RemoveAt(0);
            }
            p.Jobs.TryGetValue(type, out job);
            if (job == null)
            {
                return new uint[] { Success, 0, 0, 0, 0, 0 };
            }
            bool taken = job.Start != 0, complete = JobComplete(p, job);
            return new uint[] { Success, job.Id, job.Start, taken && !complete ? 1u : 0u, taken ? 0u : 1u, complete ? 1u : 0u };
        }

        private static bool JobComplete(PlayerState p, JobEntry job)
        {
            return job.Start != 0 && p.Day >= job.Start + JobDays;
        }

        /// <summary>The days passed since the assist mission was given are its progress; at its goal it has succeeded.</summary>
        private static void AssistProgress(PlayerState p)
        {
            MissionEntry m = p.AssistMission;
            if (m.Id != 0 && m.Status == MissionProceeding)
            {
                m.Prog = System.Math.Min(p.Day > m.Start ? p.Day - m.Start : 0, m.Goal);
                m.Status = m.Prog == m.Goal ? MissionSucceeded : MissionProceeding;
            }
        }

        /// <summary>Gives the mission reward item and returns it as the reply's items.</summary>
        private static string MissionReward(PlayerState p)
        {
            GiveElseItem(p, MissionRewardItem, 1);
            return PrizesJson(new[] { new KeyValuePair<uint, uint>(MissionRewardItem, 1) });
        }

        private static string PokeInfoJson(PlayerState p)
        {
            return string.Format("{{\"count\":{0},\"gp\":{1},\"slot\":[{2}],\"item\":{3}}}",
                p.AssistMission.Status == MissionRewarded ? p.AssistPokes : 0, PrizeJson(p.PokeGrandPrize),
                string.Join(",", p.PokedSlots), PrizesJson(p.PokePrizes));
        }

        private static string DailyJson(PlayerState p)
        {
            return "[" + string.Join(",", p.DailyMissions.Select(m => m.Json())) + "]";
        }

        private static string PrizeJson(KeyValuePair<uint, uint> prize)
        {
            return string.Format("{{\"id\":{0},\"amount\":{1}}}", prize.Key, prize.Value);
        }

        /// <summary>Item id and amount of each prize; no prize (id 0) is left out.</summary>
        private static string PrizesJson(IEnumerable<KeyValuePair<uint, uint>> prizes)
        {
            return "[" + string.Join(",", prizes.Where(i => i.Key != 0).Select(PrizeJson)) + "]";
        }
    }
}
