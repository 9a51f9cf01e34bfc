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
            /// <summary>The request as it came, for the modules whose slots differ.</summary>
            public rpc.Rpc Rpc;
        }

        private delegate rpc.Rpc Handler(PlayerState player, Request req);

        private static readonly Dictionary<uint, Handler> Handlers = new Dictionary<uint, Handler>
        {
            { 1, Attribute },
            { 3, Avg },
            { 5, Backpack },
            { 7, Battle },
            { 9, Channel },
            { 11, Chat },
            { 13, Clothes },
            { 15, CharCards },
            { 17, CommonInfo },
            { 19, Competition },
            { 21, Currency },
            { 23, Edu },
            { 25, Energy },
            { 27, Finale },
            { 29, Friend },
            { 31, Gm },
            { 33, Interaction },
            { 35, LoginBonus },
            { 37, Mail },
            { 39, Map },
            { 41, Mission },
            { 43, Naming },
            { 45, Ownership },
            { 47, Progress },
            { 49, Session },
            { 51, Schedule },
            { 53, ShareInfo },
            { 55, Event },
            { 57, Achievement },
            { 59, Shop },
            { 61, Statistic },
            { 62, TokenSystem },
            { 64, Vip },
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
                Rpc = r,
            };
            return handler(player, req);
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

        // Progress: ProgressReq 0x01 -> ProgressRply 0x02 [errno, phase].
        private static rpc.Rpc Progress(PlayerState p, Request req)
        {
            return req.Cmd == 0x01 ? Reply(req, 0x02).U32(Success, p.Phase).Str() : null;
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
