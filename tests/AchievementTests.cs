/*
 * Exercises the achievement flow against the server's player state, and also directly on
 * AchievementModel. The constructor adds four design rows that every test shares: ids 1, 2 and 4
 * in Story, with 2 under 1 and not open by default, and id 3 in Battle. Seed puts an id on the
 * server as achieved and still awaiting its reward. LoadAchievements drives the global scene's
 * startup until the model is ready and a counted request has been seen. The last two tests feed
 * JSON into a fresh AchievementModel to pin down block loading, result order and parent linking.
 */
using System.Linq;
using Game.Common;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Play;
using Game.Play.Achievement;
using Server;
using Xunit;

namespace Tests
{
    // Job: achievements. SceneGlobal registers itself with PlayerAchievement (idx 57/58), loads the init data,
    // polls the results and hints each gained one (the server records it); SubSceneAchievement then claims the rewards.
    public class AchievementTests : SocialGame
    {
        /// <summary>
        /// Row arguments are id, group, name, parent id, default-open flag, reward item and count.
        /// Story's top level is therefore 1 and 4, with 2 reached only through its parent 1.
        /// </summary>
        public AchievementTests()
        {
            Achievements.Add(Row(1, GroupTypes.Story, "First steps", 0, true, ItemPotion, 2));
            Achievements.Add(Row(2, GroupTypes.Story, "Next steps", 1, false, ItemTicket, 1));
            Achievements.Add(Row(3, GroupTypes.Battle, "Victor", 0, true, ItemPotion, 1));
            Achievements.Add(Row(4, GroupTypes.Story, "Story teller", 0, true, ItemTicket, 3));
            // The hint fills this format with the gained row's name, so gaining id 3 shows "New:
            // Victor".
            SysMsgTexts[SysMsgID.AchievementNewAchieved] = "New: {0}";
        }

        private static AchievementDesignData Row(int id, GroupTypes type, string name, int parent, bool open, int item, int count)
        {
            return new AchievementDesignData
            {
                id = id, Type = type, Name = name, ParentID = parent, DefaultOpen = open,
                Reward = new AchievementDesignData.AchievementDesignRewardData { ItemID = item, ItemCount = count },
            };
        }

        /// <summary>
        /// Adds the id to the server's achieved set and records its reward, under a group number,
        /// in the unrewarded map. The first test shows both being read at load: id 1 comes back
        /// achieved and unrewarded.
        /// </summary>
        private void Seed(uint id, uint group, uint item, uint count)
        {
            ServerPlayer.AchievementsAchieved.Add(id);
            ServerPlayer.AchievementsUnrewarded[id] = new UnrewardedAchievement { Group = group, ItemId = item, ItemCount = count };
        }

        /// <summary>What SceneGlobal does first: registers, loads the init data and polls until no result is left.</summary>
        private void LoadAchievements()
        {
            int polls = 0;
            // Counts requests on index 57 whose first uint32 argument is 18. It is subscribed
            // before ShowAchievementHint, so the first such request is not missed.
            Server.RequestReceived += r => { if (r.index == 57 && r.uint32[0].args[0] == 18) polls++; };
            Global.ShowAchievementHint();
            // Waits for two things: the model must be ready, and at least one counted request must
            // have reached the server.
            Until(() => Player.Instance.PlayerAchievement.IsReady && polls > 0, "achievements");
        }

        [Fact]
        public void AchievementsLoadTheGainedOneIsHintedAndItsRewardClaimed()
        {
            Seed(1, 1, ItemPotion, 2);
            ServerPlayer.AchievementsOpened.Add(2);
            ServerPlayer.AchievementPoint = 40;
            // One pending result is queued for id 3, which the poll returns. The reward stored for
            // id 3 is what the later claim of 3 pays out.
            ServerPlayer.AchievementResults.Add("{\"type\":2,\"data\":{\"id\":3}}");
            ServerPlayer.AchievementRewards[3] = new UnrewardedAchievement { Group = 3, ItemId = ItemPotion, ItemCount = 1 };
            // Loads the backpack before any claim, so the potion count starts from the items
            // seeded, and none were.
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            int polls = 0;
            Server.RequestReceived += r => { if (r.index == 57 && r.uint32[0].args[0] == 18) polls++; };

            Global.ShowAchievementHint();
            // Two counted requests are needed: the first returns the queued result and the second
            // finds none left, so the hint has been shown by then.
            Until(() => polls == 2, "the result and then none");
            PlayerAchievement achievements = Player.Instance.PlayerAchievement;
            Assert.Equal("New: Victor", GlobalScene.HintMessage(Global));
            Assert.Equal(40, achievements.GetPoint());
            // Story's top level is ordered 1 then 4; id 2 appears only as the child of 1 because
            // its ParentID is 1.
            Achievement first = achievements.GetTopLevelListByTypeAndCharacter(GroupTypes.Story).First();
            Assert.Equal(new[] { 1, 4 }, achievements.GetTopLevelListByTypeAndCharacter(GroupTypes.Story).Select(a => a.ID));
            Assert.True(first.IsAchieved && first.IsUnrewarded);
            Assert.Equal(2, first.Children.Single().ID);

            bool rewarded = false;
            // The reward event has fired by the time the claim is done, so the flag can be checked
            // right after Done.
            Global.Event.AddListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD, e => rewarded = true);
            Assert.Null(Done(achievements.ReceiveRewardItem(1)).Error);
            Assert.True(rewarded);
            // GetReward holds the last claimed reward: id 1, paying 2 potions as seeded.
            AchievementReward reward = achievements.GetReward();
            Assert.Equal(1, reward.ID);
            Assert.Equal(ItemPotion, reward.Items.Single().ID);
            Assert.Equal(2, reward.Items.Single().Amount);
            Assert.False(first.IsUnrewarded);
            // Id 3 is still unrewarded after claiming 1, so HasUnrewarded stays true until the
            // second claim.
            Assert.True(achievements.HasUnrewarded());
            Assert.Null(Done(achievements.ReceiveRewardItem(3)).Error);
            Assert.False(achievements.HasUnrewarded());
            // The count is polled rather than asserted, since the backpack updates after the
            // claims finish: 0 seeded, plus 2 from id 1, plus 1 from id 3, gives 3.
            Until(() => Player.Instance.PlayerBackpack.GetItemCount(ItemPotion) == 3, "the rewards in the backpack");
        }

        [Fact]
        public void RewardAllClearsTheGroupAndRefusedClaimsComeBackAsErrors()
        {
            Seed(1, 1, ItemPotion, 2);
            Seed(4, 1, ItemTicket, 3);
            Seed(3, 3, ItemPotion, 1);
            LoadAchievements();
            PlayerAchievement achievements = Player.Instance.PlayerAchievement;
            bool all = false;
            Global.Event.AddListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD_ALL, e => all = true);

            // Claiming all for Story clears 1 and 4 but leaves 3, which was seeded under group 3,
            // so HasUnrewarded remains true.
            Assert.Null(Done(achievements.ReceiveRewardItemAll((int)GroupTypes.Story)).Error);
            Assert.True(all);
            Assert.All(achievements.GetTopLevelListByTypeAndCharacter(GroupTypes.Story), a => Assert.False(a.IsUnrewarded));
            Assert.True(achievements.HasUnrewarded());

            // A second claim of 1 is refused by the server and surfaces as the request's Error,
            // not as a thrown exception.
            Assert.Equal(AchievementExceptionNo.RPC_REWARD_ERROR, Done(achievements.ReceiveRewardItem(1)).Error.No);
            // Great has nothing to claim and gives the claim-all error number; Battle's id 3 is
            // untouched by both refusals.
            Assert.Equal(AchievementExceptionNo.RPC_REWARD_ALL_ERROR, Done(achievements.ReceiveRewardItemAll((int)GroupTypes.Great)).Error.No);
            Assert.True(achievements.GetTopLevelListByTypeAndCharacter(GroupTypes.Battle).Single().IsUnrewarded);
        }

        [Fact]
        public void RequestsNeedAHandlerAndAllButInitDataAReadyModel()
        {
            // Without RegisterHandler even the init-data request throws INVALID_HANDLER. After
            // registering, calls that need loaded data throw DATA_MODEL_NOT_READY at once instead
            // of returning a failed request.
            var achievements = new PlayerAchievement();
            Assert.Equal(AchievementExceptionNo.INVALID_HANDLER,
                Assert.Throws<AchievementException>(() => achievements.RequestInitData()).No);
            achievements.RegisterHandler(Global);
            Assert.Equal(AchievementExceptionNo.DATA_MODEL_NOT_READY,
                Assert.Throws<AchievementException>(() => achievements.ReceiveRewardItem(1)).No);
            Assert.Equal(AchievementExceptionNo.DATA_MODEL_NOT_READY,
                Assert.Throws<AchievementException>(() => achievements.GetPoint()).No);
        }

        [Fact]
        public void InitDataInBlocksIsReadyAfterTheLastAndResultsApplyOnlyThen()
        {
            var _ = Global;
            // The model is fed JSON directly, with no server involved.
            var model = new AchievementModel();
            // A first block is accepted but does not make the model ready, and a result sent
            // before the last block is rejected.
            Assert.True(model.ProcessJsonInitData("{\"flag\":17,\"point\":10}"));
            Assert.False(model.IsReady);
            Assert.False(model.ProcessJsonResult("[{\"type\":2,\"data\":{\"id\":2}}]"));

            // This block completes loading. Its point of 99 is not taken and the 10 from the first
            // block stays; achieved id 77 has no design row.
            Assert.True(model.ProcessJsonInitData("{\"flag\":3,\"point\":99,\"achieved\":[2,77]}"));
            Assert.True(model.IsReady);
            Assert.Equal(10, model.GetPoint());
            Assert.Equal(2, model.GetTopLevelListByTypeAndCharacter(GroupTypes.Story, 0).First().Children.Single().ID);

            // Points move only from the value expected; unknown ids give no result; a gain awaits its reward.
            Assert.True(model.ProcessJsonResult("[{\"type\":3,\"data\":{\"v1\":5,\"v2\":20}},{\"type\":3,\"data\":{\"v1\":10,\"v2\":25}},"
                + "{\"type\":1,\"data\":{\"id\":77}},{\"type\":2,\"data\":{\"id\":2}}]"));
            // If v1 is taken as the expected old value and v2 as the new one, as the comment above
            // says, the first update (from 5) is skipped because the point is 10, and the second
            // moves it from 10 to 25.
            Assert.Equal(25, model.GetPoint());
            // The type 1 result for 77 yields nothing, so only id 2 is queued; the next call finds
            // the queue empty and returns null.
            Assert.Equal(2, model.GetNextResult().ID);
            Assert.Null(model.GetNextResult());
            Assert.True(model.HasUnrewarded());
        }

        [Fact]
        public void AChildGainedBeforeItsParentIsLinkedUnderIt()
        {
            Achievements.Add(Row(5, GroupTypes.Story, "Child", 6, false, ItemPotion, 1));
            Achievements.Add(Row(6, GroupTypes.Story, "Parent", 0, false, ItemPotion, 1));
            var _ = Global;
            var model = new AchievementModel();
            // Child 5 comes before its parent 6 in both the design rows and the achieved list, yet
            // ends up under 6 rather than at the top level.
            Assert.True(model.ProcessJsonInitData("{\"flag\":2,\"achieved\":[5,6]}"));
            Achievement parent = model.GetTopLevelListByTypeAndCharacter(GroupTypes.Story, 0).Single(a => a.ID == 6);
            Assert.Equal(5, parent.Children.Single().ID);
        }
    }
}
