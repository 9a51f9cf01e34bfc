/*
 * Base async operation for currency RPCs, shared by the balance and prepaid requests. Subclasses
 * send their command through SendCurrencyServerCmd with Id. When the reply comes, PlayerCurrency
 * finds the request by that Id and calls Done with the exception derived from the server's error
 * number. Error exposes that exception, or one converted from the base's internal error, such as a
 * timeout.
 */
using System.Collections.Generic;

using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Currency
{
    public class CurrencyRpcRequest : AsyncOpBase
    {
        private CurrencyException _currencyException;

        public CurrencyRpcRequest(ulong id, float timeout) : base(id, timeout)
        {
            _currencyException = null;
        }

        public CurrencyException CurrencyException
        {
            get
            {
                // Conversion runs only while nothing is stored, so an exception passed to Done
                // takes precedence and the converted result is cached.
                if (_currencyException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpException.TIMEOUT:
                            _currencyException = new CurrencyException((int)CurrencyExceptionNo.RpcAsyncOpTimeout);
                            break;
                        default:
                            _currencyException = new CurrencyException((int)CurrencyExceptionNo.RpcAsyncOpError, InternalError.ToString());
                            break;
                    }
                }
                return _currencyException;
            }
        }

        public override ExceptionBase Error
        {
            get { return CurrencyException; }
        }

        public void Done(CurrencyException currencyException)
        {
            _currencyException = currencyException;
            // Null tells the base there was no internal error; success is signalled by a null
            // stored exception.
            base.Done(null);
        }

        public static CurrencyException ToCurrencyException(CurrencyRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case CurrencyRpcErrno.Success:
                    return null;
                case CurrencyRpcErrno.CooldownNotOver:
                    return new CurrencyException((int)CurrencyExceptionNo.RpcCooldownNotOver);
                default:
                    return new CurrencyException((int)CurrencyExceptionNo.RpcUnknownError, errno);
            }
        }

        protected static void SendCurrencyServerCmd(CurrencyRpcCmd cmd, ulong id, List<uint> intargs)
        {
			SolbeNix.ServerRpc.PlayerCurrencyServerCmd((uint)cmd, id, intargs);
        }
    }
}
