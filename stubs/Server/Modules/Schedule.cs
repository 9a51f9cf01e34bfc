// Stand-in for the game's server: the Schedule module (index 51), the day, the week's plan, the schedule quota and schedule tickets.
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The plan: schedule id by day.</summary>
        public Dictionary<uint, uint> Plan = new Dictionary<uint, uint>();
        public uint ForcedScheduleId = 0;
        public uint ScheduledDay = 0;
        public uint UseItemId = 0;
        /// <summary>Setting a plan takes one quota while the quota is in force; quota is bought with gems.</summary>
        public bool EnableQuota = true;
        public uint ScheduleQuota = 1;
        public uint AddQuotaTimes = 0;
        /// <summary>Seconds until the quota is reset.</summary>
        public ulong QuotaResetSeconds = 3600;
        /// <summary>Gems for each quota bought, by earlier purchases (ScheduleFee); the last price repeats.</summary>
        public long[] QuotaPrices = { 150, 300, 600, 1200 };
        /// <summary>Gems for a schedule ticket (ScheduleFee): AdvancedSchedule 10101, PremiumSchedule 10102.</summary>
        public Dictionary<uint, long> ScheduleTicketPrices = new Dictionary<uint, long> { { 10101, 30 }, { 10102, 60 } };
        /// <summary>Gold, level, rank and the 13 basic attributes when the week's plan was set; its day is ScheduledDay.</summary>
        public long WeekGold = 0;
        public uint WeekLevel = 1;
        public uint WeekRank = 1;
        public uint[] WeekAttrs = new uint[13];

        /// <summary>Moves the day and pushes the schedule module's day reply, which is how the client's day moves.</summary>
        public void SetDay(uint day)
        {
            Day = day;
            Push(PlayerModules.DayChanged(day));
        }
    }

    public static partial class PlayerModules
    {
        private const uint ScheduleItemNotEnough = 0x13;
        private const uint ScheduleMoneyNotEnough = 0x14;
        private const uint ScheduleBackpackIsFull = 0x16;
        private const uint ScheduleOutOfQuota = 0x24;
        private const uint ScheduleFormatError = 0x25;
        private const uint ScheduleMoneyError = 0x26;
        private const uint ScheduleWrongItemId = 0x27;
        /// <summary>CurrencyType of gems and gold.</summary>
        private const uint CurrencyTypeGem = 1;
        private const uint CurrencyTypeGold = 2;
        private const int BackpackElseItem = 3;

        // Schedule: DayReq 0x01 -> 0x02 [errno, day];
        // ScheduleReq 0x05 -> 0x06 [errno, forcedId, scheduledDay, useItemId] ["[day, scheduleId, ...]"];
        // SetScheduleReq 0x11 [18 days after today, useGem, useItemId] -> 0x12 [errno], takes a quota and the ticket;
        // AddQuotaReq 0x21 [gems] -> 0x22 [errno, quota, addQuotaTimes], at the price of the next quota;
        // QuotaReq 0x31 -> 0x32 [errno, quota, addQuotaTimes, enableQuota] ["seconds to reset"];
        // ScheduleEndReq 0x41 -> 0x42 [errno]: records the week (as it was when planned) for the weekly report and the
        // revert, which it permits; on the final day the round ends in the finale;
        // BuyScheduleItemReq 0x51 [itemId, gems] -> 0x52 [errno, itemId], the ticket goes to the ElseItem backpack.
        private static rpc.Rpc Schedule(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success, p.Day).Str();
                case 0x05:
                    string plan = string.Join(",", p.Plan.OrderBy(d => d.Key).Select(d => d.Key + "," + d.Value));
                    return Reply(req, 0x06).U32(Success, p.ForcedScheduleId, p.ScheduledDay, p.UseItemId).Str("[" + plan + "]");
                case 0x11:
                    return Reply(req, 0x12).U32(SetSchedule(p, req.Ints)).Str();
                case 0x21:
                    return Reply(req, 0x22).U32(AddQuota(p, req.Ints)).Str();
                case 0x31:
                    return Reply(req, 0x32).U32(Success, p.ScheduleQuota, p.AddQuotaTimes, p.EnableQuota ? 1u : 0u)
                        .Str(p.QuotaResetSeconds.ToString());
                case 0x41:
                    p.RecordGold = p.WeekGold;
                    p.RecordLevel = p.WeekLevel;
                    p.RecordRank = p.WeekRank;
                    p.RecordAttrs = p.WeekAttrs;
                    p.RevertDay = p.ScheduledDay;
                    p.RevertPermit = true;
                    if (p.Day >= PlayerState.FinalDay)
                    {
                        EnterFinale(p);
                    }
                    return Reply(req, 0x42).U32(Success).Str();
                case 0x51:
                    return Reply(req, 0x52).U32(BuyScheduleTicket(p, req.Ints)).Str();
                default:
                    return null;
            }
        }

        private static uint SetSchedule(PlayerState p, List<uint> args)
        {
            if (args.Count != 20)
            {
                return ScheduleFormatError;
            }
            if (p.EnableQuota && p.ScheduleQuota == 0)
            {
                return ScheduleOutOfQuota;
            }
            uint useItemId = args[19];
            if (useItemId != 0 && !TakeElseItem(p, useItemId, 1))
            {
                return ScheduleItemNotEnough;
            }
            for (int i = 0; i < 18; i++)
            {
                if (args[i] != 0)
                {
                    p.Plan[p.Day + 1 + (uint)i] = args[i];
                }
            }
            if (p.EnableQuota)
            {
                p.ScheduleQuota--;
            }
            p.ForcedScheduleId = 0;
            p.ScheduledDay = p.Day;
            p.UseItemId = useItemId;
            p.WeekGold = p.Balance(CurrencyTypeGold);
            p.WeekLevel = p.Level;
            p.WeekRank = p.Rank;
            p.WeekAttrs = (uint[])p.BasicAttrs.Clone();
            return Success;
        }

        private static uint[] AddQuota(PlayerState p, List<uint> args)
        {
            long price = p.QuotaPrices[System.Math.Min(p.AddQuotaTimes, p.QuotaPrices.Length - 1)];
            if (args.Count < 1 || args[0] != price)
            {
                return new uint[] { ScheduleMoneyError };
            }
            if (!p.Withdraw(CurrencyTypeGem, price))
            {
                return new uint[] { ScheduleMoneyNotEnough };
            }
            p.ScheduleQuota++;
            p.AddQuotaTimes++;
            return new uint[] { Success, p.ScheduleQuota, p.AddQuotaTimes };
        }

        private static uint[] BuyScheduleTicket(PlayerState p, List<uint> args)
        {
            long price;
            if (args.Count < 2 || !p.ScheduleTicketPrices.TryGetValue(args[0], out price))
            {
                return new uint[] { ScheduleWrongItemId };
            }
            if (args[1] != price)
            {
                return new uint[] { ScheduleMoneyError };
            }
            if (p.Balance(CurrencyTypeGem) < price)
            {
                return new uint[] { ScheduleMoneyNotEnough };
            }
            if (!GiveElseItem(p, args[0], 1))
            {
                return new uint[] { ScheduleBackpackIsFull };
            }
            p.Withdraw(CurrencyTypeGem, price);
            return new uint[] { Success, args[0] };
        }

        /// <summary>Adds to the stack of the item in the ElseItem backpack, or to a free slot; false when it is full.</summary>
        private static bool GiveElseItem(PlayerState p, uint iid, uint amount)
        {
            KeyValuePair<int, BackpackItem> stack = p.BackpackItems[BackpackElseItem - 1].FirstOrDefault(s => s.Value.Iid == iid);
            int slot = stack.Key;
            if (stack.Value != null)
            {
                stack.Value.Amount += amount;
            }
            else
            {
                slot = p.GiveItem(BackpackElseItem, new BackpackItem { Iid = iid, Amount = amount });
                if (slot == 0)
                {
                    return false;
                }
            }
            p.Push(ElseItemChanged(p, slot));
            return true;
        }

        /// <summary>Takes from the stack of the item in the ElseItem backpack; false when it holds too few.</summary>
        private static bool TakeElseItem(PlayerState p, uint iid, uint amount)
        {
            Dictionary<int, BackpackItem> items = p.BackpackItems[BackpackElseItem - 1];
            KeyValuePair<int, BackpackItem> stack = items.FirstOrDefault(s => s.Value.Iid == iid);
            if (stack.Value == null || stack.Value.Amount < amount)
            {
                return false;
            }
            stack.Value.Amount -= amount;
            if (stack.Value.Amount == 0)
            {
                items.Remove(stack.Key);
            }
            p.Push(ElseItemChanged(p, stack.Key));
            return true;
        }

        /// <summary>Schedule DayReply 0x02 [errno, day], pushed when the day moves.</summary>
        public static rpc.Rpc DayChanged(uint day)
        {
            return new rpc.Rpc { index = 52 }.U32(0x02).U64(0).U32(Success, day).Str();
        }

        // Backpack BackpackChange 0x91 with the one ElseItem row.
        private static rpc.Rpc ElseItemChanged(PlayerState p, int slot)
        {
            BackpackItem item;
            p.BackpackItems[BackpackElseItem - 1].TryGetValue(slot, out item);
            return BackpackChange(BackpackElseItem, new List<string> { ItemRow(p, BackpackElseItem, slot, item) });
        }
    }
}
