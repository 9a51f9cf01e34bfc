/*
 * Maps currency error numbers to message text for two sources: local balance checks in
 * PlayerCurrency.Deposit and Withdraw, and RPC failures converted by CurrencyRpcRequest.
 */
using Game.Core.Common;

namespace Game.Play.Currency
{
    public sealed class CurrencyException : ExceptionBase
    {
        public CurrencyException(int no, params object[] args) : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch ((CurrencyExceptionNo)no)
            {
                // The first four cases are thrown locally, before any balance changes.
                case CurrencyExceptionNo.BadDepositAmount:
                    return "Bad deposit amount";
                case CurrencyExceptionNo.BadWithdrawAmount:
                    return "Bad withdraw amount";
                case CurrencyExceptionNo.BalanceWillOverflow:
                    return "Balance will overflow";
                case CurrencyExceptionNo.BalanceWillUnderflow:
                    return "Balance will underflow";
                case CurrencyExceptionNo.RpcAsyncOpTimeout:
                    return "RPC async operation timeout";
                case CurrencyExceptionNo.RpcAsyncOpError:
                    return $"RPC async operation error: {args[0]}";
                case CurrencyExceptionNo.RpcCooldownNotOver:
                    return "RPC cooldown is not over";
                case CurrencyExceptionNo.RpcUnknownError:
                    // args[0] must unbox as int; X4 pads to at least four hex digits, e.g. 255
                    // prints as 0x00FF.
                    return $"RPC unknown error: (0x{(int)args[0]:X4})";
                default:
                    // Unlisted numbers yield an empty message.
                    return string.Empty;
            }
        }
    }
}
