/*
 * Wraps one achievement request to the server as a managed async operation. OnExecute sends the
 * command with the operation's Id. The reply handler later finds the operation by that Id and
 * calls Done with an exception mapped from the reply's error number. Error reports either that
 * exception or one derived from the base class's timeout or internal error.
 */
using System;
using Game.Core.Common;
using Game.Core.Async;
using ExceptionNo = Game.Play.Achievement.AchievementExceptionNo;

namespace Game.Play.Achievement
{
    public class AchievementRpcReq : AsyncOpBase
    {
        AchievementException _achievementException;

        public AchievementRpcReq(ulong id, float timeout) : base(id, timeout)
        {
            _achievementException = null;
        }

        protected override void OnExecute(params object[] args)
        {
            // Arguments are the command and an integer; Convert.ToUInt32 throws OverflowException
            // for a negative value.
            AchievementRpcRequestCmd cmd = (AchievementRpcRequestCmd)args[0];
            UInt32 intArg = Convert.ToUInt32(args[1]);
            SendAchievementServerCmd(cmd, Id, intArg);
        }

        public AchievementException AchievementException
        {
            // An exception passed to Done wins. Otherwise the base InternalError is translated
            // once and cached: a timeout becomes RPC_ASYNC_OP_TIMEOUT, and any other error becomes
            // RPC_ASYNC_OP_ERROR with its text.
            get {
                if (_achievementException == null && InternalError != null) {
                    switch (InternalError.No) {
                        case AsyncOpException.TIMEOUT: {
                            _achievementException = new AchievementException(ExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                            break;
                        }
                        default: {
                            _achievementException = new AchievementException(ExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                        }
                    }
                }
                return _achievementException;
            }
        }

        public override ExceptionBase Error { get { return this.AchievementException; } }

        public void Done(AchievementException achievementException)
        {
            // Stored before finishing the base operation so Error returns it from then on; null
            // means success.
            _achievementException = achievementException;
            // Call internal routine; no error message
            base.Done(null);
        }

        /// <summary>
        /// Success maps to null, meaning no error. An unlisted errno becomes RPC_UNKNOWN_ERROR
        /// carrying the errno.
        /// </summary>
        public static AchievementException ToAchievementException(AchievementRpcErrno errno, params object[] args)
        {
            switch (errno) {
                case AchievementRpcErrno.Success:
                    return null;
                case AchievementRpcErrno.InitError:
                    return new AchievementException(ExceptionNo.RPC_INIT_ERROR);
                case AchievementRpcErrno.PollError:
                    return new AchievementException(ExceptionNo.RPC_POLL_ERROR);
                case AchievementRpcErrno.RewardError:
                    return new AchievementException(ExceptionNo.RPC_REWARD_ERROR);
                case AchievementRpcErrno.RewardAllError:
                    return new AchievementException(ExceptionNo.RPC_REWARD_ALL_ERROR);
                default:
                    return new AchievementException(ExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendAchievementServerCmd(AchievementRpcRequestCmd cmd, ulong id, uint intArg)
        {
            SolbeNix.ServerRpc.PlayerAchievementServerCmd((uint)cmd, id, intArg);
        }
    }
}
