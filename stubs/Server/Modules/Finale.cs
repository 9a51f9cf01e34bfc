// Stand-in for the game's server: the Finale module (index 27), the round's end, the ending's data and its settlement.
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>ProgressPhase.Finale: the phase in which the ending may be asked for and settled.</summary>
        public const uint FinalePhase = 0xFF;
        /// <summary>The final day, on which schedule end ends the round. The client's is the date table's last Sunday; the
        /// stand-in's round is one week, from the first Sunday, day 1 (a new player's day at home), to the next.</summary>
        public const uint FinalDay = 8;

        /// <summary>The ending's futures as [id, story] pairs: character gratitude, knight, relationship.</summary>
        public uint[] GratitudeFuture = { 0, 0 };
        public uint[] KnightFuture = { 0, 0 };
        public uint[] RelationshipFuture = { 0, 0 };
        /// <summary>The choice bonus of this play, also the addition of the card saved from it.</summary>
        public uint FinaleAddition = 0;
        /// <summary>Endings settled so far.</summary>
        public uint FinaleCount = 0;
        /// <summary>Up to four rewards as [BounsType, item, count]; the items are currencies (1 Gem, 2 Gold).</summary>
        public List<uint[]> FinaleRewards = new List<uint[]>();
    }

    public static partial class PlayerModules
    {
        private const uint FinaleTodayIsNotFinalDay = 0x02;
        // RewardDefine: gems for the first finale and for a later one, and per RewardDivisor of the attributes' and the
        // affinities' sums.
        private const uint FirstFinaleReward = 100;
        private const uint OtherFinaleReward = 30;
        private const uint AttrsSumReward = 1;
        private const uint RelationshipSumReward = 10;
        private const uint RewardDivisor = 1000;

        // Finale: GetFinaleReq 0x01 -> 0x02 [errno, gratitude id, avg, knight id, avg, relationship id, avg,
        // addition, finale count with this one, (type, item, count) x rewards]; OverReq 0x03 -> 0x04 [errno]:
        // the play is settled, its rewards granted, the first one also ends the tutorial, and a new one starts at home
        // on day 1 with no plan. Both only in the finale phase.
        private static rpc.Rpc Finale(PlayerState p, Request req)
        {
            if (req.Cmd != 0x01 && req.Cmd != 0x03)
            {
                return null;
            }
            if (p.Phase != PlayerState.FinalePhase)
            {
                return Reply(req, req.Cmd + 1).U32(FinaleTodayIsNotFinalDay);
            }
            if (req.Cmd == 0x03)
            {
                foreach (uint[] reward in p.FinaleRewards)
                {
                    p.Deposit(reward[1], reward[2]);
                }
                p.FinaleCount++;
                p.TutorialFinish = true;
                p.CardSaved = false;
                p.Phase = 1;
                p.SetDay(1);
                p.Plan.Clear();
                return Reply(req, 0x04).U32(Success);
            }
            List<uint> args = new List<uint> { Success };
            args.AddRange(p.GratitudeFuture);
            args.AddRange(p.KnightFuture);
            args.AddRange(p.RelationshipFuture);
            args.Add(p.FinaleAddition);
            args.Add(p.FinaleCount + 1);
            foreach (uint[] reward in p.FinaleRewards)
            {
                args.AddRange(reward);
            }
            return Reply(req, 0x02).U32(args.ToArray());
        }

        // The round ends in the ending, made from the player's state (the stand-in has no ending tables): the futures
        // name the character and, for the knight, the rank, with no story (SceneFinale skips a step without one); the
        // choice bonus is the level; the rewards are RewardDefine's, in gems; and the ending's CG is unlocked, for
        // SceneFinale to find when it polls the CGs before the card is saved.
        private static void EnterFinale(PlayerState p)
        {
            p.Phase = PlayerState.FinalePhase;
            p.GratitudeFuture = new uint[] { p.CharId, 0 };
            p.KnightFuture = new uint[] { p.Rank, 0 };
            p.RelationshipFuture = new uint[] { p.CharId, 0 };
            p.FinaleAddition = p.Level;
            p.FinaleRewards = new List<uint[]>
            {
                new uint[] { 1, CurrencyTypeGem, (uint)p.BasicAttrs.Sum(a => (long)a) * AttrsSumReward / RewardDivisor },
                new uint[] { 2, CurrencyTypeGem, (uint)p.Relations.Values.Sum(a => (long)a) * RelationshipSumReward / RewardDivisor },
                p.FinaleCount == 0 ? new uint[] { 3, CurrencyTypeGem, FirstFinaleReward } : new uint[] { 4, CurrencyTypeGem, OtherFinaleReward },
            };
            p.UnlockCg(EndingCg);
        }
    }
}
