// Stand-in for the game's server: the Finale module (index 27), the ending's data and its settlement.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>ProgressPhase.Finale: the phase in which the ending may be asked for and settled.</summary>
        public const uint FinalePhase = 0xFF;

        /// <summary>The ending's futures as [id, average] pairs: character gratitude, knight, relationship.</summary>
        public uint[] GratitudeFuture = { 0, 0 };
        public uint[] KnightFuture = { 0, 0 };
        public uint[] RelationshipFuture = { 0, 0 };
        /// <summary>The choice bonus of this play, also the addition of the card saved from it.</summary>
        public uint FinaleAddition = 0;
        /// <summary>Endings settled so far.</summary>
        public uint FinaleCount = 0;
        /// <summary>Up to four rewards as [BounsType, item, count].</summary>
        public List<uint[]> FinaleRewards = new List<uint[]>();
    }

    public static partial class PlayerModules
    {
        private const uint FinaleTodayIsNotFinalDay = 0x02;

        // Finale: GetFinaleReq 0x01 -> 0x02 [errno, gratitude id, avg, knight id, avg, relationship id, avg,
        // addition, finale count with this one, (type, item, count) x rewards]; OverReq 0x03 -> 0x04 [errno]:
        // the play is settled, the first one also ends the tutorial, and a new one starts at home on day 1.
        // Both only in the finale phase.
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
                p.FinaleCount++;
                p.TutorialFinish = true;
                p.CardSaved = false;
                p.Phase = 1;
                p.Day = 1;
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
    }
}
