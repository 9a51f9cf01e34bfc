/*
 * Finale error codes 48 to 52 with their messages; any other code gives an empty message.
 */
using Game.Core.Common;

namespace Game.Play.Finale
{
	public class FinaleException : ExceptionBase
	{
		public const int COOLDOWN_NOT_OVER = 48;
		public const int RPC_UNKNOWN_ERROR = 49;
		public const int GET_DATA_FAILURE = 50;
		public const int TODAY_NOT_FINAL_DAY = 51;
		public const int GIVE_REWARD_FAILURE = 52;

		public FinaleException(int no, params object[] args)
			: base(no, args)
		{
		}
		
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
			case COOLDOWN_NOT_OVER:
				return "RPC cooldown is not over";
			case RPC_UNKNOWN_ERROR:
				// args[0] must be an int and is shown as four hex digits; for example, 26 gives
				// "RPC unknown error: (0x001A)".
				return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
			case GET_DATA_FAILURE:
				return "Get data failure.";
			case TODAY_NOT_FINAL_DAY:
				// args[0] is the current day as an int.
				return string.Format("Today({0}) is not final day.", (int)args[0]);
			case GIVE_REWARD_FAILURE:
				return string.Format("Give reward failure.");
			default:
				return string.Empty;
			}
		}
	}
}
