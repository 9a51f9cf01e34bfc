/*
 * Checks the home hub's requests against the server. Each test seeds ServerPlayer, sends requests
 * through PlayerLoginBonus, PlayerMission and PlayerCommonInfo, and waits with Done or Until. It
 * then reads the client models, their events and the server's state. The first test walks the
 * start menu in order, from the login bonus and missions through a played week and its report to
 * the revert. Each of the others covers one rule: a bonus once a day, the daily list's order, a
 * refused reward, and when an event hint notice is raised.
 */
using System.Linq;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.Backpack;
using Game.Play.CommonInfo;
using Game.Play.Currency;
using Game.Play.LoginBonus;
using Game.Play.Mission;
using UnityEngine;
using Xunit;
using MissionEntry = Server.MissionEntry;

namespace Tests
{
    // Job: the home hub: the start menu's requests (SceneHome.SendRPC, SubSceneStartMenu): the login bonus, the
    // assist and daily missions and a daily reward, the weekly report and the revert to last week.
    public class HomeHubTests : WeekGame
    {
        [Fact]
        public void StartMenuGetsBonusMissionsAndWeeklyReportAndRevertsTheWeek()
        {
            AtStartMenu();
            var p = ServerPlayer;
            p.AssistMission = new MissionEntry { Id = 301, Type = 1, Goal = 5 };
            // Status 1 is the status the daily list puts first as claimable, so HasDailyReward
            // turns true after the daily info request.
            p.DailyMissions.Add(new MissionEntry { Id = 101, Type = 2, Status = 1 });
            p.Balances[1] = 100;
            // Gold 900 is what the weekly report records below as MoneyRecord.
            p.Balances[2] = 900;
            p.UnlockCg(11);
            Player player = Player.Instance;
            PlayerMission mission = player.PlayerMission;
            PlayerCommonInfo info = player.PlayerCommonInfo;
            bool bonus = false, dailyRewarded = false;
            player.PLayerLoginBonus.Event.AddListener(LoginBonusEventType.RECEIVE_LOGIN_BONUS, e => bonus = true);
            mission.Event.AddListener(MissionEventType.DAILY_REWARD, e => dailyRewarded = true);

            Assert.Null(Done(player.PLayerLoginBonus.SendLoginBonusReq(), "login bonus").Error);
            Assert.True(bonus);
            Assert.True(player.PLayerLoginBonus.hasBonus);
            Assert.Equal(1, player.PLayerLoginBonus.Streak);

            Done(mission.SendAssistPollReq(), "assist poll");
            Done(mission.SendAssistInfoReq(), "assist info");
            Done(mission.SendDailyInfoReq(), "daily info");
            Assert.True(mission.HasNewAssist);
            Assert.Equal(301, mission.NewAssist);
            Assert.Equal(301, mission.AssistMission.id);
            Assert.True(mission.HasDailyReward);
            Assert.Null(Done(mission.SendDailyRewardReq(101), "daily reward").Error);
            Assert.True(dailyRewarded);
            Assert.False(mission.HasDailyReward);

            // Home after a week of one lesson day: schedule end recorded the week and permits its revert.
            Plan(1);
            RunLessonDay();
            Done(player.PlayerSchedule.SendScheduleEndReq(), "schedule end");
            Done(player.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gem, CurrencyType.Gold), "balance");
            Done(info.SendEventHintReq(), "event hints");
            Done(info.SendAchievementInfoReq(), "achievement info");
            Done(info.SendRecordDataReq(), "weekly report");
            Assert.Equal(1, info.UnlockCG);
            Assert.True(info.RevertPermit);
            Assert.Equal(900, info.MoneyRecord);
            Assert.Equal(0, player.PlayerAttrs.GetTempBasicAttr(BasicAttrType.Strength));
            // After the day, Strength's temporary value is 0 and its original value is 10; the
            // revert below drops the original back to 0.
            Assert.Equal(10, player.PlayerAttrs.GetOriginalBasicAttr(BasicAttrType.Strength));

            // The revert's effects are waited on one by one, the day back to 1 and then last
            // week's attributes, while the home level reloads.
            info.SendRevertReq(true, false);
            Until(() => player.PlayerSchedule.Day == 1, "last week's day");
            Until(() => player.PlayerAttrs.GetOriginalBasicAttr(BasicAttrType.Strength) == 0, "last week's attributes");
            Assert.True(SingletonBase<SceneManager>.Instance.isLoading || Application.loadedLevelName == "home", "home not reloaded");
            // The gem balance falls from 100 to last week's 0, and the server has spent the revert
            // permit.
            Assert.Equal(0, player.PlayerCurrency.Balance(CurrencyType.Gem));
            Assert.False(p.RevertPermit);
        }

        [Fact]
        public void LoginBonusGivesItsItemOnceADay()
        {
            // A design row with this id lets the backpack count the bonus item.
            DesignTables.Items(new ItemDesignData { id = 10101, type = 101 });
            PlayerBackpack backpack = Player.Instance.PlayerBackpack;
            Done(backpack.SendBackpackReq(), "backpack");
            PlayerLoginBonus bonus = Player.Instance.PLayerLoginBonus;
            Done(bonus.SendLoginBonusReq(), "login bonus");
            Assert.True(bonus.hasBonus);
            Until(() => backpack.GetItemCount(10101) == 1, "the bonus item");
            // Cleared here so that the second request's effect on hasBonus is visible.
            bonus.hasBonus = false;
            int received = 0;
            bonus.Event.AddListener(LoginBonusEventType.RECEIVE_LOGIN_BONUS, e => received++);

            // A second request on the same day still raises the event, once, but grants no bonus,
            // keeps the streak at 1 and adds no item.
            Assert.Null(Done(bonus.SendLoginBonusReq(), "login bonus").Error);

            Assert.Equal(1, received);
            Assert.False(bonus.hasBonus);
            Assert.Equal(1, bonus.Streak);

            // A new day makes the next request grant again, giving streak 2 and a second item.
            NextDay();
            Done(bonus.SendLoginBonusReq(), "the next day's bonus");
            Assert.True(bonus.hasBonus);
            Assert.Equal(2, bonus.Streak);
            Until(() => backpack.GetItemCount(10101) == 2, "the next bonus item");
        }

        [Fact]
        public void DailyMissionsListClaimableFirstAndRewardedLast()
        {
            ServerPlayer.DailyMissions.AddRange(new[]
            {
                new MissionEntry { Id = 101, Type = 2, Status = 3 },
                new MissionEntry { Id = 102, Type = 2, Status = 0 },
                new MissionEntry { Id = 103, Type = 2, Status = 1 },
                new MissionEntry { Id = 104, Type = 2, Status = 2 },
            });

            Done(Player.Instance.PlayerMission.SendDailyInfoReq(), "daily info");

            // The list is ordered by status 1, 2, 0, 3, so claimable 103 comes first and rewarded
            // 101 last, not in the server's order of 101 to 104.
            Assert.Equal(new[] { 103, 104, 102, 101 }, Player.Instance.PlayerMission.DailyMission.Select(m => m.id));
        }

        [Theory]
        [InlineData(true, "(0x0011)")]
        [InlineData(false, "(0x0020)")]
        public void RewardOfAMissionNotAchievedIsRefused(bool assist, string errno)
        {
            // The pool entry and the poll give the player an assist mission to claim; both
            // missions keep status 0.
            ServerPlayer.AssistPool.Add(301);
            ServerPlayer.DailyMissions.Add(new MissionEntry { Id = 101, Type = 2 });
            PlayerMission mission = Player.Instance.PlayerMission;
            Done(mission.SendAssistPollReq(), "assist poll");
            bool rewarded = false;
            mission.Event.AddListener(assist ? MissionEventType.ASSIST_REWARD : MissionEventType.DAILY_REWARD, e => rewarded = true);

            MissionRpcReq req = Done(assist ? mission.SendAssistRewardReq() : mission.SendDailyRewardReq(101), "reward");

            // Both refusals come as RPC_UNKNOWN_ERROR; only the code at the end of the message
            // tells the two cases apart, and the server leaves the mission's status at 0.
            Assert.Equal(MissionExceptionNo.RPC_UNKNOWN_ERROR, req.MissionException.No);
            Assert.EndsWith(errno, req.MissionException.Message);
            Assert.False(rewarded);
            Assert.Equal(0u, assist ? ServerPlayer.AssistMission.Status : ServerPlayer.DailyMissions[0].Status);
        }

        [Fact]
        public void EventHintNoticeIsRaisedForANewOrChangedValueOnly()
        {
            ServerPlayer.EventHints[1] = 2;
            ServerPlayer.EventHints[2] = 5;
            PlayerCommonInfo info = Player.Instance.PlayerCommonInfo;
            Done(info.SendEventHintReq(), "event hints");
            Assert.True(info.GetEventHintNotice(1));
            info.SetEventHintNotice(1, false);
            info.SetEventHintNotice(2, false);
            // Both notices were cleared and only key 2 changes value, so the next request shows
            // which keys raise a notice again.
            ServerPlayer.EventHints[2] = 6;

            Done(info.SendEventHintReq(), "event hints");

            // The unchanged value of key 1 raises no notice; the changed value of key 2 does, and
            // its new value is stored.
            Assert.False(info.GetEventHintNotice(1));
            Assert.True(info.GetEventHintNotice(2));
            Assert.Equal(6, info.GetEventHint(2));
        }
    }
}
