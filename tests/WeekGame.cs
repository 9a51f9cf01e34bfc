using System.Linq;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Edu;
using Game.Play.Schedule;
using Game.Scene.SubScene;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A logged-in player who plays its week through the client's own calls: the plan (PlayerSchedule, as SubSceneAssist
    /// sends it), each lesson day (PlayerEdu, as SubSceneEdu runs it), the story events between days (SubSceneAvg's poll)
    /// and schedule end (SceneRoutine on the plan's last day).
    /// </summary>
    public abstract class WeekGame : LoggedInGame
    {
        /// <summary>Plans the days after today with these schedules. The client's day needs the date table: the stand-in's
        /// week, from Sunday (week 7), day 1, to Sunday, day 8, the final day.</summary>
        protected void Plan(params int[] schedules)
        {
            DesignTables.Install("date", typeof(DateDesignTable),
                Enumerable.Range(1, 8).Select(d => new DateDesignData { id = d, week = (d + 5) % 7 + 1 }).ToArray());
            PlayerSchedule schedule = Player.Instance.PlayerSchedule;
            for (int i = 0; i < schedules.Length; i++)
            {
                schedule[schedule.Day + 1 + i] = schedules[i];
            }
            Assert.Null(Done(schedule.SendSetScheduleReq(false, 0), "the plan").Error);
        }

        /// <summary>Runs the next day's lesson: its result, which moves the client's day, then the end of its show.</summary>
        protected EduPlayInfo RunLessonDay()
        {
            PlayerEdu edu = Player.Instance.PlayerEdu;
            Assert.Null(Done(edu.SendGetResultsRpcRequest(), "the lesson result").Error);
            EduPlayInfo today = edu.GetTodayEduPlayInfo();
            Assert.Null(Done(edu.SendClientShowOver(Player.Instance.PlayerSchedule.Day), "the show over").Error);
            return today;
        }

        /// <summary>A week of lessons to the final day, ended there.</summary>
        protected void PlayWeekToFinale()
        {
            Plan(1, 1, 1, 1, 1, 1, 1);
            while (Player.Instance.PlayerSchedule.Day < 8)
            {
                RunLessonDay();
            }
            Assert.Null(Done(Player.Instance.PlayerSchedule.SendScheduleEndReq(), "schedule end").Error);
        }

        /// <summary>A story event with these actions, due, and handed out by the poll between days; it has a story, since
        /// SubSceneAvg finishes an event without one at once.</summary>
        protected void StoryEvent(uint eventId, string acts)
        {
            ServerPlayer.EventResults[eventId] = "{\"avg\":130,\"acts\":[" + acts + "],\"stop\":false}";
            ServerPlayer.DueEvents.Enqueue(eventId);
            var go = new GameObject("avg");
            go.SetActive(false);
            Assert.True(Done(go.AddComponent<SubSceneAvg>().PollNextTriggeringEvent(), "the event").HasEvent);
        }
    }
}
