/*
 * Parallel name and value arrays of ActionDefine; both come in the same order.
 */
using System;

namespace Game.Play.Event
{
	public static class ActionDefineDebug
	{
		public static string[] Names = Enum.GetNames(typeof(ActionDefine));
		public static ActionDefine[] Values = (ActionDefine[])Enum.GetValues(typeof(ActionDefine));
	}
}
