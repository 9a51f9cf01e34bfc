/*
 * Error type for channel RPCs. It turns its numeric code into a message, inserting args[0] for the
 * codes whose text carries a detail.
 */
using Game.Core.Common;
using System;

namespace Game.Play.Channel {

    public sealed class ChannelRpcException : ExceptionBase {

        internal const Int32 ERRNO_TIMEOUT = 16;
        internal const Int32 ERRNO_OPERATION_ERROR = 17;
        internal const Int32 ERRNO_COOLDOWN_NOT_OVER = 32;
        internal const Int32 ERRNO_UNKNOWN_ERROR = 33;
        internal const Int32 ERRNO_JSON_DECODE_ERROR = 34;
        internal const Int32 ERRNO_CHANNEL_UNENTERABLE = 49;
        internal const Int32 ERRNO_CHANNEL_ALL_FULL = 50;

        public ChannelRpcException(int no, params Object[] args)
            : base(no, args) {
        }

        protected override String ToMessage(int no, params Object[] args) {
            switch(no) {
                case ERRNO_TIMEOUT:
                    return "RPC operation timeout";
                case ERRNO_OPERATION_ERROR:
                    // Codes 17, 33 and 34 read args[0], so they must be constructed with at least
                    // one argument.
                    return string.Format("RPC operation error: {0}", args[0]);
                case ERRNO_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case ERRNO_UNKNOWN_ERROR:
                    // The X4 format needs an integer argument; code 33 with the value 255 prints
                    // "RPC unknown error: (0x00FF)".
                    return string.Format("RPC unknown error: (0x{0:X4})", args[0]);
                case ERRNO_JSON_DECODE_ERROR:
                    return string.Format("RPC json decode error: {0}", args[0]);
                case ERRNO_CHANNEL_UNENTERABLE:
                    return "RPC channel unenterable";
                case ERRNO_CHANNEL_ALL_FULL:
                    return "RPC channel all full";
                default:
                    // Any code not listed here produces an empty message.
                    return String.Empty;
            }
        }
    }
}
