/*
 * Gives message text for share-info error numbers: 16 and 17 come from a failed async operation,
 * 32, 33 and 35 from server error numbers, and 34 from a JSON decode failure. Any other number
 * gives an empty string.
 */
namespace Game.Play.ShareInfo
{
	public sealed class ShareInfoRpcException : Game.Core.Common.ExceptionBase
	{
		public ShareInfoRpcException(int no, params object[] args) : base(no, args)
		{ }

		/// <summary>
		/// Convert to message
		/// </summary>
		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 16: return "RPC operation timeout";
				case 17: return string.Format("RPC operation error: {0}", args[0]);
				case 32: return "RPC cooldown is not over";
				case 33: return string.Format("RPC unknown error: (0x{0:X4})", args[0]);
				case 34: return string.Format("RPC json decode error: {0}", args[0]);
				case 35: return string.Format("RPC return not found");
				
			}
			return string.Empty;
		}
	}
}
