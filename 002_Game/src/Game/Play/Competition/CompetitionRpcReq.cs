/*
 * Wraps one competition server command as a managed async operation and turns each kind of failure
 * into a CompetitionException. Execute sends the command with this operation's Id. When the reply
 * arrives, PlayerCompetition finds the operation by that Id and calls Done with the converted
 * server error. Error then reports either that stored exception or one derived from the base's
 * internal error, such as a timeout.
 */
using System.Collections.Generic;

using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Competition
{
    public class CompetitionRpcReq : AsyncOpBase
    {
        private CompetitionException _competitionException;

        public CompetitionRpcReq(ulong id, float timeout) : base(id, timeout)
        {
            _competitionException = null;
        }

        protected override void OnExecute(params object[] args)
        {
            // args[0] must be a CompetitionRpcCmd; a null args[1], or one that is not a
            // List<uint>, becomes null through the as cast.
            var cmd = (CompetitionRpcCmd)args[0];
			var intArgs = args[1] as List<uint>;
            SendCompetitionServerCmd(cmd, Id, intArgs);
        }
        public CompetitionException CompetitionException
        {
            get
            {
                // A stored exception from Done wins, and the internal error is converted only
                // while nothing is stored, so the result is built at most once.
                if (_competitionException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpException.TIMEOUT:
                            _competitionException = new CompetitionException((int)CompetitionExceptionNo.RpcAsyncOpTimeout);
                            break;
                        default:
                            _competitionException = new CompetitionException((int)CompetitionExceptionNo.RpcAsyncOpError, InternalError.ToString());
                            break;
                    }
                }

                return _competitionException;
            }
        }
        public override ExceptionBase Error
        {
            get { return CompetitionException; }
        }
        public void Done(CompetitionException competitionException)
        {
            _competitionException = competitionException;
            // Passing null keeps the base from recording an internal error, so Error reflects only
            // the exception stored here, which is null on success.
            base.Done(null);
        }

        public static CompetitionException ToCompetitionException(CompetitionRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case CompetitionRpcErrno.Success:
                    return null;
                case CompetitionRpcErrno.CooldownNotOver:
                    return new CompetitionException((int)CompetitionExceptionNo.RpcCooldownNotOver);
                case CompetitionRpcErrno.ScheduleError:
                    // ScheduleError needs the day as args[0], a boxed int.
                    return new CompetitionException((int)CompetitionExceptionNo.ScheduleError, (int)args[0]);
                default:
                    return new CompetitionException((int)CompetitionExceptionNo.RpcUnknownError, errno);
            }
        }
        protected static void SendCompetitionServerCmd(CompetitionRpcCmd cmd, ulong id, List<uint> intArgs)
        {
			SolbeNix.ServerRpc.PlayerCompetitionServerCmd((uint)cmd, id, intArgs);
        }
    }
}
