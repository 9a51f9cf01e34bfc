using Game.Core.Common;


namespace Game.Play.Edu
{
	/// <summary>
	/// Maps lesson error numbers to readable messages; an unlisted number yields an empty message.
	/// </summary>
	public class EduException : ExceptionBase
	{
        public EduException(int no, params object[] args) : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch ((EduExceptionNo)no)
            {
                case EduExceptionNo.RpcCooldownNotOver:
                    return "RPC cooldown is not over";
                case EduExceptionNo.RpcNotEmptyDay:
                    // The day argument is cast to int but not placed in the message, so it still
                    // must be a boxed int.
                    return string.Format("The resoult is not empty last day. Client send error day.", (int)args[0]);
                case EduExceptionNo.RpcExecuteLessonResultNull:
                    return "The execute lesson result is null";
                case EduExceptionNo.RpcUnknownError:
                    // The argument must be a boxed int or enum for the cast.
                    return string.Format("Edu RPC unknown error: (0x{0:X4})", (int)args[0]);
                case EduExceptionNo.RpcNoLessonFromResult:
                    return string.Format("The day client send it can't get lesson from result.", (int)args[0]);
                case EduExceptionNo.RpcResultNull:
                    return "The results is null.";
                case EduExceptionNo.RpcCanNotSaveNow:
                    return "Last education was not over.";
                case EduExceptionNo.RpcNotScheduleID:
                    return "The schedule id is zero.";
                case EduExceptionNo.RpcNotSave:
                    return "The result was not saved.";
                case EduExceptionNo.RpcDateNotMatch:
                    return "Day over but client day is not match.";
                case EduExceptionNo.RpcDidNotExecute:
                    return "Education not execute.";
                case EduExceptionNo.RpcWithdrawFailure:
                    return "Withdraw failure.";
                case EduExceptionNo.RpcRemoveFailure:
                    return "Remove item failure.";
                case EduExceptionNo.RpcAsyncOpTimeout:
                    // The argument must be a boxed ulong; a boxed int or long would fail the cast.
                    return string.Format("ID({0}) timeout.", (ulong)args[0]);
                default:
                    return string.Empty;
            }
        }
	}
}
