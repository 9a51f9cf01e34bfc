using System.Linq;
using Game.Play;
using Game.Play.Battle;
using Game.Play.Currency;
using Game.Play.Schedule;
using Xunit;

namespace Tests
{
    // Job: a battle, started by a story event's action. PlayerBattle verifies the battle's status, then plays a
    // strategy each round until the result and its rewards come.
    public class BattleTests : WeekGame
    {
        // The enemy plays Attack, Precision, Dodge; Dodge beats Attack, Attack Precision, Precision Dodge.
        static readonly int[] Winning = { (int)BattleStrategy.Dodge, (int)BattleStrategy.Attack, (int)BattleStrategy.Precision };

        [Fact]
        public void StatusVerifyStartsTheBattleAndThreeRoundsEndItWithRewards()
        {
            // The argument 201 becomes the enemy that the status verify reports below.
            StoryEvent(9, "{\"id\":7,\"args\":[201]}");
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            PlayerBattle battle = Player.Instance.PlayerBattle;
            // Record keeps the listed event types in arrival order, and the last assertion
            // compares that whole sequence.
            var events = Record(battle.Event, BattleEventType.SET_INFO_COMPLETE, BattleEventType.START_PERFORM, BattleEventType.SET_IS_DONE);

            Assert.Null(Done(battle.SendStatusVerifyReq()).Error);
            Assert.Equal(201, battle.BaseInfo.enemy);
            // A fresh battle has no round points; each accepted round adds one.
            Assert.Empty(battle.BaseInfo.point);
            Assert.False(battle.IsBattleFinished);
            for (int round = 0; round < 3; round++)
            {
                // Winning[round] counters the enemy's strategy for that round, so every round is a
                // Win. Round 0, for example, plays Dodge against Attack.
                Assert.Null(Done(battle.SendAssistSelectedReq(Winning[round], 0, (int)BattleAssistType.Self)).Error);
                Assert.Equal(round + 1, battle.BaseInfo.point.Count);
                Assert.Equal((int)BattleRestraint.Win, battle.PerformInfo.restraint);
            }
            // Three won rounds give WinNormal, rank S, 300 score and 300 money, and no items.
            Assert.Equal((int)BattleResult.WinNormal, battle.PerformInfo.result);
            Assert.True(battle.IsBattleFinished);
            Assert.Equal((int)BattleRank.S, battle.ResultInfo.rank);
            Assert.Equal(300, battle.ResultInfo.score);
            Assert.Equal(300, battle.ResultInfo.money);
            Assert.Empty(battle.ResultInfo.item);
            // The gold comes in a separate push, so the test waits for it instead of asserting at
            // once.
            Until(() => Player.Instance.PlayerCurrency.Balance(CurrencyType.Gold) == 300, "the gold");

            // Once it is over, the status verify reports no battle.
            Assert.Null(Done(battle.SendStatusVerifyReq()).Error);
            Assert.True(battle.IsBattleFinished);
            // The second verify adds no SET_INFO_COMPLETE: one info event, one START_PERFORM per
            // round, then one SET_IS_DONE.
            Assert.Equal(new[] { BattleEventType.SET_INFO_COMPLETE, BattleEventType.START_PERFORM, BattleEventType.START_PERFORM,
                BattleEventType.START_PERFORM, BattleEventType.SET_IS_DONE }, events.Select(e => e.Key));
        }

        [Fact]
        public void TheChosenAssistLendsItsBattleAidWhichWinsADraw()
        {
            // The aid 601, competitor 201, tomorrow planned as MatialCompetition and the next-day
            // check together set up the battle in which the assisting player's aid is offered.
            ServerPlayer.OtherPlayers["A0000002"].BattleAid = 601; // the aid that player carries
            ServerPlayer.Competitors.Add(201);
            Done(Player.Instance.PlayerFriend.SendSetAssistReq("A0000002"), "set assist");
            PlayerSchedule schedule = Player.Instance.PlayerSchedule;
            schedule[schedule.Day + 1] = (int)ScheduleIdDefine.MatialCompetition;
            Done(schedule.SendSetScheduleReq(false, 0), "the plan");
            Done(Player.Instance.PlayerCompetition.SendCheckNextDayReq(), "the competition day");
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            PlayerBattle battle = Player.Instance.PlayerBattle;

            Assert.Null(Done(battle.SendStatusVerifyReq()).Error);
            Assert.Equal(601, battle.BaseInfo.friendAssist);
            // The enemy opens with Attack: Attack against it draws, and the friend's aid wins the draw.
            Assert.Null(Done(battle.SendAssistSelectedReq((int)BattleStrategy.Attack, 601, (int)BattleAssistType.Friend)).Error);
            // A draw won by the aid gives WinRound, and the aid's id is recorded as used.
            Assert.Equal((int)BattleResult.WinRound, battle.PerformInfo.result);
            Assert.Equal(new[] { 601 }, battle.BaseInfo.usedFriendAssist);
        }

        [Fact]
        public void BattleErrnoRepliesBecomeBattleExceptions()
        {
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            PlayerBattle battle = Player.Instance.PlayerBattle;
            var events = Record(battle.Event, BattleEventType.GET_RPC_ERROR, BattleEventType.SET_IS_DONE);

            // No battle in progress: the client ends it as well.
            Assert.Equal(BattleExceptionNo.RPC_PROGRESS_ERROR, Done(battle.SendAssistSelectedReq(1, 0, 1)).Error.No);
            // The failed request ends the client's battle: GET_RPC_ERROR, then SET_IS_DONE, with
            // the server's errno 1 in the first event.
            Assert.Equal(new[] { BattleEventType.GET_RPC_ERROR, BattleEventType.SET_IS_DONE }, events.Select(e => e.Key));
            Assert.Equal(1, events[0].Value.errno);

            StoryEvent(9, "{\"id\":7,\"args\":[201]}");
            // Strategy 9 is refused as a mode error whose message names the mode.
            BattleException mode = (BattleException)Done(battle.SendAssistSelectedReq(9, 0, 1)).Error;
            Assert.Equal(BattleExceptionNo.RPC_MODE_ERROR, mode.No);
            Assert.Contains("mode: 9", mode.Message);
            Assert.Null(Done(battle.SendAssistSelectedReq((int)BattleStrategy.Attack, 301, (int)BattleAssistType.Self)).Error);
            Assert.Equal(301, battle.PerformInfo.assist);
            // The same Self assist a second time in one battle is refused with RPC_ASSIST_ERROR.
            BattleException assist = (BattleException)Done(battle.SendAssistSelectedReq((int)BattleStrategy.Attack, 301, (int)BattleAssistType.Self)).Error;
            Assert.Equal(BattleExceptionNo.RPC_ASSIST_ERROR, assist.No);
            Assert.Contains("id: 301", assist.Message);
            // Only the accepted round scored; the refused requests add no point.
            Assert.Single(battle.BaseInfo.point);
        }
    }
}
