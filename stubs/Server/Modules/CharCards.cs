// Stand-in for the game's server: the CharCards module (index 15), the character cards saved from endings.
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    /// <summary>One saved character card.</summary>
    public sealed class CharCard
    {
        public string Uid;
        public uint Addition;
        /// <summary>Attribute values by type from 1 on: the 13 basic ones.</summary>
        public uint[] Attrs = new uint[13];
        public uint CgFace;
        public uint Clothes;
        public uint CharId;
        public List<uint> Equipments = new List<uint>();
        /// <summary>[id, average] pairs.</summary>
        public uint[] Gratitude = { 0, 0 };
        public uint[] Knight = { 0, 0 };
        public uint[] Relationship = { 0, 0 };
    }

    public sealed partial class PlayerState
    {
        public const int DefaultCardSlots = 5;
        public const int MaxCardSlots = 50;
        /// <summary>Gold per extra card slot.</summary>
        public const long CardSlotPrice = 50;

        public List<CharCard> Cards = new List<CharCard>();
        /// <summary>Card slots bought on top of the default five.</summary>
        public int ExtraCardSlots = 0;
        /// <summary>Whether this play's ending is already saved as a card.</summary>
        public bool CardSaved = false;
        private int _lastCardUid = 0;

        public string NextCardUid()
        {
            return (++_lastCardUid).ToString();
        }
    }

    public static partial class PlayerModules
    {
        private const uint CardsSlotsIsFull = 0x01;
        private const uint CardsGoldNotEnough = 0x03;
        private const uint CardsUidNotFind = 0x04;
        private const uint CardsMaxSlots = 0x06;
        private const uint CardsSaved = 0x08;
        private const uint SaveCardEquipment = 2;
        private const uint SaveCardClothes = 4;

        // CharCards: every reply is [cmd] [id] [errno] [strings]. SaveCharReq 0x01 [cgFace, saveType] -> 0x02;
        // ExpandSlotReq 0x03 [count] -> 0x04 [slots granted]; DeleteCardReq 0x05 [uids] -> 0x06;
        // GetCardsDataReq 0x07 -> 0x08 [card JSON arrays..., extra slots, "end"].
        private static rpc.Rpc CharCards(PlayerState p, Request req)
        {
            List<string> args = req.Strings.Select(s => System.Text.Encoding.ASCII.GetString(s)).ToList();
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(SaveCard(p, uint.Parse(args[0]), uint.Parse(args[1]))).Str();
                case 0x03:
                {
                    int count = int.Parse(args[0]);
                    if (PlayerState.DefaultCardSlots + p.ExtraCardSlots + count > PlayerState.MaxCardSlots)
                    {
                        return Reply(req, 0x04).U32(CardsMaxSlots).Str("0");
                    }
                    if (!p.Withdraw(CurrencyTypeGold, PlayerState.CardSlotPrice * count))
                    {
                        return Reply(req, 0x04).U32(CardsGoldNotEnough).Str("0");
                    }
                    p.ExtraCardSlots += count;
                    return Reply(req, 0x04).U32(Success).Str(count.ToString());
                }
                case 0x05:
                    if (!args.All(uid => p.Cards.Any(c => c.Uid == uid)))
                    {
                        return Reply(req, 0x06).U32(CardsUidNotFind).Str();
                    }
                    p.Cards.RemoveAll(c => args.Contains(c.Uid));
                    return Reply(req, 0x06).U32(Success).Str();
                case 0x07:
                {
                    List<string> data = p.Cards.Select(CardJson).ToList();
                    data.Add(p.ExtraCardSlots.ToString());
                    data.Add("end");
                    return Reply(req, 0x08).U32(Success).Str(data.ToArray());
                }
                default:
                    return null;
            }
        }

        /// <summary>Saves this play as a card, once, in a free slot: the finale's addition and futures, the basic
        /// attributes, and with the save type's flags the carried equipment and the worn clothes.</summary>
        private static uint SaveCard(PlayerState p, uint cgFace, uint saveType)
        {
            if (p.CardSaved)
            {
                return CardsSaved;
            }
            if (p.Cards.Count >= PlayerState.DefaultCardSlots + p.ExtraCardSlots)
            {
                return CardsSlotsIsFull;
            }
            CharCard card = new CharCard
            {
                Uid = p.NextCardUid(),
                Addition = p.FinaleAddition,
                Attrs = (uint[])p.BasicAttrs.Clone(),
                CgFace = cgFace,
                Clothes = (saveType & SaveCardClothes) != 0 ? p.ClothesId : DefaultClothesId,
                CharId = p.CharId,
                Gratitude = (uint[])p.GratitudeFuture.Clone(),
                Knight = (uint[])p.KnightFuture.Clone(),
                Relationship = (uint[])p.RelationshipFuture.Clone(),
            };
            if ((saveType & SaveCardEquipment) != 0)
            {
                card.Equipments.AddRange(p.CarriedItems(BackpackEquipment).Select(item => item.Iid));
            }
            p.Cards.Add(card);
            p.CardSaved = true;
            return Success;
        }

        // [uid, addition, [attributes], cgFace, clothes, charId, [equipments], {future}], as CharCardsRpcCardPattern.
        private static string CardJson(CharCard c)
        {
            return string.Format("[\"{0}\",{1},[{2}],{3},{4},{5},[{6}],{{\"gratitude\":[{7}],\"knight\":[{8}],\"relationship\":[{9}]}}]",
                c.Uid, c.Addition, string.Join(",", c.Attrs), c.CgFace, c.Clothes, c.CharId, string.Join(",", c.Equipments),
                string.Join(",", c.Gratitude), string.Join(",", c.Knight), string.Join(",", c.Relationship));
        }
    }
}
