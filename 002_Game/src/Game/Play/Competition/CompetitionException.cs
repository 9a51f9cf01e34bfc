/*
 * Maps each competition error number to its message text; the constructor hands the number and
 * arguments unchanged to the shared exception base. CompetitionRpcReq builds these exceptions from
 * timeouts, async failures and server error numbers.
 */
using Game.Core.Common;

namespace Game.Play.Competition
{
    public class CompetitionException : ExceptionBase
    {
        public CompetitionException(int no, params object[] args) : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch ((CompetitionExceptionNo)no)
            {
                case CompetitionExceptionNo.RpcAsyncOpTimeout:
                    return "RPC async operation timeout";
                case CompetitionExceptionNo.RpcAsyncOpError:
                    return $"RPC async operation error: {args[0]}";
                case CompetitionExceptionNo.RpcCooldownNotOver:
                    return "RPC cooldown is not over";
                case CompetitionExceptionNo.RpcUnknownError:
                    // args[0] must unbox as int; X4 pads to at least four hex digits, so 26 prints
                    // as 0x001A.
                    return $"RPC unknown error: (0x{(int)args[0]:X4})";
                case CompetitionExceptionNo.ScheduleError:
                    return $"schedule error: schedule of day {(int)args[0]} is not matial competition";
                default:
                    return string.Empty;
            }
        }
    }
}
