/*
 * Notification passed through PlayerSchedule's Event: the constants are the codes it dispatches,
 * and each instance may carry an int, such as the new day or bought item id, or an object such as
 * SCHEDULE_END's success flag.
 */
using Game.Core.Async;
using Game.Core.Event;
using Game.Core.Common;

namespace Game.Play.Schedule
{
	public class ScheduleEvent : EventBase
	{
		public const int  DAY_ON_CHANGE = 1;
		public const int  UPDATE_QUOTA = 2;
		public const int  SCHEDULE_START = 3;
		public const int  SCHEDULE_END = 4;
		public const int  GO_ASSIST_SUBSCENE = 5;
		public const int  BUY_ITEM_SUCCESS = 6;
		public const int  JOB_SCHEDULE_CHANGE = 7;//行程清單任務類型有改變時觸發
		public const int  ON_SUNDAY			= 8;
		public const int  ADD_QUOTA			= 9;
		
		public int intArg;
		public object param;
		
		public ScheduleEvent()
		{
		}
		
		public ScheduleEvent( int arg )
		{
			intArg = arg;
		}
		
		public ScheduleEvent( object obj )
		{
			param = obj;
		}
	}
	
}
