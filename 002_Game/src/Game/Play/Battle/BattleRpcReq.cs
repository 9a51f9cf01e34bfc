/*
 * Wraps one battle server command as a managed async operation. Executing it sends the command,
 * the operation's Id and an integer argument list; PlayerBattle later finds the operation by that
 * Id and calls Done with the mapped result. BattleException and Error both expose the exception
 * passed to Done. If none was given, they build a timeout or general async error once from the
 * internal error and cache it.
 */
using Game.Core.Async;
using Game.Core.Common;
using System.Collections.Generic;
using SolbeNix;

namespace Game.Play.Battle
{
    public class BattleRpcReq : AsyncOpBase
    {
        private BattleException _battleException;
        public BattleRpcReq(ulong id, float timeout)
            : base(id, timeout)
        {
            this._battleException = null;
        }

        /// <summary>
        /// args holds the command, then an integer list. The list is read with as, so a null or
        /// mistyped second entry sends null.
        /// </summary>
        protected override void OnExecute(params object[] args)
        {
            var cmd = (BattleRpcCmd)args[0];
            var intargs = args[1] as List<uint>;
            SendBattleServerCmd(cmd, Id, intargs);
        }

        public BattleException BattleException
        {
            get
            {
                if (_battleException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpExceptionNo.OP_TIMEOUT:
                            _battleException = new BattleException(BattleExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                            break;
                        default:
                            _battleException = new BattleException(BattleExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }
                return _battleException;
            }
        }
        public override ExceptionBase Error
        {
            get { return BattleException; }
        }
        /// <summary>
        /// Set before completing the base so that Error already returns it once the operation is
        /// done; passing null marks success.
        /// </summary>
        public void Done(BattleException battleException)
        {
            this._battleException = battleException;
            base.Done(null);
        }

        /// <summary>
        /// Assist, enemy and mode errors take the offending id from args[0]. Success gives null, so
        /// Done completes without an error.
        /// </summary>
        public static BattleException ToBattleException(BattleRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case BattleRpcErrno.Success:
                    return null;
                case BattleRpcErrno.CooldownNotOver:
                    return new BattleException(BattleExceptionNo.RPC_COOLDOWN_NOT_OVER);
                case BattleRpcErrno.ProgressError:
                    return new BattleException(BattleExceptionNo.RPC_PROGRESS_ERROR);
                case BattleRpcErrno.AssistError:
                    return new BattleException(BattleExceptionNo.RPC_ASSIST_ERROR, (int)args[0]);
                case BattleRpcErrno.EnemyError:
                    return new BattleException(BattleExceptionNo.RPC_ENEMY_ERROR, (int)args[0]);
                case BattleRpcErrno.ModeError:
                    return new BattleException(BattleExceptionNo.RPC_MODE_ERROR, (int)args[0]);
                default:
                    return new BattleException(BattleExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendBattleServerCmd(BattleRpcCmd cmd, ulong id, List<uint> intArgs)
        {
            ServerRpc.PlayerBattleServerCmd((uint)cmd, id, intArgs);
        }
    }
}
