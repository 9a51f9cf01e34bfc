/*
 * Requests current balances for chosen currencies. OnExecute expects a CurrencyType array in
 * args[0] and sends each type as a uint under BalanceRequest with this request's Id, which
 * PlayerCurrency matches in its reply handler.
 */
using System.Collections.Generic;

namespace Game.Play.Currency
{
    public sealed class BalanceRpcRequest : CurrencyRpcRequest
    {
        public BalanceRpcRequest(ulong id, float timeout) : base(id, timeout)
        {
        }

        protected override void OnExecute(params object[] args)
        {
            var types = (CurrencyType[])args[0];
            var intargs = new List<uint>();
            for (int i = 0; i < types.Length; ++i)
            {
                intargs.Add((uint)types[i]);
            }
            SendCurrencyServerCmd(CurrencyRpcCmd.BalanceRequest, Id, intargs);
        }
    }
}
