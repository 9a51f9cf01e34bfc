using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Core.Common;
using Game.Education;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.Edu;
using Game.Play.Event;
using Game.Play.Map;
using Game.Scene.SubScene;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: the scheduled days of the routine. A lesson day runs through PlayerEdu, an outdoor day through PlayerMap,
    // and between them SubSceneAvg polls, triggers and finishes the story events of PlayerEvent.
    public class RoutineDayTests : WeekGame
    {
        /// <summary>
        /// The schedule id passed to Plan to make the planned day an outdoor one.
        /// </summary>
        const int Outdoor = 0x16;

        [Fact]
        public void LessonDayReportsTodaysResultAndEndsItsShow()
        {
            ServerPlayer.EduScheduleUses[1] = 2;
            ServerPlayer.BasicAttrs[12] = 10;
            PlayerEdu edu = Player.Instance.PlayerEdu;
            // Record subscribes in this argument order, but the assertion at the end expects the
            // order in which the events are raised: data, results, then today over.
            var events = Record(edu.Event, EduEventType.GET_EDU_DATA, EduEventType.TODAY_OVER, EduEventType.LESSON_RESULTS);
            Plan(1);

            Assert.Null(Done(edu.SendGetDataRpcRequest()).Error);
            Assert.Equal(2, edu.GetScheduleUseTimes(1));
            // The planned day starts: the client's day moves to it, and its lesson raises Strength.
            Assert.Null(Done(edu.SendGetResultsRpcRequest()).Error);
            // Getting the results moves the client's day from 1 to the planned day 2.
            Assert.Equal(2, Player.Instance.PlayerSchedule.Day);
            EduPlayInfo today = edu.GetTodayEduPlayInfo();
            Assert.Equal(1, today.scheduleID);
            Assert.Equal(ResultState.Success, today.state);
            Assert.Equal(10, today.brforeFatigue);
            // Flattens the (id, val) pairs; here it expects exactly one value, id 1 with val 10.
            Assert.Equal(new[] { 1, 10 }, today.values.SelectMany(v => new[] { v.id, v.val }));
            // The attribute change reaches the client after the reply, so it is polled instead of
            // asserted at once.
            Until(() => Player.Instance.PlayerAttrs.GetOriginalBasicAttr(BasicAttrType.Strength) == 10, "the lesson's gain");
            Assert.False(edu.TodayIsShowOver());

            // The show is ended for the current day, 2, which is why the server marks EduDays[2].
            Assert.Null(Done(edu.SendClientShowOver(Player.Instance.PlayerSchedule.Day)).Error);
            Assert.True(edu.TodayIsShowOver());
            Assert.True(ServerPlayer.EduDays[2].ShowOver);
            Assert.Equal(new[] { EduEventType.GET_EDU_DATA, EduEventType.LESSON_RESULTS, EduEventType.TODAY_OVER }, events.Select(e => e.Key));
            Assert.All(events, e => Assert.Null(e.Value.Exception));
        }

        [Fact]
        public void OutdoorDayVerifiesTheDaySelectsAMapAndEntersIt()
        {
            // The schedule verify has to come first so that day 2 is outdoor before the map
            // requests.
            Plan(Outdoor);
            Assert.Null(Done(Player.Instance.PlayerMap.SendScheduleVerifyReq()).Error);
            // Lock value 1 shows up as unlocked and 0 as locked in the asserts below.
            ServerPlayer.MapLocks[5] = 1;
            ServerPlayer.MapLocks[6] = 0;
            PlayerMap map = Player.Instance.PlayerMap;
            var verified = Record(map.Event, MapEventType.ENTRY_VERIFIED);

            Assert.Null(Done(map.SendGetEntryInfoReq()).Error);
            Assert.True(map.IsMapEntryUnlock(5));
            Assert.False(map.IsMapEntryUnlock(6));
            Assert.Null(Done(map.SendLoginVerifyReq()).Error);
            // A successful login verify does not enter a map; only selecting one does.
            Assert.False(map.IsEntered);

            Assert.Null(Done(map.SendMapIdSelectedReq(5)).Error);
            Assert.True(map.IsEntered);
            // The selected map is recorded for day 2, the day the schedule verify opened.
            Assert.Equal(5, map.GetMapId(2));
            Assert.Null(Done(map.SendEntryVerifyReq()).Error);
            Assert.Single(verified);
            Assert.Equal(5, map.GetMapId(Player.Instance.PlayerSchedule.Day));
        }

        [Fact]
        public void StoryEventsBetweenDaysArePolledRecordedTriggeredAndFinished()
        {
            ServerPlayer.EventResults[7] = "{\"avg\":130,\"acts\":[],\"stop\":false}";
            ServerPlayer.EventResults[8] = "{\"avg\":131,\"acts\":[],\"stop\":true}";
            ServerPlayer.DueEvents.Enqueue(7);
            var go = new GameObject("avg");
            // Deactivating the object before AddComponent keeps Unity from calling Awake or Start,
            // so the component runs only through the direct calls below.
            go.SetActive(false);
            SubSceneAvg avg = go.AddComponent<SubSceneAvg>();
            PlayerEvent events = Player.Instance.PlayerEvent;

            SubSceneAvgRequest poll = Done(avg.PollNextTriggeringEvent());
            Assert.True(poll.HasEvent);
            Assert.Equal(7, poll.EventID);
            Assert.True(events.IsTriggering);
            Until(() => ServerPlayer.AvgRecords.Count == 1, "the event's story recorded");
            // The record's second element is the avg value 130 taken from event 7's result.
            Assert.Equal(new uint[] { 1, 130, 0 }, ServerPlayer.AvgRecords[0]);

            // The story played, its event is finished; the next poll finds none.
            events.FinishCurrentTriggeringEvent();
            // Finishing the event is sent to the server, which resets its triggering id to 0.
            Until(() => ServerPlayer.TriggeringEventId == 0, "the event finished");
            SubSceneAvgRequest empty = Done(avg.PollNextTriggeringEvent());
            Assert.False(empty.HasEvent);
            Assert.False(events.IsTriggering);

            // A story that ends in another event triggers it.
            bool called = false;
            // RequestTriggerEvent returns an iterator that nothing drives on its own, so the test
            // steps it with MoveNext until it ends and the callback has run.
            var trigger = avg.RequestTriggerEvent(8, () => called = true);
            Until(() => !trigger.MoveNext(), "the triggered event");
            Assert.True(called);
            Assert.True(events.IsTriggering);
            Assert.Equal(8u, ServerPlayer.TriggeringEventId);
        }

        [Fact]
        public void AStoryEventPollThatTimedOutIsAskedAgain()
        {
            var go = new GameObject("avg");
            go.SetActive(false);
            SubSceneAvg avg = go.AddComponent<SubSceneAvg>();
            // With the server stopped, the poll can end only by timing out.
            Server.Stop();

            SubSceneAvgRequest first = Done(avg.PollNextTriggeringEvent());
            Assert.True(first.TimeOut);
            // A timed-out poll is not reused; the next call makes a new request.
            Assert.NotSame(first, avg.PollNextTriggeringEvent());
        }

        [Fact]
        public void LessonLoadingGroupsRunFromTheLowestNumberUp()
        {
            // SubSceneEdu puts its play-info request in a lower group than the loaders that read the reply.
            var order = new List<int>();
            // Records its group on the first MoveNext; the order the list is filled in is the
            // order the groups ran.
            IEnumerator Step(int group)
            {
                order.Add(group);
                yield break;
            }
            var aggregator = new CoroutineAggregator();
            // Added in descending order 4, 2, 0, but the assert expects 0, 2, 4, so the run order
            // comes from the group number and not the insertion order.
            aggregator.AddCoroutine(Step(4), 4);
            aggregator.AddCoroutine(Step(2), 2);
            aggregator.AddCoroutine(Step(0), 0);
            IEnumerator run = aggregator.ExecuteAll();
            // Steps the aggregate iterator to its end synchronously, without a coroutine runner.
            while (run.MoveNext())
            {
            }
            Assert.Equal(new[] { 0, 2, 4 }, order);
        }

        [Fact]
        public void LessonErrnoRepliesReachTheRequestAndTheEvent()
        {
            PlayerEdu edu = Player.Instance.PlayerEdu;
            var events = Record(edu.Event, EduEventType.TODAY_OVER, EduEventType.LESSON_RESULTS);

            // No lesson planned: the code SceneRoutine reroutes the day on.
            EduResultsRpcRequest results = Done(edu.SendGetResultsRpcRequest());
            Assert.Equal(EduExcptionNo.GET_WRONG_SCHEDULE_ID, results.Error.No);
            Assert.Null(edu.GetTodayEduPlayInfo());

            // Ending the show of another day than today is refused on the event.
            Plan(1);
            Assert.Null(Done(edu.SendGetResultsRpcRequest()).Error);
            // The client's day is 2 here, so asking to end day 3 must be refused.
            EduShowOverRpcRequest over = edu.SendClientShowOver(3);
            // Three events are expected: the failed results, the successful results and the
            // refused TODAY_OVER. The error comes as a reply, not a timeout.
            Until(() => events.Count == 3, "the show-over reply");
            Assert.Equal(EduExcptionNo.CLIENT_DAY_NOT_MATCH, Done(over).Error.No);
            Assert.False(over.TimeOut);
            Assert.Equal(new[] { EduEventType.LESSON_RESULTS, EduEventType.LESSON_RESULTS, EduEventType.TODAY_OVER }, events.Select(e => e.Key));
            Assert.Equal(new int?[] { EduExcptionNo.GET_WRONG_SCHEDULE_ID, null, EduExcptionNo.CLIENT_DAY_NOT_MATCH },
                events.Select(e => e.Value.Exception?.No));
            // The refused show-over leaves day 2's show still open on the server.
            Assert.False(ServerPlayer.EduDays[2].ShowOver);
        }

        [Fact]
        public void LessonDataAndMapEntriesAreAskedOnceThenServedFromTheModel()
        {
            ServerPlayer.MapLocks[5] = 1;
            int asked = 0;
            // Counts only requests with these two indexes; a total of 2 after four calls shows
            // that each second call was served from the client model.
            Server.RequestReceived += r => { if (r.index == 23 || r.index == 39) asked++; };
            Assert.Null(Done(Player.Instance.PlayerEdu.SendGetDataRpcRequest()).Error);
            Assert.Null(Done(Player.Instance.PlayerMap.SendGetEntryInfoReq()).Error);

            Assert.Null(Done(Player.Instance.PlayerEdu.SendGetDataRpcRequest()).Error);
            Assert.Null(Done(Player.Instance.PlayerMap.SendGetEntryInfoReq()).Error);
            Assert.Equal(2, asked);
            Assert.True(Player.Instance.PlayerMap.IsMapEntryUnlock(5));
        }

        [Fact]
        public void ScheduleVerifyOpensTheNextOutdoorDayAndTheShopEntryMarksTheStore()
        {
            Plan(Outdoor);
            ServerPlayer.MapLocks[21] = 1;
            PlayerMap map = Player.Instance.PlayerMap;

            Assert.Null(Done(map.SendScheduleVerifyReq()).Error);
            Until(() => Player.Instance.PlayerSchedule.Day == 2, "the outdoor day");
            Assert.False(map.IsEntered);
            Assert.Null(Done(map.SendMapIdSelectedReq(21)).Error);
            Assert.Equal(21, map.GetMapId(2));
            Assert.True(map.IsEnteredShop);
        }

        [Fact]
        public void MapErrnoRepliesBecomeMapExceptionsWithTheirDayOrMap()
        {
            PlayerMap map = Player.Instance.PlayerMap;
            var events = Record(map.Event, MapEventType.GET_RPC_ERROR, MapEventType.SET_IS_DONE);

            // Today and tomorrow are not outdoor: both verifies end the map.
            MapException login = (MapException)Done(map.SendLoginVerifyReq()).Error;
            Assert.Equal(MapExceptionNo.RPC_PROGRESS_ERROR, login.No);
            Assert.Contains("day 1", login.Message);
            MapException schedule = (MapException)Done(map.SendScheduleVerifyReq()).Error;
            Assert.Equal(MapExceptionNo.RPC_SCHEDULE_ERROR, schedule.No);
            Assert.Contains("day 2", schedule.Message);
            Assert.Equal(new[] { MapEventType.GET_RPC_ERROR, MapEventType.SET_IS_DONE, MapEventType.GET_RPC_ERROR, MapEventType.SET_IS_DONE },
                events.Select(e => e.Key));
            // The error events carry errno 1 for the login verify and 2 for the schedule verify.
            Assert.Equal(new[] { 1, 2 }, events.Where(e => e.Key == MapEventType.GET_RPC_ERROR).Select(e => e.Value.errno));

            Plan(Outdoor);
            Assert.Null(Done(map.SendScheduleVerifyReq()).Error);
            ServerPlayer.MapLocks[5] = 1;
            ServerPlayer.MapLocks[6] = 0;
            // The map selections are checked in order: id 99 does not exist, 6 is locked, 5
            // succeeds, and 5 again is refused as a re-entry. After all of them, day 2 still keeps
            // map 5.
            MapException unknown = (MapException)Done(map.SendMapIdSelectedReq(99)).Error;
            Assert.Equal(MapExceptionNo.RPC_ENTRYEXIST_ERROR, unknown.No);
            Assert.Contains("ID 99", unknown.Message);
            MapException locked = (MapException)Done(map.SendMapIdSelectedReq(6)).Error;
            Assert.Equal(MapExceptionNo.RPC_LOCKSTATUS_ERROR, locked.No);
            Assert.Contains("ID 6", locked.Message);
            Assert.Null(Done(map.SendMapIdSelectedReq(5)).Error);
            Assert.Equal(MapExceptionNo.RPC_REENTRANCE_ERROR, Done(map.SendMapIdSelectedReq(5)).Error.No);
            Assert.Equal(5, map.GetMapId(2));
        }
    }
}
