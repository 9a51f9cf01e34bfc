/*
 * Requests current prepaid flags for chosen currencies. OnExecute expects a CurrencyType array in
 * args[0] and sends each type as a uint under PrepaidRequest with this request's Id.
 */
using System.Collections.Generic;

namespace Game.Play.Currency
{
    public sealed class PrepaidRpcRequest : CurrencyRpcRequest
    {
        public PrepaidRpcRequest(ulong id, float timeout) : base(id, timeout)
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
            SendCurrencyServerCmd(CurrencyRpcCmd.PrepaidRequest, Id, intargs);
        }
    }
}
