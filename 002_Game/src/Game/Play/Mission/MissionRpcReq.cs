/*
 * Wraps one mission-server RPC as a timed async operation in the same shape as the map request,
 * but it also sends a string-argument list. OnExecute sends the command tagged with the
 * operation's Id, and PlayerMission completes it by that Id through Done. Error reports either the
 * exception passed to Done or one built and cached from the base's internal error.
 */
using System;
using System.Collections.Generic;
using SolbeNix;
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Mission
{
    /// <summary>
    /// mission rpc request
    /// </summary>
    public class MissionRpcReq : AsyncOpBase //异步RPC调用 
    {
        private MissionException _missionException;

        public MissionRpcReq(ulong id, float timeout) : base(id, timeout)
        {
            _missionException = null;
        }

        protected override void OnExecute(params object[] args) 
        {
            MissionRpcCmd rpcCmd = (MissionRpcCmd)args[0];
            // Both lists are read with 'as', so the null lists PlayerMission passes are sent as
            // null.
            List<UInt32> intArgs = args[1] as List<UInt32>;
            List<string> strArgs = args[2] as List<string>;
            SendMissionServerCmd(rpcCmd, Id, intArgs, strArgs);
        }

        public MissionException MissionException {
            get
            {
                if (_missionException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        // Internal error 4 maps to code 16, whose message is the timeout text, and
                        // anything else maps to code 17 with the error's text.
                        case 4:
                            _missionException = new MissionException(16);
                            break;
                        default:
                            _missionException = new MissionException(17, InternalError.ToString());
                            break;
                    }
                }
                return _missionException;
            }
        }
        
        public override ExceptionBase Error
        {
            get { return MissionException; }
        }

        public void Done(MissionException missionException)
        {
            _missionException = missionException;
            // The exception is stored before the base completes so that it is in place once the op
            // is done; null marks success.
            base.Done(null);
        }

        public static MissionException ToMissionException(MissionRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case MissionRpcErrno.Success:
                    return null;
                case MissionRpcErrno.CooldownNotOver:
                    return new MissionException(32);
                default:
                    return new MissionException(33, errno);
            }
        }

        protected static void SendMissionServerCmd(MissionRpcCmd cmd, ulong id, List<UInt32> intArgs, List<string> strArgs)
        {
            ServerRpc.PlayerMissionServerCmd((UInt32)cmd, id, intArgs, strArgs);
        }
    }
}
