/*
 * Item error type: code 1 gives an invalid-item message naming args[0], and any other code gives
 * an empty message.
 */
using Game.Core.Common;

namespace Game.Backpack.Stash
{
	sealed class ItemException : ExceptionBase
	{
		public ItemException(int no, params object[] args)
			: base(no, args)
		{

		}

		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 1:
					return string.Format("invalid item {0}", args[0]);
				default:
					break;
			}
			return string.Empty;
		}
	}
}
