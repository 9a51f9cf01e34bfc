// Stand-in for the game's server: the CommonInfo module (index 17), the player's profile, records and last-week revert.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>Affinity by character id.</summary>
        public Dictionary<uint, uint> Relations = new Dictionary<uint, uint>();
        /// <summary>The weekly report's record of last week (as schedule end records it): gold, level, rank and the 13 basic
        /// attributes at its start.</summary>
        public long RecordGold = 0;
        public uint RecordLevel = 1;
        public uint RecordRank = 1;
        public uint[] RecordAttrs = new uint[13];
        /// <summary>Day, gold and attributes at the start of last week, which a revert restores; permitted once a week.</summary>
        public bool RevertPermit = false;
        public uint RevertDay = 1;
        /// <summary>Hint value by EventHintType (1 Main, 2 Char).</summary>
        public Dictionary<uint, uint> EventHints = new Dictionary<uint, uint>();
        public uint ChampionTimes = 0;
        public uint VictoryTimes = 0;
        public uint SrEquipCount = 0;
    }

    public static partial class PlayerModules
    {
        private const uint CommonInfoCharIdIllegal = 0x01;
        private const uint CommonInfoRevertItemError = 0x05;
        private const uint CommonInfoRevertGemError = 0x06;
        private const uint CommonInfoRevertOtherError = 0x07;
        /// <summary>The revert fee in gems (CommonDefine.REVERT_FEE) and the item that pays it instead (ItemID.RegretPill).</summary>
        public const long RevertFee = 100;
        public const uint RegretPill = 10100;

        // CommonInfo: CommonInfoReq 0x01 -> 0x02 [errno, level, exp, rank, charId, clothesId, firstTime, tutorialFinish];
        // SetNewCharacterReq 0x03 [charId] -> 0x04 [errno, charId, clothesId], an owned character only, who wears and owns
        // the default outfit;
        // RecordDataReq 0x05 -> 0x06 [errno, gold, level, rank, 13 attributes] (last week's record);
        // RelationDataReq 0x07 -> 0x08 [errno, charId, affinity, ...];
        // RevertToLastWeekReq 0x09 [revert, useItem] -> 0x0A [errno, reverted], paid with a regret pill or the fee in gems;
        // the day, the common info and the attributes it restores are pushed (DayReply, CommonInfoReply, AttrReply);
        // AchievementInfoReq 0x0B -> 0x0C [errno, point, finales, CGs, championships, victories, SR equipment];
        // EventHintReq 0x0D -> 0x0E [errno, revertPermit, type, value, ...].
        private static rpc.Rpc CommonInfo(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(CommonInfoArgs(p)).Str();
                case 0x03:
                    uint charId = req.Ints.Count > 0 ? req.Ints[0] : 0;
                    if (!p.Characters.Contains(charId))
                    {
                        return Reply(req, 0x04).U32(CommonInfoCharIdIllegal).Str();
                    }
                    p.CharId = charId;
                    p.ClothesId = DefaultClothesId;
                    p.OwnedClothes.TryAdd(DefaultClothesId, 1);
                    p.FirstTime = false;
                    return Reply(req, 0x04).U32(Success, p.CharId, p.ClothesId).Str();
                case 0x05:
                    List<uint> record = new List<uint> { Success, (uint)p.RecordGold, p.RecordLevel, p.RecordRank };
                    record.AddRange(p.RecordAttrs);
                    return Reply(req, 0x06).U32(record.ToArray()).Str();
                case 0x07:
                    List<uint> relations = new List<uint> { Success };
                    foreach (KeyValuePair<uint, uint> relation in p.Relations)
                    {
                        relations.Add(relation.Key);
                        relations.Add(relation.Value);
                    }
                    return Reply(req, 0x08).U32(relations.ToArray()).Str();
                case 0x09:
                    return Reply(req, 0x0A).U32(RevertToLastWeek(p, req.Ints)).Str();
                case 0x0B:
                    return Reply(req, 0x0C).U32(Success, p.AchievementPoint, p.FinaleCount, (uint)p.Cgs.Count,
                        p.ChampionTimes, p.VictoryTimes, p.SrEquipCount).Str();
                case 0x0D:
                    List<uint> hints = new List<uint> { Success, p.RevertPermit ? 1u : 0u };
                    foreach (KeyValuePair<uint, uint> hint in p.EventHints)
                    {
                        hints.Add(hint.Key);
                        hints.Add(hint.Value);
                    }
                    return Reply(req, 0x0E).U32(hints.ToArray()).Str();
                default:
                    return null;
            }
        }

        private static uint[] RevertToLastWeek(PlayerState p, List<uint> args)
        {
            if (args.Count < 2 || args[0] == 0)
            {
                return new uint[] { Success, 0 };
            }
            if (!p.RevertPermit)
            {
                return new uint[] { CommonInfoRevertOtherError };
            }
            if (args[1] == 1)
            {
                if (!TakeElseItem(p, RegretPill, 1))
                {
                    return new uint[] { CommonInfoRevertItemError };
                }
            }
            else if (!p.Withdraw(CurrencyTypeGem, RevertFee))
            {
                return new uint[] { CommonInfoRevertGemError };
            }
            p.RevertPermit = false;
            p.SetDay(p.RevertDay);
            p.Plan.Clear();
            p.Deposit(CurrencyTypeGold, p.RecordGold - p.Balance(CurrencyTypeGold));
            p.Level = p.RecordLevel;
            p.Rank = p.RecordRank;
            p.BasicAttrs = (uint[])p.RecordAttrs.Clone();
            p.Push(new rpc.Rpc { index = 18 }.U32(0x02).U64(0).U32(CommonInfoArgs(p)).Str());
            p.Push(AttrsChanged(p));
            return new uint[] { Success, 1 };
        }

        private static uint[] CommonInfoArgs(PlayerState p)
        {
            return new uint[] { Success, p.Level, p.Exp, p.Rank, p.CharId, p.ClothesId, p.FirstTime ? 1u : 0u, p.TutorialFinish ? 1u : 0u };
        }

        /// <summary>Attribute AttrReply 0x02 [errno, 13 basic attributes], pushed after they change.</summary>
        private static rpc.Rpc AttrsChanged(PlayerState p)
        {
            List<uint> args = new List<uint> { Success };
            args.AddRange(p.BasicAttrs);
            return new rpc.Rpc { index = 2 }.U32(0x02).U64(0).U32(args.ToArray()).Str();
        }
    }
}
