/*
 * Plain data holders for education results: EduPlayInfo records one day's lesson outcome,
 * EduPlayAttr holds an id/value pair, and EduScheduleStruct caches a schedule's use count and
 * current lesson.
 */
using System.Collections.Generic;
using Game.Education;

namespace Game.Play.Edu
{
	public class EduPlayInfo
	{
		public ResultState state;
		public int scheduleID;
		public int lessonID;
		public int money;
		public int brforeFatigue;
		public int fatigue;
		public bool showOver;
		public bool skip;
		public List<EduPlayAttr> values = new List<EduPlayAttr>();
		public EduPlayAttr friendBounds = new EduPlayAttr();

		public EduPlayInfo()
		{
		}
	}

	public class EduPlayAttr
	{
		public int id;
		public int val;

		public EduPlayAttr()
		{
		}
	}

	public class EduScheduleStruct
	{
		public int useTimes;
		public int lesson;

		public EduScheduleStruct()
		{
		}
	}
}
