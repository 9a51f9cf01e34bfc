using System.Linq;
using Game.Backpack;
using Game.Form.Row;
using Game.Play;
using Game.Play.Interaction;
using Xunit;

namespace Tests
{
    // Job: the touch mini-game, offered by a story event's action. PlayerInteraction gets the game's data, uses an
    // item, starts, and sends the score, which brings the result: the next story and the bonuses.
    public class InteractionTests : WeekGame
    {
        [Fact]
        public void InfoItemStartAndScoreBringTheResult()
        {
            StoryEvent(9, "{\"id\":8,\"args\":[3,10,2,140,141,5]}");
            DesignTables.Items(new ItemDesignData { id = 9001, type = (int)ItemType.Interaction, maxLevel = 1 });
            ServerPlayer.GiveItem(3, new Server.BackpackItem { Iid = 9001 });
            Done(Player.Instance.PlayerBackpack.SendBackpackReq()); // as the login loads it
            Assert.Equal(1, Player.Instance.PlayerBackpack.GetItemCount(9001));
            PlayerInteraction ia = Player.Instance.PlayerInteraction;
            var events = Record(ia.Event, InteractionEvent.DATA_READY, InteractionEvent.RECEIVE_RESULT);

            Assert.Null(Done(ia.SendInfoReq()).Error);
            Assert.Equal(3, ia.CharId);
            Assert.Equal(10, ia.TargetScore);
            Assert.Equal(2, ia.Relationship);
            Assert.Null(Done(ia.SendItemReq(9001)).Error);
            Until(() => Player.Instance.PlayerBackpack.GetItemCount(9001) == 0, "the item used up");
            Assert.Null(Done(ia.SendStartReq()).Error);

            ia.CurScore = 12;
            Assert.Null(Done(ia.SendScore(ia.CurScore, 20)).Error);
            Assert.Equal(140, ia.NextAvg);
            Assert.Equal(new[] { 5, 12 }, ia.AttrsBonus.SelectMany(b => new[] { b.id, b.amount }));
            Assert.Empty(ia.ItemsBonus);
            Assert.Equal(12u, ServerPlayer.BasicAttrs[4]);
            Assert.Equal(new[] { InteractionEvent.DATA_READY, InteractionEvent.RECEIVE_RESULT }, events.Select(e => e.Key));
        }

        [Fact]
        public void RefusedRequestsRaiseNoPermissionOrFailOrAreTakenAsDone()
        {
            PlayerInteraction ia = Player.Instance.PlayerInteraction;
            var events = Record(ia.Event, InteractionEvent.DATA_READY, InteractionEvent.RECEIVE_RESULT, InteractionEvent.NO_PERMISSION);

            // No game on offer: NoPermission raises its event and completes the request.
            Assert.Null(Done(ia.SendInfoReq()).Error);
            Assert.Equal(new[] { InteractionEvent.NO_PERMISSION }, events.Select(e => e.Key));

            StoryEvent(9, "{\"id\":8,\"args\":[3,10,0,140,141,0]}");
            InteractionException noItem = (InteractionException)Done(ia.SendItemReq(9001)).Error;
            Assert.Equal(InteractionExceptionNo.RPC_UNKNOWN_ERROR, noItem.No);
            Assert.Contains("(0x0053)", noItem.Message);

            Assert.Null(Done(ia.SendScore(3, 31)).Error);
            Assert.Equal(141, ia.NextAvg);
            // The score is taken once; later requests find the game over, which still names its character.
            Assert.Null(Done(ia.SendScore(12, 31)).Error);
            Assert.Null(Done(ia.SendInfoReq()).Error);
            Assert.Equal(141, ia.NextAvg);
            Assert.Equal(3, ia.CharId);
            Assert.Equal(new[] { InteractionEvent.NO_PERMISSION, InteractionEvent.RECEIVE_RESULT }, events.Select(e => e.Key));
        }
    }
}
