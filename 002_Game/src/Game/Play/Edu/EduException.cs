/*
 * Maps education error numbers to message text. The switch is on the raw int, so each
 * EduExcptionNo case is an integer constant. Numbers without a case produce an empty message.
 * Several cases read args[0], so callers must supply it with the right boxed type.
 */
using Game.Core.Common;


namespace Game.Play.Edu
{
	public class EduException : ExceptionBase
	{
        public EduException(int no, params object[] args) : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case EduExcptionNo.RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case EduExcptionNo.LAST_DAY_RESULT_NOT_OVER:
                    // args[0] must be present and unbox as int, or building the message throws.
                    return string.Format("The resoult is not empty last day. Client send error day.", (int)args[0]);
                case EduExcptionNo.RESULT_IS_NULL:
                    return "The execute lesson result is null";
                case EduExcptionNo.RPC_UNKNOWN_ERROR:
                    // X4 pads to at least four hex digits, e.g. 10 prints as 000A.
                    return string.Format("Edu RPC unknown error: (0x{0:X4})", (int)args[0]);
                case EduExcptionNo.CLIENT_DAY_LESSON_ERROR:
                    // Same rule: args[0] must be present and unbox as int.
                    return string.Format("The day client send it can't get lesson from result.", (int)args[0]);
                case EduExcptionNo.LESSON_RESULTS_IS_NULL:
                    return "The results is null.";
                case EduExcptionNo.LAST_EDU_NOT_OVER:
                    return "Last education was not over.";
                case EduExcptionNo.GET_WRONG_SCHEDULE_ID:
                    return "The schedule id is zero.";
                case EduExcptionNo.NOT_SAVE_RESULT:
                    return "The result was not saved.";
                case EduExcptionNo.CLIENT_DAY_NOT_MATCH:
                    return "Day over but client day is not match.";
                case EduExcptionNo.NOT_EXECUTE_SCHEDULE:
                    return "Education not execute.";
                case EduExcptionNo.WITHDRAW_FAILURE:
                    return "Withdraw failure.";
                case EduExcptionNo.REMOVE_ITEM_FAILURE:
                    return "Remove item failure.";
                case EduExcptionNo.RPC_ASYNC_OP_TIMEOUT:
                    // args[0] must unbox as ulong, the id shown in the timeout text.
                    return string.Format("ID({0}) timeout.", (ulong)args[0]);
                default:
                    return string.Empty;
            }
        }
	}
}
