/*
 * Holds the client's per-currency balances and prepaid flags and keeps them in step with the
 * server. Deposit and Withdraw check per-call and balance limits locally and throw
 * CurrencyException before changing anything, and the Send methods issue managed RPC requests.
 * OnClientCmdReceived routes server replies and notifications to handlers that overwrite, adjust
 * or flag values. Balances are written only through the private indexer, which clamps at zero and
 * raises BALANCE_CHANGED only on a real change; prepaid flags are written to their dictionary
 * directly.
 */
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Async;
using TitanUtil;

namespace Game.Play.Currency
{
    public sealed class PlayerCurrency
    {
        public PlayerCurrency()
        {
            _currencies = new Dictionary<CurrencyType, long>();
            _prepaidFlags = new Dictionary<CurrencyType, bool>();
            Event = new EventDispatcher<CurrencyEvent>();
        }

        public EventDispatcher<CurrencyEvent> Event
        {
            get;
            private set;
        }

        /// <summary>
        /// Absent currencies read as 0. The setter clamps negatives to 0 and dispatches only when
        /// the value differs: with 50 stored, setting -5 stores 0 and reports Delta -50.
        /// </summary>
        private long this[CurrencyType type]
        {
            get
            {
                return _currencies.ContainsKey(type) ? _currencies[type] : 0;
            }
            set
            {
                value = (value >= 0 ? value : 0);
                var oldValue = _currencies.ContainsKey(type) ? _currencies[type] : 0;
                if (oldValue != value)
                {
                    _currencies[type] = value;
                    var eventArgs = new BalanceChangedEventArgs();
                    eventArgs.Type = type;
                    eventArgs.Delta = value - oldValue;
                    Event.Dispatch(CurrencyEventType.BALANCE_CHANGED, new CurrencyEvent(eventArgs));
                }
            }
        }

        /// <summary>
        /// Per-call deposit limit; types not listed return 0, so any positive deposit of them is
        /// rejected.
        /// </summary>
        public static long GetMaxDeposit(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Gem:
                    return 10000;
                case CurrencyType.Gold:
                    return 1000000;
                case CurrencyType.FPoint:
                    return 1000000;
                default:
                    return 0;
            }
        }

        public static long GetMaxWithdraw(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Gem:
                    return 10000;
                case CurrencyType.Gold:
                    return 1000000;
                case CurrencyType.FPoint:
                    return 1000000;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Upper bound checked only by Deposit; server replies and notifications can set balances
        /// above it.
        /// </summary>
        public static long GetMaxBalance(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Gem:
                    return 999999;
                case CurrencyType.Gold:
                    return 99999999;
                case CurrencyType.FPoint:
                    return 99999999;
                default:
                    return 0;
            }
        }

        public long Balance(CurrencyType type)
        {
            return this[type];
        }

        public void Deposit(CurrencyType type, long amount)
        {
            if (amount < 0 || amount > GetMaxDeposit(type))
            {
                throw new CurrencyException((int)CurrencyExceptionNo.BadDepositAmount);
            }

            // Example: Gold at 99,500,000 plus 600,000 gives 100,100,000, above 99,999,999, so
            // BalanceWillOverflow is thrown and nothing changes.
            var balance = this[type] + amount;
            if (balance > GetMaxBalance(type))
            {
                throw new CurrencyException((int)CurrencyExceptionNo.BalanceWillOverflow);
            }
            // Only the local copy changes here; no request is sent to the server.
            this[type] = balance;
        }

        public void Withdraw(CurrencyType type, long amount)
        {
            if (amount < 0 || amount > GetMaxWithdraw(type))
            {
                throw new CurrencyException((int)CurrencyExceptionNo.BadWithdrawAmount);
            }

            // Example: 30 Gem minus 50 gives -20, so BalanceWillUnderflow is thrown and the
            // indexer's clamp is never reached.
            var balance = this[type] - amount;
            if (balance < 0)
            {
                throw new CurrencyException((int)CurrencyExceptionNo.BalanceWillUnderflow);
            }
            this[type] = balance;
        }

        public bool IsPrepaid(CurrencyType type)
        {
            return _prepaidFlags.ContainsKey(type) ? _prepaidFlags[type] : false;
        }

        /// <summary>
        /// Send an asynchronous rpc request, which requests the current balance of specified currencies,
        /// the completion of the rpc request indicates that the discrepancy
        /// of balances between local and remote is corrected. :)
        /// </summary>
        public BalanceRpcRequest SendBalanceRpcRequest(params CurrencyType[] types)
        {
            // Execute runs only if the freshly created request reports no error; the request is
            // returned either way.
            var request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BalanceRpcRequest>(7f);

            if (request.Error == null)
            {
                request.Execute(types);
            }

            return request;
        }

        /// <summary>
        /// Send an asynchronous rpc request, which requests the current prepaid flags of specified currencies,
        /// the completion of the rpc request indicates that the discrepancy
        /// of prepaid flags between local and remote is corrected. :)
        /// </summary>
        public PrepaidRpcRequest SendPrepaidRpcRequest(params CurrencyType[] types)
        {
            var request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<PrepaidRpcRequest>(7f);

            if (request.Error == null)
            {
                request.Execute(types);
            }

            return request;
        }

        /// <summary>
        /// cmd picks the handler, and each handler reads its values from intargs by position.
        /// </summary>
        public void OnClientCmdReceived(CurrencyRpcCmd cmd, ulong id, List<long> intargs)
        {
            switch (cmd)
            {
                case CurrencyRpcCmd.BalanceReply:
                    HandleBalanceReply(id, intargs);
                    break;
                case CurrencyRpcCmd.PrepaidReply:
                    HandlePrepaidReply(id, intargs);
                    break;
                case CurrencyRpcCmd.NotifyChanged:
                    HandleNotifyChanged(id, intargs);
                    break;
                case CurrencyRpcCmd.NotifySynced:
                    HandleNotifySynced(id, intargs);
                    break;
                case CurrencyRpcCmd.NotifyPrepaid:
                    HandleNotifyPrepaid(id, intargs);
                    break;
                default:
                    Log.Warn("Unknown cmd '{0}' received", cmd);
                    break;
            }
        }

        private void HandleBalanceReply(ulong id, List<long> intargs)
        {
            // A reply whose id has no pending request is dropped entirely, balances included.
            var request = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<BalanceRpcRequest>(id);
            if (request == null)
            {
                return;
            }

            var errno = (CurrencyRpcErrno)intargs[0];
            if (errno == CurrencyRpcErrno.Success)
            {
                // After the error number, the list holds type, value pairs: [0, 1, 500] sets
                // currency 1 to 500 through the indexer, raising one event per changed balance.
                var argCount = intargs.Count;
                for (int i = 1; i < argCount; i += 2)
                {
                    var type = (CurrencyType)intargs[i];
                    var balance = (long)intargs[i + 1];
                    this[type] = balance;
                }
            }

            // Done runs for every error number; only Success leaves the stored exception null.
            request.Done(CurrencyRpcRequest.ToCurrencyException(errno));
        }

        private void HandlePrepaidReply(ulong id, List<long> intargs)
        {
            var request = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<PrepaidRpcRequest>(id);
            if (request == null)
            {
                return;
            }

            var errno = (CurrencyRpcErrno)intargs[0];
            if (errno == CurrencyRpcErrno.Success)
            {
                var argCount = intargs.Count;
                for (int i = 1; i < argCount; i += 2)
                {
                    var type = (CurrencyType)intargs[i];
                    // Same pair layout as balances, and any nonzero value means true. Flags are
                    // written without dispatching PREPAID.
                    var flag = System.Convert.ToBoolean(intargs[i + 1]);
                    _prepaidFlags[type] = flag;
                }
            }

            request.Done(CurrencyRpcRequest.ToCurrencyException(errno));
        }

        private void HandleNotifyChanged(ulong id, List<long> intargs)
        {
            var type = (CurrencyType)intargs[0];
            var delta = (long)intargs[1];
            // Delta is added with no limit check; the indexer clamps at zero, so 10 with delta -25
            // stores 0 and reports Delta -10.
            this[type] = this[type] + delta;
        }

        private void HandleNotifySynced(ulong id, List<long> intargs)
        {
            var type = (CurrencyType)intargs[0];
            var balance = (long)intargs[1];
            // Replaces the balance outright; the event's Delta is the difference from the previous
            // local value.
            this[type] = balance;
        }

        private void HandleNotifyPrepaid(ulong id, List<long> intargs)
        {
            var type = (CurrencyType)intargs[0];
            var prepaid = System.Convert.ToBoolean(intargs[1]);
            // Only a false-to-true change raises PREPAID; a false notification never clears a
            // flag.
            if (prepaid && !IsPrepaid(type))
            {
                _prepaidFlags[type] = true;
                var eventArgs = new PrepaidEventArgs();
                eventArgs.Type = type;
                Event.Dispatch(CurrencyEventType.PREPAID, new CurrencyEvent(eventArgs));
            }
            // else ignore
        }

        /// <summary>
        /// A missing key means balance 0; stored values are never negative because the indexer
        /// clamps them.
        /// </summary>
        private Dictionary<CurrencyType, long> _currencies;

        /// <summary>
        /// A missing key means not prepaid.
        /// </summary>
        private Dictionary<CurrencyType, bool> _prepaidFlags;
    }
}
