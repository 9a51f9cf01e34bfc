/*
 * Gives message text for shop error numbers 16, 17, 32 and 33. Any other number gives an empty
 * string.
 */
namespace Game.Play.Shop
{
	public class ShopException : Game.Core.Common.ExceptionBase
	{
		public ShopException(int no, params object[] args) : base(no, args)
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
				// The argument is cast to int before hex formatting, so 18 shows as 0x0012.
				case 33: return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
			}
			return string.Empty;
		}

	}
}
