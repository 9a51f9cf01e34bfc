// Stand-in for the game's server: the player's data and the RPC modules, one small handler per module index.
using System;
using System.Collections.Generic;
using System.Text;

namespace Server
{
    /// <summary>The plain data of a new player, kept per connection.</summary>
    public sealed partial class PlayerState
    {
        public string Name = string.Empty;
        public uint Level = 1;
        public uint Exp = 0;
        public uint Rank = 1;
        public uint CharId = 0;
        public uint ClothesId = 0;
        public bool FirstTime = true;
        public bool TutorialFinish = false;
        /// <summary>Balance by CurrencyType (1 Gem, 2 Gold, 3 FPoint); missing is 0.</summary>
        public Dictionary<uint, long> Balances = new Dictionary<uint, long>();
        /// <summary>The 13 basic attributes, BasicAttrType 1 (Strength) to 13 (Fatigue).</summary>
        public uint[] BasicAttrs = new uint[13];
        /// <summary>Capacity of each backpack, BackpackType 1 (Equipment), 2 (BattleAid), 3 (ElseItem).</summary>
        public int[] BackpackCapacities = { 20, 20, 20 };
        /// <summary>ProgressPhase: 1 is Home.</summary>
        public uint Phase = 1;
        public uint Day = 1;

        private readonly List<rpc.Rpc> _pushes = new List<rpc.Rpc>();

        /// <summary>Queues an unsolicited RPC, sent right after the reply being made.</summary>
        public void Push(rpc.Rpc r)
        {
            lock (_pushes)
            {
                _pushes.Add(r);
            }
        }

        public List<rpc.Rpc> TakePushes()
        {
            lock (_pushes)
            {
                List<rpc.Rpc> pushes = new List<rpc.Rpc>(_pushes);
                _pushes.Clear();
                return pushes;
            }
        }
    }

    /// <summary>
    /// Answers a request by its module index. A request holds uint32[0] = cmd, uint64[0] = request
    /// id, uint32[1] = the ints and string[0] = the strings; the reply goes to index + 1 with the
    /// cmd the client's handler switches on, the id echoed and the errno first in the ints.
    /// </summary>
    public static partial class PlayerModules
    {
        private const uint Success = 0;
        /// <summary>What a new character wears; the design tables are the client's.</summary>
        public const uint DefaultClothesId = 1;

        private sealed class Request
        {
            public uint Index;
            public uint Cmd;
            public ulong Id;
            public List<uint> Ints;
            public List<byte[]> Strings;
        }

        private delegate rpc.Rpc Handler(PlayerState player, Request req);

        private static readonly Dictionary<uint, Handler> Handlers = new Dictionary<uint, Handler>
        {
            { 1, Attribute },
            { 5, Backpack },
            { 17, CommonInfo },
            { 21, Currency },
            { 29, Friend },
            { 43, Naming },
            { 47, Progress },
            { 49, Session },
            { 51, Schedule },
            { 61, Statistic },
        };

        /// <summary>The reply, or null when the request gets none.</summary>
        public static rpc.Rpc Answer(PlayerState player, rpc.Rpc r)
        {
            Handler handler;
            if (!Handlers.TryGetValue(r.index, out handler))
            {
                Console.Error.WriteLine("GameServer: no module for rpc index {0}", r.index);
                return null;
            }
            Request req = new Request
            {
                Index = r.index,
                Cmd = r.uint32.Count > 0 ? r.uint32[0].args[0] : 0,
                Id = r.uint64.Count > 0 ? r.uint64[0].args[0] : 0,
                Ints = r.uint32.Count > 1 ? r.uint32[1].args : new List<uint>(),
                Strings = r.@string.Count > 0 ? r.@string[0].args : new List<byte[]>(),
            };
            rpc.Rpc reply = handler(player, req);
            if (reply == null && handler != Statistic)
            {
                Console.Error.WriteLine("GameServer: rpc index {0} cmd 0x{1:x} not answered", r.index, req.Cmd);
            }
            return reply;
        }

        /// <summary>Session NotifySessionEstablished, pushed after a good login.</summary>
        public static rpc.Rpc SessionEstablished()
        {
            return new rpc.Rpc { index = 50 }.U32(0x01).U64(0).U32();
        }

        private static rpc.Rpc Reply(Request req, uint cmd)
        {
            return new rpc.Rpc { index = req.Index + 1 }.U32(cmd).U64(req.Id);
        }

        // Session: HeartbeatRequest 0x10 -> HeartbeatReply 0x11.
        private static rpc.Rpc Session(PlayerState p, Request req)
        {
            return req.Cmd == 0x10 ? Reply(req, 0x11).U32() : null;
        }

        // Naming: RetrieveRequest 0x01 -> 0x02 [errno] [UTF-8 name]; SubmitRequest 0x10 [name] -> 0x11 [errno].
        private static rpc.Rpc Naming(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success).Bytes(Encoding.UTF8.GetBytes(p.Name));
                case 0x10:
                    p.Name = Encoding.UTF8.GetString(req.Strings[0]);
                    return Reply(req, 0x11).U32(Success).Bytes();
                default:
                    return null;
            }
        }

        // CommonInfo: CommonInfoReq 0x01 -> 0x02 [errno, level, exp, rank, charId, clothesId, firstTime, tutorialFinish];
        // SetNewCharacterReq 0x03 [charId] -> 0x04 [errno, charId, clothesId].
        private static rpc.Rpc CommonInfo(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success, p.Level, p.Exp, p.Rank, p.CharId, p.ClothesId,
                        p.FirstTime ? 1u : 0u, p.TutorialFinish ? 1u : 0u).Str();
                case 0x03:
                    p.CharId = req.Ints[0];
                    p.ClothesId = DefaultClothesId;
                    p.FirstTime = false;
                    return Reply(req, 0x04).U32(Success, p.CharId, p.ClothesId).Str();
                default:
                    return null;
            }
        }

        // Currency: BalanceRequest 0x01 [types] -> 0x02 [errno, type, balance, ...];
        // PrepaidRequest 0x03 [types] -> 0x04 [errno, type, prepaid, ...] (never prepaid).
        private static rpc.Rpc Currency(PlayerState p, Request req)
        {
            if (req.Cmd != 0x01 && req.Cmd != 0x03)
            {
                return null;
            }
            List<long> args = new List<long> { Success };
            foreach (uint type in req.Ints)
            {
                long balance;
                p.Balances.TryGetValue(type, out balance);
                args.Add(type);
                args.Add(req.Cmd == 0x01 ? balance : 0);
            }
            return Reply(req, req.Cmd + 1).S64(args.ToArray());
        }

        // Attribute: AttrRequire 0x01 -> AttrReply 0x02 [errno, 13 basic attributes].
        private static rpc.Rpc Attribute(PlayerState p, Request req)
        {
            if (req.Cmd != 0x01)
            {
                return null;
            }
            List<uint> args = new List<uint> { Success };
            args.AddRange(p.BasicAttrs);
            return Reply(req, 0x02).U32(args.ToArray()).Str();
        }

        // Backpack: BackpackReq 0x51 -> BackpackRply 0x52 [errno, isEnd] [JSON list by BackpackType:
        // {"1": capacity, "3": item rows, "4": carries}].
        private static rpc.Rpc Backpack(PlayerState p, Request req)
        {
            if (req.Cmd != 0x51)
            {
                return null;
            }
            List<string> stashes = new List<string>();
            foreach (int capacity in p.BackpackCapacities)
            {
                stashes.Add(string.Format("{{\"1\":{0},\"3\":[],\"4\":{{}}}}", capacity));
            }
            return Reply(req, 0x52).U32(Success, 1).Str("[" + string.Join(",", stashes) + "]");
        }

        // Progress: ProgressReq 0x01 -> ProgressRply 0x02 [errno, phase].
        private static rpc.Rpc Progress(PlayerState p, Request req)
        {
            return req.Cmd == 0x01 ? Reply(req, 0x02).U32(Success, p.Phase).Str() : null;
        }

        // Schedule: DayReq 0x01 -> DayReply 0x02 [errno, day];
        // ScheduleReq 0x05 -> ScheduleRply 0x06 [errno, forcedId, scheduledDay, useItemId] ["[day, scheduleId, ...]"].
        private static rpc.Rpc Schedule(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).U32(Success, p.Day).Str();
                case 0x05:
                    return Reply(req, 0x06).U32(Success, 0, 0, 0).Str("[]");
                default:
                    return null;
            }
        }

        // Friend: LoginSetAssistReq 0x15 -> LoginSetAssistRply 0x16 [errno] [assist friend JSON, "[]" for none].
        private static rpc.Rpc Friend(PlayerState p, Request req)
        {
            return req.Cmd == 0x15 ? Reply(req, 0x16).U32(Success).Bytes(Encoding.UTF8.GetBytes("[]")) : null;
        }

        // Statistic: AdLogReq 0x01 gets no reply.
        private static rpc.Rpc Statistic(PlayerState p, Request req)
        {
            return null;
        }
    }

    /// <summary>
    /// Each call appends one slot to the list of its type, as the client's RpcUtil pushes do.
    /// Strings go as ASCII (the client's push_string), bytes as they are.
    /// </summary>
    internal static class Slots
    {
        public static rpc.Rpc U32(this rpc.Rpc r, params uint[] args)
        {
            rpc.Rpc.UInt32 slot = new rpc.Rpc.UInt32();
            slot.args.AddRange(args);
            r.uint32.Add(slot);
            return r;
        }

        public static rpc.Rpc U64(this rpc.Rpc r, params ulong[] args)
        {
            rpc.Rpc.UInt64 slot = new rpc.Rpc.UInt64();
            slot.args.AddRange(args);
            r.uint64.Add(slot);
            return r;
        }

        public static rpc.Rpc S64(this rpc.Rpc r, params long[] args)
        {
            rpc.Rpc.SInt64 slot = new rpc.Rpc.SInt64();
            slot.args.AddRange(args);
            r.sint64.Add(slot);
            return r;
        }

        public static rpc.Rpc Str(this rpc.Rpc r, params string[] args)
        {
            rpc.Rpc.String slot = new rpc.Rpc.String();
            foreach (string s in args)
            {
                slot.args.Add(Encoding.ASCII.GetBytes(s));
            }
            r.@string.Add(slot);
            return r;
        }

        public static rpc.Rpc Bytes(this rpc.Rpc r, params byte[][] args)
        {
            rpc.Rpc.String slot = new rpc.Rpc.String();
            slot.args.AddRange(args);
            r.@string.Add(slot);
            return r;
        }
    }
}
