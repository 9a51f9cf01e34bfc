/*
 * Backpack RPC exception whose message text is chosen by its exception number, with the
 * constructor arguments filling the placeholders.
 */
using Game.Core.Common;
using System;

namespace Game.Play.Backpack
{
    public sealed class BackpackRpcException : ExceptionBase
    {
        public BackpackRpcException(int no, params object[] args) : base(no, args) { }

        /// <summary>
        /// Only the async-error, unknown-error and decode-error cases read args[0]. For unknown
        /// errors it prints as at least four hex digits, so code 37 becomes 0x0025, and unmatched
        /// numbers give an empty message.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case BackpackRpcExceptionNo.RPC_ASYNC_OP_TIMEOUT:
                    return "RPC operation timeout";
                case BackpackRpcExceptionNo.RPC_ASYNC_OP_ERROR:
                    return String.Format("RPC operation error: {0}", args[0]);
                case BackpackRpcExceptionNo.RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case BackpackRpcExceptionNo.RPC_UNKNOWN_ERROR:
                    return String.Format("RPC unknown error: (0x{0:X4})", args[0]);
                case BackpackRpcExceptionNo.RPC_DECODE_ERROR:
                    return String.Format("RPC json decode error: {0}", args[0]);
                case BackpackRpcExceptionNo.RPC_REFINE_INVALIDE_FEEDS:
                    return "RPC include not feedable item";
                default:
                    return string.Empty;
            }
        }
    }
}
