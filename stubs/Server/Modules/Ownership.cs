// Stand-in for the game's server: the Ownership module (index 45), the characters a player owns or buys and the CGs unlocked.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>Owned character ids; a new player owns the one the first-time story sets (2).</summary>
        public List<uint> Characters = new List<uint> { 2 };
        /// <summary>Gems for each character on sale, by the id the client buys (the stand-in has no char-select table, so the id bought is the character owned).</summary>
        public Dictionary<uint, long> CharacterPrices = new Dictionary<uint, long>();
        /// <summary>Characters unlocked against the rules, which the prologue reports (PollOwnership).</summary>
        public List<uint> CharactersQueue = new List<uint>();
        /// <summary>Unlocked CG ids, and those the client has not been sent yet.</summary>
        public List<uint> Cgs = new List<uint>();
        public List<uint> NewCgs = new List<uint>();

        public void UnlockCg(uint cgId)
        {
            if (!Cgs.Contains(cgId))
            {
                Cgs.Add(cgId);
                NewCgs.Add(cgId);
            }
        }
    }

    public static partial class PlayerModules
    {
        private const uint OwnershipAlreadyHaveCharacter = 0x01;
        private const uint OwnershipGemNotEnough = 0x02;
        private const uint OwnershipNotHaveDefaultClothes = 0x04;
        /// <summary>The album id of the CG an ending unlocks; the stand-in has no album table, so every ending unlocks this one.</summary>
        public const uint EndingCg = 1;

        // Ownership: replies are [cmd] [id] [errno] ["JSON"]. GetOwnershipReq 0x01 -> 0x02 {"chars": [...], "finish": true};
        // BuyCharacterReq 0x03 [id] -> 0x04 {"chars": [...]} for the price in gems; GetCgsReq 0x05 -> 0x06
        // {"cgs": [...], "finish": true}; PollCgsReq 0x07 -> 0x08 the CGs unlocked since, "" for none;
        // PollOwnershipReq 0x09 -> 0x10 {"chars": queue}, "" for none.
        private static rpc.Rpc Ownership(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success).Str(IdsJson("chars", p.Characters));
                case 0x03:
                    return Reply(req, 0x04).U32(BuyCharacter(p, req.Ints)).Str(IdsJson("chars", p.Characters));
                case 0x05:
                    p.NewCgs.Clear();
                    return Reply(req, 0x06).U32(Success).Str(IdsJson("cgs", p.Cgs));
                case 0x07:
                    string cgs = p.NewCgs.Count > 0 ? IdsJson("cgs", p.NewCgs) : string.Empty;
                    p.NewCgs.Clear();
                    return Reply(req, 0x08).U32(Success).Str(cgs);
                case 0x09:
                    return Reply(req, 0x10).U32(Success).Str(p.CharactersQueue.Count > 0 ? IdsJson("chars", p.CharactersQueue) : string.Empty);
                default:
                    return null;
            }
        }

        private static uint BuyCharacter(PlayerState p, List<uint> args)
        {
            uint charId = args.Count > 0 ? args[0] : 0;
            long price;
            if (p.Characters.Contains(charId))
            {
                return OwnershipAlreadyHaveCharacter;
            }
            if (!p.CharacterPrices.TryGetValue(charId, out price))
            {
                return OwnershipNotHaveDefaultClothes;
            }
            if (!p.Withdraw(CurrencyTypeGem, price))
            {
                return OwnershipGemNotEnough;
            }
            p.Characters.Add(charId);
            return Success;
        }

        private static string IdsJson(string key, List<uint> ids)
        {
            return "{\"" + key + "\":[" + string.Join(",", ids) + "],\"finish\":true}";
        }
    }
}
