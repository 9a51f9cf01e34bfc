// Stand-in for the game's server: the Education module (index 23), the schedules' use counts and lessons, and each day's lesson result.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Server
{
    /// <summary>The result of one day's lesson, as the day's schedule left it.</summary>
    public sealed class EduDay
    {
        public uint Schedule;
        /// <summary>0 is no lesson.</summary>
        public uint Lesson;
        /// <summary>ResultState: 0 None, 1 Failure, 2 Success, 3 GreatSuccess, 4 Sick.</summary>
        public uint State = 2;
        public uint BeforeFatigue;
        /// <summary>[attribute id, value] pairs.</summary>
        public List<uint[]> Attrs = new List<uint[]>();
        /// <summary>[friend id, bond points], or none.</summary>
        public uint[] FriendBonds = new uint[0];
        public bool Skip;
        public bool ShowOver;
    }

    public sealed partial class PlayerState
    {
        /// <summary>Times each schedule was used, by schedule id.</summary>
        public Dictionary<uint, uint> EduScheduleUses = new Dictionary<uint, uint>();
        /// <summary>The lesson set for a schedule, by schedule id (every one also in EduScheduleUses).</summary>
        public Dictionary<uint, uint> EduLessons = new Dictionary<uint, uint>();
        /// <summary>Lesson results by day.</summary>
        public Dictionary<uint, EduDay> EduDays = new Dictionary<uint, EduDay>();
    }

    public static partial class PlayerModules
    {
        // EduRpcErrno.
        private const uint EduClientDayNotMatch = 6;
        private const uint EduGetWrongScheduleId = 8;
        private const uint EduNotSaveResult = 9;

        /// <summary>The stand-in has no lesson table: each lesson day succeeds and raises Strength (1) by this much.</summary>
        public const uint EduAttrGain = 10;
        private const uint EduAttr = 1;

        // Education: every reply is one JSON object, "1" the errno.
        // GetEduDataReq 0x01 -> 0x02 {"3": {schedule: uses}, "4": {schedule: lesson}};
        // LessonResultReq 0x07 -> 0x08 {"2": [day, schedule, lesson, state, fatigue before, [[attr, value]], show over,
        // [friend, bonds], skip]} for today until its show is over; after that, when the plan's next day is neither outdoor
        // nor the competition, that day starts and its lesson is run (EduAttrGain), else GetWrongScheduleId. The reply
        // goes after the pushes of the day and the attributes: the client reads today's result by its own day;
        // TodayOverReq 0x05 ["day"] -> 0x06 {"5": day, "6": true}, ClientDayNotMatch for another day than today,
        // NotSaveResult when today has no result.
        private static rpc.Rpc Edu(PlayerState p, Request req)
        {
            EduDay today;
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x02).Str(string.Format("{{\"1\":{0},\"3\":{1},\"4\":{2}}}",
                        Success, RoutineJson.Map(p.EduScheduleUses), RoutineJson.Map(p.EduLessons)));
                case 0x07:
                    if (!p.EduDays.TryGetValue(p.Day, out today) || today.ShowOver)
                    {
                        uint next = p.ScheduleOf(p.Day + 1);
                        if (next == 0 || next == ScheduleOutdoor || next == ScheduleCompetition)
                        {
                            return Reply(req, 0x08).Str(string.Format("{{\"1\":{0}}}", EduGetWrongScheduleId));
                        }
                        today = RunLessonDay(p, next);
                    }
                    p.Push(Reply(req, 0x08).Str(string.Format("{{\"1\":{0},\"2\":[{1},{2},{3},{4},{5},[{6}],{7},[{8}],{9}]}}",
                        Success, p.Day, today.Schedule, today.Lesson, today.State, today.BeforeFatigue,
                        string.Join(",", today.Attrs.Select(RoutineJson.List)),
                        RoutineJson.Bool(today.ShowOver), string.Join(",", today.FriendBonds), RoutineJson.Bool(today.Skip))));
                    return null;
                case 0x05:
                    uint day = uint.Parse(Encoding.ASCII.GetString(req.Strings[0]));
                    uint errno = Success;
                    if (day != p.Day)
                    {
                        errno = EduClientDayNotMatch;
                    }
                    else if (!p.EduDays.TryGetValue(day, out today))
                    {
                        errno = EduNotSaveResult;
                    }
                    else
                    {
                        today.ShowOver = true;
                    }
                    return Reply(req, 0x06).Str(errno == Success
                        ? string.Format("{{\"1\":{0},\"5\":{1},\"6\":true}}", errno, day)
                        : string.Format("{{\"1\":{0},\"5\":{1}}}", errno, day));
                default:
                    return null;
            }
        }

        /// <summary>Moves to the next day and runs its lesson: the lesson set for the schedule, the fatigue before it,
        /// and the gain applied and pushed.</summary>
        private static EduDay RunLessonDay(PlayerState p, uint schedule)
        {
            uint lesson;
            p.EduLessons.TryGetValue(schedule, out lesson);
            EduDay day = new EduDay { Schedule = schedule, Lesson = lesson, BeforeFatigue = p.BasicAttrs[12] };
            day.Attrs.Add(new uint[] { EduAttr, EduAttrGain });
            p.BasicAttrs[EduAttr - 1] += EduAttrGain;
            p.SetDay(p.Day + 1);
            p.EduDays[p.Day] = day;
            p.Push(AttrsChanged(p));
            return day;
        }
    }

    /// <summary>The bits of JSON the routine modules write: objects with number keys, arrays of numbers, booleans.</summary>
    internal static class RoutineJson
    {
        public static string Map(IEnumerable<KeyValuePair<uint, uint>> map)
        {
            return "{" + string.Join(",", map.Select(pair => string.Format("\"{0}\":{1}", pair.Key, pair.Value))) + "}";
        }

        public static string List(IEnumerable<uint> values)
        {
            return "[" + string.Join(",", values) + "]";
        }

        public static string Bool(bool value)
        {
            return value ? "true" : "false";
        }
    }
}
