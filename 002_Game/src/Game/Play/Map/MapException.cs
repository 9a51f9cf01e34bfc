using System;
using Game.Core.Common;

namespace Game.Play.Map
{
    public class MapException : ExceptionBase
    { 
        public MapException(int no, params object[] args) : base(no , args) {}

        /// <summary>
        /// Each map code takes args[0] as an int day or entry id, except reentrance, which takes no
        /// args.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case ExceptionBase.RPC_ASYNC_OP_TIMEOUT:
                    return "RPC async operation timeout";

                case ExceptionBase.RPC_ASYNC_OP_ERROR:
                    return string.Format("RPC async operation error: {0}", args[0]);

                case ExceptionBase.RPC_COOL_DOWN:
                    return "RPC cooldown is not over";

                case ExceptionBase.RPC_UNKNOWN_ERROR:
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);

                case ExceptionBase.MAP_PROGRESS_NOT_OUTDOOR:
                    // args[0] is the current day number; it is printed in decimal, unlike the hex
                    // unknown-error code.
                    return string.Format("Progress error: today(day {0}) is not outdoor", (int)args[0]);

                case ExceptionBase.MAP_SCHEDULE_NOT_OUTDOOR:
                    return string.Format("Schedule error: next(day {0}) is not outdoor", (int)args[0]);

                case ExceptionBase.MAP_REENTRANCE:
                    return "Reentrance error: can not select entry twice a day";

                case ExceptionBase.MAP_ENTRY_NOT_EXIST:
                    return string.Format("Entry exist error: entry(ID {0}) is not exist", (int)args[0]);

                case ExceptionBase.MAP_ENTRY_LOCKED:
                    return string.Format("Lock status error: entry(ID {0}) is not unlocked yet", (int)args[0]);

                // Codes that are not listed give an empty message and throw no exception.
                default:
                    return string.Empty;
            }
        }
    }
    
}
