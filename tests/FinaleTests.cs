using System.Collections.Generic;
using Game.Play;
using Game.Play.CharacterCards;
using Game.Play.Finale;
using Xunit;

namespace Tests
{
    // Job: the ending and saving the character card. SceneFinale asks PlayerFinale for the ending's data,
    // saves the play as a card through PlayerCharacterCards (buying a slot when none is free) and settles
    // the ending with Over; the panels only show what these models hold.
    public class FinaleTests : LoggedInGame
    {
        void InFinale()
        {
            ServerPlayer.Phase = global::Server.PlayerState.FinalePhase;
            ServerPlayer.CharId = 1;
            ServerPlayer.GratitudeFuture = new uint[] { 11, 70 };
            ServerPlayer.KnightFuture = new uint[] { 21, 80 };
            ServerPlayer.RelationshipFuture = new uint[] { 31, 90 };
            ServerPlayer.FinaleAddition = 120;
        }

        [Fact]
        public void EndingDataThenTheSavedCardThenOverStartsANewPlay()
        {
            InFinale();
            ServerPlayer.FinaleRewards.Add(new uint[] { 3, 1, 100 });
            ServerPlayer.FinaleRewards.Add(new uint[] { 1, 2, 25 });
            PlayerFinale finale = Player.Instance.PlayerFinale;
            var events = new List<FinaleEvent>();
            finale.Event.AddListener(FinaleEventType.GET_DATA_FIN, events.Add);

            Assert.Null(Done(finale.SendRPCToGetFinaleData()).Error);
            Assert.Null(Assert.Single(events).Exception);
            Assert.Equal(11, finale.CharGratitude.ID);
            Assert.Equal(70, finale.GetCharGratitudeAvg());
            Assert.Equal(21, finale.KnightFuture.ID);
            Assert.Equal(80, finale.GetKnightFutureAvg());
            Assert.Equal(90, finale.GetRelationshipFutureAvg());
            Assert.Equal(120, finale.GetFinaleAddition());
            Assert.True(finale.FirstFinale);
            Assert.Equal(1, finale.GetRewardItem(3));
            Assert.Equal(100, finale.GetRewardCount(3));
            Assert.Equal(25, finale.GetRewardCount(1));

            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Assert.Null(Done(cards.RequestInitData()).Error);
            Assert.True(cards.CanSaveCard());
            var saved = new List<CharCardsEvent>();
            cards.Event.AddListener(CharCardsEventType.SAVE_CHAR, saved.Add);
            Assert.Null(Done(cards.SendSaveCharToCard(7, (int)SaveCardType.Raw)).Error);
            Assert.Null(Assert.Single(saved).Exception);
            var card = Assert.Single(ServerPlayer.Cards);
            Assert.Equal(7u, card.CgFace);
            Assert.Equal(120u, card.Addition);
            Assert.Equal(new uint[] { 21, 80 }, card.Knight);

            Assert.Null(Done(finale.SendRPCToOver()).Error);
            Assert.Equal(1u, ServerPlayer.FinaleCount);
            Assert.Equal(1u, ServerPlayer.Phase);
        }

        [Fact]
        public void FullSlotsRefuseTheSaveUntilASlotIsBoughtAndASecondSaveIsAlreadySaved()
        {
            InFinale();
            for (int i = 0; i < 5; i++)
            {
                ServerPlayer.Cards.Add(new global::Server.CharCard { Uid = ServerPlayer.NextCardUid() });
            }
            ServerPlayer.Balances[2] = 50;
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Done(cards.RequestInitData());
            Assert.False(cards.CanSaveCard());

            Assert.Equal(CharCardsExcptionNo.SLOT_IS_FULL, Done(cards.SendSaveCharToCard(7, (int)SaveCardType.Raw)).Error.No);

            var expanded = new List<CharCardsEvent>();
            cards.Event.AddListener(CharCardsEventType.EXPAND_SLOT, expanded.Add);
            Assert.Null(Done(cards.SendCharCardsExpandSlot(1)).Error);
            Assert.Null(Assert.Single(expanded).Exception);
            Assert.Equal(6, cards.CardSlots);
            Assert.Equal(0, ServerPlayer.Balances[2]);

            Assert.Null(Done(cards.SendSaveCharToCard(7, (int)SaveCardType.Raw)).Error);
            Assert.Equal(CharCardsExcptionNo.SAVED, Done(cards.SendSaveCharToCard(8, (int)SaveCardType.Raw)).Error.No);
            Assert.Equal(6, ServerPlayer.Cards.Count);
        }

        [Fact]
        public void OutsideTheFinalePhaseTheEndingFailsWithTheDayAndIsNotSettled()
        {
            InFinale();
            ServerPlayer.Phase = 1;
            PlayerFinale finale = Player.Instance.PlayerFinale;
            var events = new List<FinaleEvent>();
            finale.Event.AddListener(FinaleEventType.GET_DATA_FIN, events.Add);

            var get = Done(finale.SendRPCToGetFinaleData());
            Assert.Equal(FinaleException.TODAY_NOT_FINAL_DAY, get.Error.No);
            Assert.Same(get.Error, Assert.Single(events).Exception);
            Assert.Null(finale.KnightFuture);
            Assert.Equal(FinaleException.TODAY_NOT_FINAL_DAY, Done(finale.SendRPCToOver()).Error.No);
            Assert.Equal(0u, ServerPlayer.FinaleCount);
        }
    }
}
