using Game.Form.Row;
using Game.Play;
using Game.Play.Currency;
using Game.Play.Friend;
using Game.Play.Schedule;
using Xunit;

namespace Tests
{
    // Job: plan the week: SubSceneSchedule buys a schedule ticket and hands the plan on, SubSceneAssist picks the
    // friend to assist and sends the plan (Schedule 51/52, Friend 29/30); the plan set starts the routine.
    public class ScheduleTests : WeekGame
    {
        /// <summary>
        /// Item id of the ticket; the test registers it as an item with design type 101.
        /// </summary>
        const int AdvancedTicket = 10101;

        [Fact]
        public void WeekIsPlannedWithATicketAndAFriendToAssistAndTheRoutineStarts()
        {
            // 100 gems; the ticket's price of 30 leaves 70, as awaited below.
            ServerPlayer.Balances[1] = 100;
            DesignTables.Items(new ItemDesignData { id = AdvancedTicket, type = 101 });
            Player player = Player.Instance;
            PlayerSchedule schedule = player.PlayerSchedule;
            PlayerFriend friend = player.PlayerFriend;
            Done(player.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gem), "balance");
            Done(player.PlayerBackpack.SendBackpackReq(), "backpack");
            Done(schedule.SendQuotaReq(), "quota");
            Assert.True(schedule.EnableQuota);
            Assert.Equal(1, schedule.ScheduleQuota);

            schedule.SendBuyScheduleItemReq(AdvancedTicket, 30);
            Until(() => player.PlayerBackpack.GetItemCount(AdvancedTicket) == 1, "the ticket");
            Until(() => player.PlayerCurrency.Balance(CurrencyType.Gem) == 70, "the ticket's price");

            Done(friend.SendGetAssistListReq(), "assist list");
            // NowAssist is set before the request, and the SET_ASSIST event must carry that same
            // object.
            friend.NowAssist = friend.AssistList["A0000002"];
            FriendEvent assistSet = null;
            friend.Event.AddListener(FriendEventType.SET_ASSIST, e => assistSet = e);
            Done(friend.SendSetAssistReq("A0000002"), "set assist");
            Assert.Equal(FriendErrno.Success, assistSet._errno);
            Assert.Same(friend.NowAssist, assistSet._assistStruct);
            // The client's day is 1 at this point, so these six ids fill days 2 to 7, and the last
            // one, 23, lands on day 7 as the asserts below read it.
            int[] week = { 1, 2, 3, 4, 5, 23 };
            for (int i = 0; i < week.Length; i++)
            {
                schedule[schedule.Day + 1 + i] = week[i];
            }
            bool started = false;
            schedule.Event.AddListener(ScheduleEvent.SCHEDULE_START, e => started = true);

            // Sending the plan uses up the single quota (1 to 0) and the ticket, records the
            // assist account and raises SCHEDULE_START.
            Assert.Null(Done(schedule.SendSetScheduleReq(false, AdvancedTicket), "set schedule").Error);

            Assert.True(started);
            Assert.Equal("A0000002", ServerPlayer.AssistAcc);
            Assert.Equal(23u, ServerPlayer.Plan[7]);
            Assert.Equal(0u, ServerPlayer.ScheduleQuota);
            Until(() => player.PlayerBackpack.GetItemCount(AdvancedTicket) == 0, "the ticket used");
            Done(schedule.SendScheduleReq(), "schedule");
            Assert.Equal(23, schedule[7]);
            Assert.Equal(AdvancedTicket, schedule.UseItemId);
        }

        [Fact]
        public void PlanOverTheQuotaIsRefusedAndTheWeekCleared()
        {
            Plan(1); // takes the one quota
            PlayerSchedule schedule = Player.Instance.PlayerSchedule;
            bool started = false;
            schedule.Event.AddListener(ScheduleEvent.SCHEDULE_START, e => started = true);
            for (int i = 1; i <= 6; i++)
            {
                schedule[schedule.Day + i] = 2;
            }

            // With no quota left the server refuses the plan; the client then clears the six days
            // it had written.
            schedule.SendSetScheduleReq(false, 0);

            Until(() => schedule[schedule.Day + 6] == 0, "the week cleared");
            Assert.False(started);
            // The server still holds only the single day that Plan(1) set.
            Assert.Equal(1u, Assert.Single(ServerPlayer.Plan).Value);
        }

        [Fact]
        public void QuotaIsBoughtWithGemsAtARisingPriceWhileTheGemsLast()
        {
            // Two purchases cost 150 + 300, which takes 500 down to 50 and quota from 1 to 3.
            ServerPlayer.Balances[1] = 500;
            Player player = Player.Instance;
            PlayerSchedule schedule = player.PlayerSchedule;
            Done(player.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gem), "balance");
            Done(schedule.SendQuotaReq(), "quota");
            int added = 0;
            schedule.Event.AddListener(ScheduleEvent.ADD_QUOTA, e => added++);

            schedule.SendAddQuotaReq(150);
            Until(() => added == 1, "the first quota");
            schedule.SendAddQuotaReq(300);
            Until(() => added == 2, "the second quota");
            Assert.Equal(3, schedule.ScheduleQuota);
            Assert.Equal(2, schedule.AddQuotaTimes);
            Until(() => player.PlayerCurrency.Balance(CurrencyType.Gem) == 50, "the prices taken");

            // A third price of 600 exceeds the 50 gems left, so no ADD_QUOTA follows and both the
            // quota and the balance stay as they were.
            schedule.SendAddQuotaReq(600);
            Done(schedule.SendQuotaReq(), "quota");

            Assert.Equal(2, added);
            Assert.Equal(3, schedule.ScheduleQuota);
            Assert.Equal(50, ServerPlayer.Balances[1]);
        }
    }
}
