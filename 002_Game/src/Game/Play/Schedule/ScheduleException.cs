/*
 * Schedule request error whose message is chosen by code: 16 and 32 give fixed text, 17 includes
 * args[0], 33 shows args[0] as four hex digits, and any other code gives an empty message.
 */
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Schedule
{
	public class ScheduleException : ExceptionBase
	{
		public ScheduleException( int no, params object[] args )
			: base( no, args )
		{
		}
		
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 16:
					return "RPC async operation timeout";

				case 17:
					return string.Format("RPC async operation error: {0}", args[ 0 ]);

				case 32:
					return "RPC cooldown is not over";

				case 33:
					return string.Format("RPC unknown error: (0x{0:X4})", (int)args[ 0 ]);

				default:
					return string.Empty;
			}
		}
	}
	
}
