/*
 * Tests of PlayerMission against the server's player state. Assist missions come from AssistPool
 * through a poll, pass their day with NextDay and are rewarded at the start menu; the poke round
 * that follows is checked for its count, recorded slots and refusals. Part-time jobs come from
 * JobPool and are driven through SendJobOperateReq's operate codes for poll, take, collect,
 * refresh and abort, with the fees checked on the server's balances. A PokeItem built by the level
 * builder is checked for when it shows an item count. Refusals are checked by exception number and
 * the hex code ending the message.
 */
using System.Collections.Generic;
using System.Reflection;
using Game.Backpack;
using Game.Form.Row;
using Game.Gui.Component;
using Game.Play;
using Game.Play.Currency;
using Game.Play.Mission;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs: missions and part-time jobs through PlayerMission (Mission 41/42): the assist mission an assist poll gives,
    // its reward once its day has passed and the poke round it opens (SubScenePoke), and the part-time jobs of SubSceneJob
    // (JobOperate: 0 poll, 1 take or collect, 2 refresh, 3 abort), each complete once its day has passed.
    public class MissionTests : LoggedInGame
    {
        /// <summary>
        /// Passed as the second argument of every SendJobOperateReq here.
        /// </summary>
        const int HomeJob = 3;
        /// <summary>
        /// Item id of the assist reward, whose design row is installed before the reward arrives;
        /// the slot test reuses it.
        /// </summary>
        const int Ticket = 10101;

        /// <summary>An assist poll gives the mission, a day passes and its reward is taken at the start menu.</summary>
        void RewardAnAssistMission(PlayerMission mission)
        {
            // The start menu comes first, because the reward's notice reads both SceneGlobal and
            // the current scene.
            AtStartMenu();
            DesignTables.Items(new ItemDesignData { id = Ticket, type = 101 });
            Done(Player.Instance.PlayerBackpack.SendBackpackReq(), "backpack");
            // The poll hands out pool entries in order: 301 now, 302 on the poll after the reward.
            ServerPlayer.AssistPool.AddRange(new uint[] { 301, 302 });
            Done(mission.SendAssistPollReq(), "assist poll");
            NextDay();
            // No error is allowed here, so every caller goes on from a rewarded mission.
            Assert.Null(Done(mission.SendAssistRewardReq(), "assist reward").Error);
        }

        [Fact]
        public void GivenAssistMissionIsRewardedAfterItsDayAndOpensAPokeRoundThatEndsOnSlotZero()
        {
            PlayerMission mission = Player.Instance.PlayerMission;
            var poked = new List<int>();
            bool rewarded = false;
            mission.Event.AddListener(MissionEventType.ASSIST_REWARD, e => rewarded = true);
            // Value1 is the slot each poke selects, recorded in order.
            mission.Event.AddListener(MissionEventType.POKE_SLOT_SELECT, e => poked.Add((int)e.Value1));

            RewardAnAssistMission(mission);
            Assert.Equal(301, mission.NewAssist);
            Assert.True(rewarded);
            Until(() => Player.Instance.PlayerBackpack.GetItemCount(Ticket) == 1, "the reward");
            Assert.Null(Done(mission.SendAssistPokeInfoReq(), "poke info").Error);
            Assert.Equal(3, mission.PokeInfo.count);
            Assert.Empty(mission.PokeInfo.slot);
            Assert.Null(Done(mission.SendAssistPokeReq(4), "poke").Error);
            // Slot 0 is recorded like slot 4, after it.
            Assert.Null(Done(mission.SendAssistPokeReq(0), "finish").Error);

            Assert.Equal(new[] { 4, 0 }, poked);
            Assert.Equal(new[] { 4, 0 }, mission.PokeInfo.slot);
            // A second poll after the reward gives the pool's next entry.
            Done(mission.SendAssistPollReq(), "the next assist");
            Assert.Equal(302, mission.NewAssist);
        }

        [Fact]
        public void APokedSlotShowsTheCountOfAConsumableAndNotOfEquipment()
        {
            // Built inactive, filled through Levels.Fill by reflection and only then activated, so
            // the slot starts with its references set.
            var root = new GameObject("slot");
            root.SetActive(false);
            PokeItem slot = root.AddComponent<PokeItem>();
            typeof(Levels).GetMethod("Fill", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { slot, root });
            root.SetActive(true);
            var amount = (UILabel)GlobalScene.Get(slot, "_itemAmountLabel");

            // A potion with amount 3 shows its count label reading 3; a weapon with amount 1 hides
            // the label.
            slot.SetItemInfo(new ItemDesignData { id = Ticket, type = (int)ItemType.Potion }, 3);
            Assert.True(amount.gameObject.activeSelf);
            Assert.Equal("3", amount.text);
            slot.SetItemInfo(new ItemDesignData { id = 501, type = (int)ItemType.Weapon }, 1);
            Assert.False(amount.gameObject.activeSelf);
        }

        [Fact]
        public void PokeOfAPokedSlotOrBeyondTheCountIsRefused()
        {
            // With the count set to 2, slots 1 and 2 are taken and slot 3 is refused as beyond it.
            ServerPlayer.AssistPokes = 2;
            PlayerMission mission = Player.Instance.PlayerMission;
            RewardAnAssistMission(mission);
            Done(mission.SendAssistPokeInfoReq(), "poke info");
            Done(mission.SendAssistPokeReq(1), "poke");

            // The same slot a second time is refused and leaves the slot list as it was.
            MissionRpcReq again = Done(mission.SendAssistPokeReq(1), "poke again");
            Done(mission.SendAssistPokeReq(2), "poke");
            MissionRpcReq beyond = Done(mission.SendAssistPokeReq(3), "poke beyond");

            foreach (MissionRpcReq refused in new[] { again, beyond })
            {
                Assert.Equal(MissionExceptionNo.RPC_UNKNOWN_ERROR, refused.MissionException.No);
                Assert.EndsWith("(0x0012)", refused.MissionException.Message);
            }
            // Only the accepted pokes are kept, in order.
            Assert.Equal(new[] { 1, 2 }, mission.PokeInfo.slot);
        }

        [Fact]
        public void PartTimeJobIsOfferedTakenCompletedByItsDayAndPaysOnCollect()
        {
            // Jobs are offered in pool order: 2001 first, 2002 once the first is collected.
            ServerPlayer.JobPool.AddRange(new uint[] { 2001, 2002 });
            PlayerMission mission = Player.Instance.PlayerMission;

            // Operate 0 polls: an offered job can be refreshed but not aborted.
            Assert.Null(Done(mission.SendJobOperateReq(0, HomeJob), "poll").Error);
            Assert.Equal(2001, mission.JobInfo.id);
            Assert.True(mission.JobInfo.refreshable);
            Assert.False(mission.JobInfo.abortable);
            // Operate 1 takes the job: start becomes 1, and the abort and refresh flags swap.
            Assert.Null(Done(mission.SendJobOperateReq(1, HomeJob), "take").Error);
            Assert.Equal(1, mission.JobInfo.start);
            Assert.True(mission.JobInfo.abortable);
            Assert.False(mission.JobInfo.refreshable);
            Assert.False(mission.JobInfo.complete);

            // Completion shows only after a day has passed and a new poll fetches the job.
            NextDay();
            Done(mission.SendJobOperateReq(0, HomeJob), "poll");
            Assert.True(mission.JobInfo.complete);
            Assert.False(mission.JobInfo.abortable);
            // Operate 1 on a complete job collects it.
            Assert.Null(Done(mission.SendJobOperateReq(1, HomeJob), "collect").Error);

            // The balance can change frames after the request is done, so it is waited for.
            Until(() => Player.Instance.PlayerCurrency.Balance(CurrencyType.Gold) == 20000, "the job's gold");
            // After the collect the next pool job is on offer, not started and not complete.
            Assert.Equal(2002, mission.JobInfo.id);
            Assert.Equal(0, mission.JobInfo.start);
            Assert.False(mission.JobInfo.complete);
        }

        [Fact]
        public void OfferedJobIsRefreshedForGemsAndOnlyATakenJobAbortedForGold()
        {
            // Just the fees the client names.
            ServerPlayer.Balances[1] = (long)MissionJobOperateCurrency.Refresh;
            // Index 1 holds exactly the refresh fee and index 2 exactly the abort fee, so each
            // falls to zero after one paid operation.
            ServerPlayer.Balances[2] = (long)MissionJobOperateCurrency.Abort;
            ServerPlayer.JobPool.AddRange(new uint[] { 2001, 2002 });
            PlayerMission mission = Player.Instance.PlayerMission;
            Done(mission.SendJobOperateReq(0, HomeJob), "poll");

            // Operate 2 refreshes the offer to the pool's next job, 2002.
            Assert.Null(Done(mission.SendJobOperateReq(2, HomeJob), "refresh").Error);
            Assert.Equal(2002, mission.JobInfo.id);
            // Aborting a job that is only offered is refused with its own code.
            MissionRpcReq abortOffered = Done(mission.SendJobOperateReq(3, HomeJob), "abort an offered job");
            Done(mission.SendJobOperateReq(1, HomeJob), "take");
            // Refreshing a taken job is refused with a different code.
            MissionRpcReq refreshTaken = Done(mission.SendJobOperateReq(2, HomeJob), "refresh a taken job");
            Assert.Null(Done(mission.SendJobOperateReq(3, HomeJob), "abort").Error);

            Assert.EndsWith("(0x0035)", abortOffered.MissionException.Message);
            Assert.EndsWith("(0x0034)", refreshTaken.MissionException.Message);
            // After the abort JobInfo shows job 2001 with start 0.
            Assert.Equal(2001, mission.JobInfo.id);
            Assert.Equal(0, mission.JobInfo.start);
            // Both balances are spent: each fee was taken once.
            Assert.Equal(0, ServerPlayer.Balances[1]);
            Assert.Equal(0, ServerPlayer.Balances[2]);
        }
    }
}
