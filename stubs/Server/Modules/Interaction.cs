// Stand-in for the game's server: the Interaction module (index 33), the touch mini-game a story opens: one game, one score.
namespace Server
{
    /// <summary>The interaction the player may play.</summary>
    public sealed class InteractionGame
    {
        public uint CharId;
        public uint TargetScore;
        /// <summary>The ending type.</summary>
        public uint Relationship;
        /// <summary>The story after a score that reaches the target, and after one that does not.</summary>
        public uint SuccessAvg;
        public uint FailAvg;
        /// <summary>The basic attribute (1 to 13) the score raises, 0 for none.</summary>
        public uint BonusAttr;
        public bool Started;
        public bool Over;
        public uint ItemId;
    }

    public sealed partial class PlayerState
    {
        /// <summary>The interaction on offer, null for none.</summary>
        public InteractionGame Interaction;
    }

    public static partial class PlayerModules
    {
        // InteractionRpcErrno.
        private const uint InteractionNoPermission = 0x51;
        private const uint InteractionAlreadyOver = 0x52;
        private const uint InteractionNoItem = 0x53;
        private const uint InteractionScoreReceived = 0x55;

        // Interaction: replies [errno, ...] plus a string list; with no interaction on offer every request is
        // NoPermission. InfoReq 0x01 -> 0x02 [errno, character, GM (0), target, ending], AlreadyOver [errno, character,
        // GM] once the score is in; UseItemReq 0x21 [item] -> 0x22 [errno]: takes one of the item from the ElseItem
        // backpack (NoItem when none is held; 0 is no item); StartReq 0x11 -> 0x12 [errno]; SendScore 0x31 [score,
        // seconds] -> SendResult 0x32 [errno, next story] [attribute bonuses, item bonuses as JSON lists of {"id",
        // "amount"}], once (ScoreReceived).
        private static rpc.Rpc Interaction(PlayerState p, Request req)
        {
            InteractionGame game = p.Interaction;
            uint replyCmd = req.Cmd == 0x31 ? 0x32 : req.Cmd + 1;
            if (game == null)
            {
                return Reply(req, replyCmd).U32(InteractionNoPermission).Str();
            }
            switch (req.Cmd)
            {
                case 0x01:
                    if (game.Over)
                    {
                        return Reply(req, 0x02).U32(InteractionAlreadyOver, game.CharId, 0).Str();
                    }
                    return Reply(req, 0x02).U32(Success, game.CharId, 0, game.TargetScore, game.Relationship).Str();
                case 0x21:
                    uint itemId = req.Ints[0];
                    if (itemId != 0 && !TakeElseItem(p, itemId, 1))
                    {
                        return Reply(req, 0x22).U32(InteractionNoItem).Str();
                    }
                    game.ItemId = itemId;
                    return Reply(req, 0x22).U32(Success).Str();
                case 0x11:
                    game.Started = true;
                    return Reply(req, 0x12).U32(Success).Str();
                case 0x31:
                    if (game.Over)
                    {
                        return Reply(req, 0x32).U32(InteractionScoreReceived).Str();
                    }
                    uint score = req.Ints[0];
                    game.Over = true;
                    string attrs = "[]";
                    if (game.BonusAttr != 0 && score > 0)
                    {
                        p.BasicAttrs[game.BonusAttr - 1] += score;
                        attrs = string.Format("[{{\"id\":{0},\"amount\":{1}}}]", game.BonusAttr, score);
                    }
                    return Reply(req, 0x32).U32(Success, score >= game.TargetScore ? game.SuccessAvg : game.FailAvg)
                        .Str(attrs, "[]");
                default:
                    return null;
            }
        }

        /// <summary>A story's InvokeInteraction action [character, target, ending, success story, fail story, attribute]
        /// offers its game.</summary>
        private static void OfferInteraction(PlayerState p, uint[] args)
        {
            p.Interaction = new InteractionGame
            {
                CharId = args[0], TargetScore = args[1], Relationship = args[2], SuccessAvg = args[3], FailAvg = args[4], BonusAttr = args[5],
            };
        }
    }
}
