/*
 * Starts the game with a push-notification design table and records every Unity log line, then
 * reads the notifications that were scheduled or cancelled back out of that log with two regexes.
 * Each test first writes its table with DesignTables.Write and then calls Start, which clears the
 * log and registers the log callback before the table loads, so the log holds only this run's
 * lines. Sending a pause of true schedules the reminders and one of false cancels them. The tests
 * compare the logged ids with the JSON list kept in ClientPrefs.PushNotificationIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Game.Core.Common;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: local push notifications. When the game goes to the background, SceneGlobal schedules the reminders
    // of the push_notification table through PushNotification and the notifications plug-in; when it comes
    // back, it cancels them.
    public class PushNotificationTests : FreshEngine
    {
        /// <summary>
        /// Group 1 is the notification id, group 2 the delay in seconds, group 3 the title and
        /// group 4 the message. The lazy groups each stop at the first " / ".
        /// </summary>
        private static readonly Regex Scheduled = new Regex(@"^EtceteraAndroid\.scheduleNotification #(\d+) in (\d+) s: (.*?) / (.*?) / ");
        /// <summary>
        /// Anchored at both ends, so a line matches only if it holds nothing after the id.
        /// </summary>
        private static readonly Regex Cancelled = new Regex(@"^EtceteraAndroid\.cancelNotification #(\d+)$");

        /// <summary>
        /// Log texts in arrival order since the last Start; the helpers below scan all of it.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        /// <summary>Starts the game with the table: the design tables and SceneGlobal, the log read.</summary>
        private void Start()
        {
            // The second test calls Start again after a restart, and this clear drops the lines
            // scheduled before it, so ids from before the restart have to be captured before it.
            _log.Clear();
            Application.RegisterLogCallback((text, stack, type) => _log.Add(text));
            DesignTables.Load(DesignFileName.DESIGN_PUSH_NOTIFICATION);
            GlobalScene.Build();
        }

        /// <summary>
        /// The message is always the title plus " text", and every unset date field stays 0.
        /// </summary>
        private static PushNotificationDesignData Row(int id, int type, string title, int year = 0, int month = 0, int day = 0, int hour = 0, int minute = 0, int v1 = 0)
        {
            return new PushNotificationDesignData
            {
                id = id, type = type, tittle = title, message = title + " text",
                year = year, month = month, day = day, hour = hour, minute = minute, v1 = v1,
            };
        }

        /// <summary>
        /// Returns (title, delay in seconds) pairs in log order, so the asserts can index them by
        /// position.
        /// </summary>
        private List<KeyValuePair<string, long>> ScheduledReminders()
        {
            return _log.Select(l => Scheduled.Match(l)).Where(m => m.Success)
                .Select(m => new KeyValuePair<string, long>(m.Groups[3].Value, long.Parse(m.Groups[2].Value))).ToList();
        }

        private List<int> ScheduledIds()
        {
            return _log.Select(l => Scheduled.Match(l)).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToList();
        }

        private List<int> CancelledIds()
        {
            return _log.Select(l => Cancelled.Match(l)).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToList();
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesTheTablesRemindersAndComingBackCancelsThem()
        {
            int nextYear = DateTime.Now.Year + 1;
            // The rows cover types 1 to 4: one with no time, a 1 h 30 min offset, a future and a
            // past fixed date, and a daily 21:00. The asserts expect reminders only for "Energy
            // full", "New year" and seven "Daily".
            DesignTables.Write(DesignFileName.DESIGN_PUSH_NOTIFICATION, typeof(PushNotificationDesignTable), new[]
            {
                Row(1, 1, "Server news"),
                Row(2, 2, "Energy full", hour: 1, minute: 30),
                Row(3, 3, "New year", year: nextYear, month: 1, day: 1, hour: 10),
                Row(4, 3, "Old event", year: 2000, month: 1, day: 1),
                Row(5, 4, "Daily", hour: 21),
            });
            Start();

            EngineHost.SendApplicationPause(true);
            List<KeyValuePair<string, long>> reminders = ScheduledReminders();
            Assert.Equal(new[] { "Energy full", "New year" }.Concat(Enumerable.Repeat("Daily", 7)), reminders.Select(r => r.Key));
            // 1 h 30 min is 1×3600 + 30×60 = 5400 s; the range allows 2 s to pass between
            // scheduling and this check.
            Assert.InRange(reminders[0].Value, 5400 - 2, 5400);
            long untilNewYear = (long)(new DateTime(nextYear, 1, 1, 10, 0, 0) - DateTime.Now).TotalSeconds;
            Assert.InRange(reminders[1].Value, untilNewYear - 2, untilNewYear + 2);
            IEnumerable<long> daily = reminders.Skip(2).Select(r => r.Value).ToList();
            // Each consecutive pair of daily delays must differ by one day, 86400 s, within 1 s.
            Assert.All(daily.Zip(daily.Skip(1), (a, b) => b - a), step => Assert.InRange(step, 86400 - 1, 86400 + 1));
            Assert.InRange(daily.First(), 1, 86400);
            // The saved id list must match the logged ids exactly, order included.
            Assert.Equal(ScheduledIds(), JsonConvert.DeserializeObject<List<int>>(ClientPrefs.PushNotificationIds));

            EngineHost.SendApplicationPause(false);
            // Resuming cancels the same ids in the same order and then empties the stored list.
            Assert.Equal(ScheduledIds(), CancelledIds());
            Assert.Equal(string.Empty, ClientPrefs.PushNotificationIds);
        }

        [Fact]
        public void WeeklyRemindersComeTwiceOnTheirWeekdayAndAreCancelledAfterARestart()
        {
            DateTime today = DateTime.Today;
            // Maps DayOfWeek, where Sunday is 0, to 1–7 with Monday as 1 and Sunday as 7; for
            // example, Wednesday gives 3.
            int weekday = today.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)today.DayOfWeek;
            DesignTables.Write(DesignFileName.DESIGN_PUSH_NOTIFICATION, typeof(PushNotificationDesignTable), new[]
            {
                Row(1, 4, "Weekly", v1: weekday),
                Row(2, 3, "No year", month: 5, day: 1),
            });
            Start();

            EngineHost.SendApplicationPause(true);
            List<long> weekly = ScheduledReminders().Select(r => r.Value).ToList();
            // The weekly row has hour 0 on today's weekday, and today's midnight has already
            // passed, so the first reminder is at midnight seven days from today.
            long nextWeek = (long)(today.AddDays(7) - DateTime.Now).TotalSeconds;
            Assert.Equal(2, weekly.Count);
            Assert.InRange(weekly[0], nextWeek - 2, nextWeek + 2);
            Assert.InRange(weekly[1] - weekly[0], 7 * 86400 - 1, 7 * 86400 + 1);
            List<int> ids = ScheduledIds();

            // After the restart, Start clears the log, so the resume can cancel these ids only
            // from what the earlier run stored.
            GameRun.Restart();
            Start();
            EngineHost.SendApplicationPause(false);
            Assert.Equal(ids, CancelledIds());
        }
    }
}
