/*
 * Turns AVG error codes into messages. Codes it does not handle give an empty string.
 */
using Game.Core.Common;

namespace Game.Play.Avg
{
	public sealed class AvgRpcException : ExceptionBase
	{
		public AvgRpcException(int no, params object[] args) :
			base(no, args)
		{ }

		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 16:
					return "RPC operation timeout";
				case 17:
					return string.Format("RPC operation error: {0}", args[0]);
				case 32:
					return "RPC cooldown is not over";
				case 33:
					// An argument of 255 renders as 0x00FF.
					return string.Format("RPC unknown error: (0x{0:X4})", args[0]);
				case 34:
					return string.Format("RPC json decode error: {0}", args[0]);
				default:
					return string.Empty;
			}
		}
	}
}
