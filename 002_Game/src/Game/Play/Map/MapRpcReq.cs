/*
 * Wraps one map-server RPC as a timed async operation: OnExecute sends a command and integer
 * arguments tagged with the operation's Id, and the reply side completes it through Done. Error
 * reports MapException, which is the exception given to Done or, when none was given, one built
 * and cached from the base's internal error. ToMapException turns a server errno into that
 * exception, with null meaning success.
 */
using System;
using System.Collections.Generic;
using SolbeNix;
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Map
{
    /// <summary>
    /// map rpc request
    /// </summary>
    public class MapRpcReq : AsyncOpBase //异步RPC调用 
    {
        private MapException _mapException;

        public MapRpcReq(ulong id, float timeout) : base(id, timeout)
        {
            _mapException = null;
        }

        protected override void OnExecute(params object[] args) 
        {
            MapRpcCmd rpcCmd = (MapRpcCmd)args[0];
            // This is read with 'as', so a null or non-list argument is sent as a null list
            // instead of throwing.
            List<UInt32> intArgs = args[1] as List<UInt32>;
            SendMapServerCmd(rpcCmd, Id, intArgs);
        }

        public MapException MapException {
            get
            {
                if (_mapException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        // Internal error number 4 becomes code 16, and any other number becomes
                        // code 17 carrying the internal error's text.
                        case 4:
                            _mapException = new MapException(16);
                            break;
                        default:
                            _mapException = new MapException(17, InternalError.ToString());
                            break;
                    }
                }
                return _mapException;
            }
        }
        
        public override ExceptionBase Error
        {
            get { return MapException; }
        }

        public void Done(MapException mapException)
        {
            _mapException = mapException;
            base.Done(null);
        }

        public static MapException ToMapException(MapRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case MapRpcErrno.Success:
                    return null;
                case MapRpcErrno.CooldownNotOver:
                    return new MapException(32);
                case MapRpcErrno.ProgressError:
                    // These cases unbox args[0] as int, so callers must pass a boxed int here.
                    // Errnos not listed become code 33 carrying the errno itself.
                    return new MapException(34, (int)args[0]);
                case MapRpcErrno.ScheduleError:
                    return new MapException(35, (int)args[0]);
                case MapRpcErrno.ReentranceError:
                    return new MapException(36);
                case MapRpcErrno.EntryExistError:
                    return new MapException(37, (int)args[0]);
                case MapRpcErrno.LockStatusError:
                    return new MapException(38, (int)args[0]);
                default:
                    return new MapException(33, errno);
            }
        }

        protected static void SendMapServerCmd(MapRpcCmd cmd, ulong id, List<UInt32> intArgs)
        {
            ServerRpc.PlayerMapServerCmd((UInt32)cmd, id, intArgs);
        }
    }
}
