// Stand-in for the game's server: the TokenSystem module (index 62), open token exchanges, token counts and the rewards for reaching a count.
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    /// <summary>A token reward: given once when the count of its token reaches NeedCount.</summary>
    public sealed class TokenReward
    {
        public uint TokenId;
        public int NeedCount;
        public uint ItemId;
        public uint ItemAmount = 1;
        public int BackpackType = 3;
    }

    public sealed partial class PlayerState
    {
        /// <summary>Open exchanges by id, with the seconds each has left; none open by default.</summary>
        public Dictionary<uint, int> TokenExchanges = new Dictionary<uint, int>();
        /// <summary>Count by token id.</summary>
        public Dictionary<uint, int> Tokens = new Dictionary<uint, int>();
        /// <summary>Rewards by id.</summary>
        public Dictionary<uint, TokenReward> TokenRewards = new Dictionary<uint, TokenReward>();
        /// <summary>Ids of the rewards already given.</summary>
        public List<uint> TokenRewardsTaken = new List<uint>();
    }

    public static partial class PlayerModules
    {
        private const uint TokenDontHaveDesignData = 0x02;
        private const uint TokenAddItemFailure = 0x03;
        private const uint TokenGaveReward = 0x04;
        private const uint TokenNoEnableData = 0x11;
        private const uint TokenCountNotEnough = 0x12;

        /// <summary>TokenSystem AddTokenCount 8 {"token id": count}: adds to a token and returns the push that tells the client.</summary>
        public static rpc.Rpc AddTokens(PlayerState p, uint tokenId, int count)
        {
            int now;
            p.Tokens.TryGetValue(tokenId, out now);
            p.Tokens[tokenId] = now + count;
            return new rpc.Rpc { index = 63 }.U32(0x08).U64(0).U32(Success).Str(string.Format("{{\"{0}\":{1}}}", tokenId, now + count));
        }

        /// <summary>TokenSystem RemoveEnableExchangeReply 6 [exchange ids]: closes an exchange and returns the push that tells the client.</summary>
        public static rpc.Rpc CloseTokenExchange(PlayerState p, uint exchangeId)
        {
            p.TokenExchanges.Remove(exchangeId);
            return new rpc.Rpc { index = 63 }.U32(0x06).U64(0).U32(Success).Str(string.Format("[{0}]", exchangeId));
        }

        // TokenSystem: replies are [cmd] [id] [errno] [one string]. GetTokenExchangeReq 0x01 -> 0x02 {"exchange": {id: seconds
        // left}, "token": {id: count}, "reward": [ids given], "finish": true} (NoEnableData while no exchange is open);
        // GetTokenRewardReq 0x03 [reward id] -> 0x04 "reward id", its item pushed as a backpack change.
        private static rpc.Rpc TokenSystem(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    if (p.TokenExchanges.Count == 0)
                    {
                        return Reply(req, 0x02).U32(TokenNoEnableData).Str("{}");
                    }
                    return Reply(req, 0x02).U32(Success).Str(string.Format("{{\"exchange\":{{{0}}},\"token\":{{{1}}},\"reward\":[{2}],\"finish\":true}}",
                        string.Join(",", p.TokenExchanges.Select(e => string.Format("\"{0}\":{1}", e.Key, e.Value))),
                        string.Join(",", p.Tokens.Select(t => string.Format("\"{0}\":{1}", t.Key, t.Value))),
                        string.Join(",", p.TokenRewardsTaken)));
                case 0x03:
                    return Reply(req, 0x04).U32(GiveTokenReward(p, req.Ints[0])).Str(req.Ints[0].ToString());
                default:
                    return null;
            }
        }

        private static uint GiveTokenReward(PlayerState p, uint rewardId)
        {
            TokenReward reward;
            if (!p.TokenRewards.TryGetValue(rewardId, out reward))
            {
                return TokenDontHaveDesignData;
            }
            if (p.TokenRewardsTaken.Contains(rewardId))
            {
                return TokenGaveReward;
            }
            int count;
            p.Tokens.TryGetValue(reward.TokenId, out count);
            if (count < reward.NeedCount)
            {
                return TokenCountNotEnough;
            }
            if (GiveItemPushed(p, reward.BackpackType, new BackpackItem { Iid = reward.ItemId, Amount = reward.ItemAmount }) == 0)
            {
                return TokenAddItemFailure;
            }
            p.TokenRewardsTaken.Add(rewardId);
            return Success;
        }
    }
}
