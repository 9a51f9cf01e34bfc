/*
 * Battle RPC exception that builds its message from the exception number, using the constructor
 * arguments as detail values.
 */
using Game.Core.Common;
using System;



namespace Game.Play.Battle
{
    public class BattleException : ExceptionBase
    {
        public BattleException(int no, params object[] args)
            : base(no, args)
        {
        }

        /// <summary>
        /// The unknown, enemy, assist and mode errors unbox args[0] as an int, so those cases need
        /// a boxed int in that slot. The unknown code prints as at least four hex digits, so 300
        /// shows as 0x012C. The async-error case prints args[0] as it is, and unmatched numbers
        /// yield an empty string.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case BattleExceptionNo.RPC_ASYNC_OP_TIMEOUT:
                    return "RPC async operation timeout";
                case BattleExceptionNo.RPC_ASYNC_OP_ERROR:
                    return String.Format("RPC async operation error: {0}", args[0]);
                case BattleExceptionNo.RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case BattleExceptionNo.RPC_UNKNOWN_ERROR:
                    return String.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                case BattleExceptionNo.RPC_PROGRESS_ERROR:
                    return "Progress error: there is no battle";
                case BattleExceptionNo.RPC_ENEMY_ERROR:
                    return String.Format("Enemy error: enemy(id: {0}) is not exist", (int)args[0]);
                case BattleExceptionNo.RPC_ASSIST_ERROR:
                    return String.Format("Assist Error: assist(id: {0}) is used in previous round", (int)args[0]);
                case BattleExceptionNo.RPC_MODE_ERROR:
                    return String.Format("Mode error: unknown mode: {0}", (int)args[0]);
                default:
                    return String.Empty;
            }
        }
    }
}
