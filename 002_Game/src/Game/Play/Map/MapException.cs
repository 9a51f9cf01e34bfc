/*
 * Maps map RPC error numbers to message text. Several messages embed args[0] as a day number or an
 * entry id.
 */
using System;
using Game.Core.Common;

namespace Game.Play.Map
{
    public class MapException : ExceptionBase
    { 
        public MapException(int no, params object[] args) : base(no , args) {}

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case MapExceptionNo.RPC_ASYNC_OP_TIMEOUT:
                    return "RPC async operation timeout";

                case MapExceptionNo.RPC_ASYNC_OP_ERROR:
                    return string.Format("RPC async operation error: {0}", args[0]);

                case MapExceptionNo.RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";

                case MapExceptionNo.RPC_UNKNOWN_ERROR:
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);

                case MapExceptionNo.RPC_PROGRESS_ERROR:
                    // For the progress and schedule errors args[0] is the day, so 3 gives
                    // "Progress error: today(day 3) is not outdoor".
                    return string.Format("Progress error: today(day {0}) is not outdoor", (int)args[0]);

                case MapExceptionNo.RPC_SCHEDULE_ERROR:
                    return string.Format("Schedule error: next(day {0}) is not outdoor", (int)args[0]);

                case MapExceptionNo.RPC_REENTRANCE_ERROR:
                    return "Reentrance error: can not select entry twice a day";

                case MapExceptionNo.RPC_ENTRYEXIST_ERROR:
                    // For the entry errors args[0] is the entry id, so 7 gives "Entry exist error:
                    // entry(ID 7) is not exist".
                    return string.Format("Entry exist error: entry(ID {0}) is not exist", (int)args[0]);

                case MapExceptionNo.RPC_LOCKSTATUS_ERROR:
                    return string.Format("Lock status error: entry(ID {0}) is not unlocked yet", (int)args[0]);

                // Numbers not listed above give an empty message.
                default:
                    return string.Empty;
            }
        }
    }
    
}
