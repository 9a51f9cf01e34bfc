// Stand-in for the game's server: the Currency module (index 21), the balances and the pushes that tell the client of a change.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        public long Balance(uint type)
        {
            long balance;
            Balances.TryGetValue(type, out balance);
            return balance;
        }

        /// <summary>Takes amount of a currency and pushes the change; false, and nothing taken, when the balance is short.</summary>
        public bool Withdraw(uint type, long amount)
        {
            if (Balance(type) < amount)
            {
                return false;
            }
            Change(type, -amount);
            return true;
        }

        /// <summary>Adds amount of a currency and pushes the change.</summary>
        public void Deposit(uint type, long amount)
        {
            Change(type, amount);
        }

        private void Change(uint type, long delta)
        {
            Balances[type] = Balance(type) + delta;
            Push(PlayerModules.BalanceChanged(type, delta));
        }
    }

    public static partial class PlayerModules
    {
        /// <summary>Currency NotifyChanged 16 [type, delta], pushed after a balance changes.</summary>
        public static rpc.Rpc BalanceChanged(uint type, long delta)
        {
            return new rpc.Rpc { index = 22 }.U32(16).U64(0).S64(type, delta);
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
                args.Add(type);
                args.Add(req.Cmd == 0x01 ? p.Balance(type) : 0);
            }
            return Reply(req, req.Cmd + 1).S64(args.ToArray());
        }
    }
}
