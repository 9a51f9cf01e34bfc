/*
 * Exception raised by PlayerEvent when no result handler is registered or the triggering state is
 * wrong. It also covers the RPC timeout and error codes. Unknown codes give an empty message.
 */
using Game.Core.Common;

namespace Game.Play.Event
{
	public sealed class EventException : ExceptionBase
	{
		public const int INVALID_EVENT_RESULT_HANDLER = 1;
		public const int BAD_TRIGGERING_STATUS = 2;

		public EventException(int no, params object[] args)
			: base(no, args)
		{
		}
		
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
			case INVALID_EVENT_RESULT_HANDLER:
				return "invalid event result handler";
			case BAD_TRIGGERING_STATUS:
				// args are the expected and actual IsTriggering values.
				return string.Format(
					"bad triggering status, '{0}' expected, got '{1}'",
					(bool)args[0],
					(bool)args[1]);
			case EventExceptionNo.RPC_ASYNC_OP_TIMEOUT:
				return "RPC async operation timeout";
			case EventExceptionNo.RPC_ASYNC_OP_ERROR:
				return string.Format("RPC async operation error: {0}", args[0]);
			default:
				return string.Empty;
			}
		}
	}
}
