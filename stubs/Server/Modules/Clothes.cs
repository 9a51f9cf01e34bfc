// Stand-in for the game's server: the Clothes module (index 13), the owned outfits and the one worn (PlayerState.ClothesId).
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>Level by outfit item id: those bought in the clothes shop, and the default outfit once a character is set.</summary>
        public Dictionary<uint, uint> OwnedClothes = new Dictionary<uint, uint>();
    }

    public static partial class PlayerModules
    {
        private const uint ClothesDoesntOwnClothes = 0x11;

        // Clothes: ClothesReq 0x01 -> 0x02 [errno, worn item, level-up item, max-level item, gift item, gift amount,
        // isEnd] ["{item: level}"] (also pushed, id 0, when an outfit is bought, a rebuy named as levelled up; no cap,
        // as the stand-in has no item table); ChangeClohesReq 0x11 [item] -> 0x12 [errno, worn item], an owned outfit only.
        private static rpc.Rpc Clothes(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return ClothesList(p, Reply(req, 0x02));
                case 0x11:
                    if (!p.OwnedClothes.ContainsKey(req.Ints[0]))
                    {
                        return Reply(req, 0x12).U32(ClothesDoesntOwnClothes, p.ClothesId).Str();
                    }
                    p.ClothesId = req.Ints[0];
                    return Reply(req, 0x12).U32(Success, p.ClothesId).Str();
                default:
                    return null;
            }
        }

        // ClothesRply 0x02 on r: the worn outfit and the owned ones, in one block, with the outfit levelled up if any.
        private static rpc.Rpc ClothesList(PlayerState p, rpc.Rpc r, uint levelUp = 0)
        {
            return r.U32(Success, p.ClothesId, levelUp, 0, 0, 0, 1)
                .Str("{" + string.Join(",", p.OwnedClothes.Select(c => string.Format("\"{0}\":{1}", c.Key, c.Value))) + "}");
        }
    }
}
