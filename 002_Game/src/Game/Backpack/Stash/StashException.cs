/*
 * Stash error type: code 1 reports an invalid capacity, 2 an invalid slot and 3 an attempt to
 * insert a null item, each naming args[0]. Other codes give an empty message.
 */
using Game.Core.Common;

namespace Game.Backpack.Stash
{
	sealed class StashException : ExceptionBase
	{
		public StashException(int no, params object[] args)
			: base(no, args)
		{

		}

		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
				case 1:
					return string.Format("invalid capacity {0}", args[0]);
				case 2:
					return string.Format("invalid slot {0}", args[0]);
				case 3:
					return string.Format("cannot insert an empty item to slot %s {0}", args[0]);
				default:
					break;
			}
			return string.Empty;
		}
	}
}
