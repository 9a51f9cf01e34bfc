using Game.Core.Common;

namespace Game.Play.Energy
{
	public sealed class EnergyException : ExceptionBase
	{
		/// <summary>
		/// Own codes sit at 32 and up, beside the RPC timeout and error codes of EnergyExceptionNo.
		/// </summary>
		public const int COOLDOWN_NOT_OVER = 32;
		public const int RPC_UNKNOWN_ERROR = 33;

		public EnergyException(int no, params object[] args)
			: base(no, args)
		{
		}
		
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
			case EnergyExceptionNo.RPC_ASYNC_OP_TIMEOUT:
				return "RPC async operation timeout";
			case EnergyExceptionNo.RPC_ASYNC_OP_ERROR:
				return string.Format("RPC async operation error: {0}", args[0]);
			case COOLDOWN_NOT_OVER:
				return "RPC cooldown is not over";
			case RPC_UNKNOWN_ERROR:
				// args[0] must be castable to int; the errno is shown as four hex digits.
				return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
			default:
				return string.Empty;
			}
		}
	}
}
