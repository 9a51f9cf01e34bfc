/*
 * Runs the martial competition on a week schedule. The first test plans the competition and seeds
 * three competitors, a start position and an opening average on the server. PlayerCompetition then
 * goes from entry the day before, through the competitor list, to one battle per competitor in
 * PlayerBattle, the battle-end status and the ending. Record captures the competition events so
 * their order can be asserted. The second test asks for competitors on a day that is not the
 * competition and checks that the schedule error ends it.
 */
using System.Linq;
using Game.Play;
using Game.Play.Battle;
using Game.Play.Competition;
using Xunit;

namespace Tests
{
    // Job: the martial competition. PlayerCompetition enters it the day before, gets the competitors, and after the
    // battles against them (PlayerBattle) checks the phase and ends it.
    public class CompetitionTests : WeekGame
    {
        const int Competition = 0x18;

        [Fact]
        public void CompetitionOpensListsCompetitorsMovesWithItsBattlesAndEnds()
        {
            Plan(Competition);
            ServerPlayer.Competitors.AddRange(new uint[] { 21, 22, 23 });
            ServerPlayer.CompetitionPosition = 2;
            ServerPlayer.CompetitionAvgs[(uint)CompetitionPhase.Opening] = 150;
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            PlayerCompetition competition = Player.Instance.PlayerCompetition;
            PlayerBattle battle = Player.Instance.PlayerBattle;
            var events = Record(competition.Event, CompetitionEventType.ON_OPEN_COMPETITION, CompetitionEventType.SET_IS_DONE,
                CompetitionEventType.ON_COMPETITION_ENDING, CompetitionEventType.PHASE_VERIFIED);

            Assert.Null(Done(competition.SendCheckNextDayReq()).Error);
            Until(() => Player.Instance.PlayerSchedule.Day == 2, "the competition day");
            Assert.Equal(CompetitionPhase.Opening, competition.Phase);
            Assert.Equal(150, competition.NextAvg);
            Assert.True(competition.ShowOpAvg);
            Assert.Null(Done(competition.SendGetCompetitorReq()).Error);
            Assert.Equal(new[] { 21, 22, 23 }, competition.CompetitorList);
            // The server's position 2 reads as StartPosition 1, and the opponents' average is no
            // longer shown once the competitors are listed.
            Assert.Equal(1, competition.StartPosition);
            Assert.False(competition.ShowOpAvg);

            // One battle against each competitor, in turn; each moves the phase on.
            for (int i = 0; i < 3; i++)
            {
                Done(battle.SendStatusVerifyReq());
                Assert.Equal(21 + i, battle.BaseInfo.enemy);
                // Each battle repeats the attack choice until it finishes; battle i is against
                // competitor 21 + i.
                while (!battle.IsBattleFinished)
                {
                    Done(battle.SendAssistSelectedReq((int)BattleStrategy.Attack, 0, (int)BattleAssistType.Self));
                }
            }
            Assert.Null(Done(competition.SendGetStatusReq()).Error);
            Assert.Equal(CompetitionPhase.BattleEnd, competition.Phase);
            Assert.Null(Done(competition.SendCompetitionEndingReq()).Error);
            Assert.Equal(CompetitionPhase.Ending, competition.Phase);
            // Four events arrive in all, SET_IS_DONE ahead of the open event and the ending last.
            Assert.Equal(new[] { CompetitionEventType.SET_IS_DONE, CompetitionEventType.ON_OPEN_COMPETITION, CompetitionEventType.PHASE_VERIFIED,
                CompetitionEventType.ON_COMPETITION_ENDING }, events.Select(e => e.Key));
        }

        [Fact]
        public void DayThatIsNotTheCompetitionIsAScheduleErrorThatEndsIt()
        {
            ServerPlayer.CompetitionPhase = (uint)CompetitionPhase.Opening;
            PlayerCompetition competition = Player.Instance.PlayerCompetition;
            var done = Record(competition.Event, CompetitionEventType.SET_IS_DONE);
            Done(competition.SendGetStatusReq());
            Assert.Equal(CompetitionPhase.Opening, competition.Phase);

            // Asking for competitors on day 1 is refused with ScheduleError, which moves the phase
            // to NotCompetition and fires SET_IS_DONE once.
            CompetitionException today = (CompetitionException)Done(competition.SendGetCompetitorReq()).Error;
            Assert.Equal((int)CompetitionExceptionNo.ScheduleError, today.No);
            Assert.Contains("day 1", today.Message);
            Assert.Equal(CompetitionPhase.NotCompetition, competition.Phase);
            Assert.Single(done);
        }
    }
}
