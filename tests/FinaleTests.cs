using System.Collections.Generic;
using System.Linq;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.Battle;
using Game.Play.CharacterCards;
using Game.Play.CommonInfo;
using Game.Play.Currency;
using Game.Play.Finale;
using Xunit;

namespace Tests
{
    // Job: the ending and saving the character card, at the end of a played week. Schedule end on the final day
    // enters the finale; SceneFinale asks PlayerFinale for the ending's data, polls the CGs for the card's face, saves
    // the play as a card through PlayerCharacterCards (buying a slot when none is free) and settles the ending with Over.
    public class FinaleTests : WeekGame
    {
        // The enemy plays Attack, Precision, Dodge; Dodge beats Attack, Attack Precision, Precision Dodge.
        static readonly int[] Winning = { (int)BattleStrategy.Dodge, (int)BattleStrategy.Attack, (int)BattleStrategy.Precision };

        [Fact]
        public void PlannedWeekRunsThroughLessonBattleAndScheduleEndToTheFinaleAndANewPlay()
        {
            DesignTables.Install("album", typeof(AlbumDesignTable), new[] { new AlbumDesignData { id = 1, charId = 2, cgId = 1 } });
            Player player = Player.Instance;
            Done(player.PlayerBackpack.SendBackpackReq()); // as the login loads it
            Done(player.PlayerOwnership.GetOrPollCgsReq(), "the album");
            Plan(1, 1, 1, 1, 1, 1, 1);

            // The first day's lesson; between the days a story event starts a battle, whose gold the client hears of.
            Assert.Equal(new[] { 1, 10 }, RunLessonDay().values.SelectMany(v => new[] { v.id, v.val }));
            Assert.Equal(2, player.PlayerSchedule.Day);
            StoryEvent(9, "{\"id\":7,\"args\":[201]}");
            PlayerBattle battle = player.PlayerBattle;
            Done(battle.SendStatusVerifyReq());
            Assert.Equal(201, battle.BaseInfo.enemy);
            foreach (int strategy in Winning)
            {
                Done(battle.SendAssistSelectedReq(strategy, 0, (int)BattleAssistType.Self));
            }
            Until(() => player.PlayerCurrency.Balance(CurrencyType.Gold) == 300, "the battle's gold");
            player.PlayerEvent.FinishCurrentTriggeringEvent();

            // The other days to the final day and schedule end: the weekly report has the week's start.
            while (player.PlayerSchedule.Day < 8)
            {
                RunLessonDay();
            }
            Assert.Null(Done(player.PlayerSchedule.SendScheduleEndReq()).Error);
            PlayerCommonInfo info = player.PlayerCommonInfo;
            Done(info.SendRecordDataReq(), "the weekly report");
            Assert.Equal(0, info.MoneyRecord);
            Assert.Equal(0, player.PlayerAttrs.GetTempBasicAttr(BasicAttrType.Strength));
            Assert.Equal(70, player.PlayerAttrs.GetOriginalBasicAttr(BasicAttrType.Strength));

            // The ending, its CG found by the poll before the card is saved, then Over: the rewards and a new play.
            PlayerFinale finale = player.PlayerFinale;
            Assert.Null(Done(finale.SendRPCToGetFinaleData()).Error);
            Assert.True(finale.FirstFinale);
            Assert.Equal(100, finale.GetRewardCount(3));
            Done(player.PlayerOwnership.GetOrPollCgsReq(), "the ending's CG");
            Assert.Equal(new[] { 1 }, player.PlayerOwnership.GetCGs(2));
            Assert.Null(Done(finale.SendRPCToOver()).Error);
            Until(() => player.PlayerSchedule.Day == 1, "the new play's first day");
            Until(() => player.PlayerCurrency.Balance(CurrencyType.Gem) == 100, "the rewards");
            Assert.Null(Done(info.SendCommonInfoReq()).Error);
            Assert.True(info.TutorialFinish);
        }

        [Fact]
        public void FullSlotsRefuseTheSaveUntilASlotIsBoughtAndASecondSaveIsAlreadySaved()
        {
            PlayWeekToFinale();
            for (int i = 0; i < 5; i++)
            {
                ServerPlayer.Cards.Add(new global::Server.CharCard { Uid = ServerPlayer.NextCardUid() });
            }
            ServerPlayer.Balances[2] = 50;
            PlayerCurrency currency = Player.Instance.PlayerCurrency;
            Done(currency.SendBalanceRpcRequest(CurrencyType.Gold));
            Assert.Equal(50, currency.Balance(CurrencyType.Gold));
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Done(cards.RequestInitData());
            Assert.False(cards.CanSaveCard());

            Assert.Equal(CharCardsExcptionNo.SLOT_IS_FULL, Done(cards.SendSaveCharToCard(7, (int)SaveCardType.Raw)).Error.No);

            var expanded = new List<CharCardsEvent>();
            cards.Event.AddListener(CharCardsEventType.EXPAND_SLOT, expanded.Add);
            Assert.Null(Done(cards.SendCharCardsExpandSlot(1)).Error);
            Assert.Null(Assert.Single(expanded).Exception);
            Assert.Equal(6, cards.CardSlots);
            Until(() => currency.Balance(CurrencyType.Gold) == 0, "the slot's price");

            Assert.Null(Done(cards.SendSaveCharToCard(7, (int)SaveCardType.Raw)).Error);
            Assert.Equal(CharCardsExcptionNo.SAVED, Done(cards.SendSaveCharToCard(8, (int)SaveCardType.Raw)).Error.No);
            Assert.Equal(6, ServerPlayer.Cards.Count);
        }

        [Fact]
        public void OutsideTheFinalePhaseTheEndingFailsWithTheDayAndIsNotSettled()
        {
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
