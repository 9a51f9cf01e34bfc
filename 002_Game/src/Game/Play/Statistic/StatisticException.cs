/*
 * Gives message text for statistic error numbers 16, 17, 32 and 33, and any other number gives an
 * empty string. Code 33 expects an argument that casts to int, shown as four hex digits.
 */
namespace Game.Play.Statistic
{
	public class StatisticException : Game.Core.Common.ExceptionBase
	{
		public StatisticException(int no, params object[] args) : base(no, args)
		{ }
		
		/// <summary>
		/// Convert to message
		/// </summary>
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 16: return "RPC async operation timeout";
				case 17: return string.Format("RPC async operation error: {0}", args[0]);
					
				case 32: return "RPC cooldown is not over";
				case 33: return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
			}
			return string.Empty;
		}
		
	}
}
