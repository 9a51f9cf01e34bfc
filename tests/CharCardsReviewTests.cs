/*
 * Drives PlayerCharacterCards against the server player record. Each test seeds that record with
 * cards, extra slots and gold, loads it into the client with RequestInitData, stages deletes or
 * slot purchases on the client, and lets ClosePanelAndSendReq or the review's minute-timed update
 * send them. The order matters: seed, load, stage, send, then wait for the replies before
 * asserting. Every test checks both sides, the client's cards and slots and the server's record.
 * Refusals come back as a CharCardsException on the card events and the refused change is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.CharacterCards;
using Game.Play.Currency;
using Game.Scene.SubScene;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: review the character cards. SubSceneCharCardsReview shows PlayerCharacterCards' data, stages deletes
    // and bought slots while the panel is open and sends them all when it closes, and once a minute while it is open.
    public class CharCardsReviewTests : LoggedInGame
    {
        /// <summary>
        /// Only the uid and the addition vary between cards; face, clothes, character, knight ids,
        /// a first attribute of 55 and equipment 501 are fixed, so a loaded CharacterCard can be
        /// checked field by field.
        /// </summary>
        static global::Server.CharCard Card(string uid, uint addition)
        {
            var card = new global::Server.CharCard
            {
                Uid = uid, Addition = addition, CgFace = 7, Clothes = 3, CharId = 1, Knight = new uint[] { 21, 80 },
            };
            card.Attrs[0] = 55;
            card.Equipments.Add(501);
            return card;
        }

        [Fact]
        public void ReviewShowsTheSavedCardsAndSendsStagedDeletesAndSlotsOnClose()
        {
            ServerPlayer.Cards.Add(Card("1", 120));
            ServerPlayer.Cards.Add(Card("2", 0));
            ServerPlayer.ExtraCardSlots = 1;
            ServerPlayer.Balances[(uint)CurrencyType.Gold] = 100;
            // One cost row of 50 gold; with 100 gold on the server, one bought slot leaves 50, as
            // asserted after the close.
            DesignTables.Install(DesignFileName.DESIGN_SYSTEM_COST, typeof(SystemCostDesignTable),
                new[] { new SystemCostDesignData { id = 2, type = (int)CurrencyType.Gold, amount = 50 } });
            // Fetches the client's gold balance ahead of the expansion checks below.
            Done(Player.Instance.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gold));
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            var events = new List<int>();
            // Each reply on these three event types must carry no exception; the list records
            // their order and lets the wait below count them.
            foreach (int type in new[] { CharCardsEventType.GET_PANEL_NEED_DATA, CharCardsEventType.DELETE_CARD, CharCardsEventType.EXPAND_SLOT })
            {
                cards.Event.AddListener(type, e => { Assert.Null(e.Exception); events.Add(e.EventType); });
            }

            Assert.Null(Done(cards.RequestInitData()).Error);
            Assert.True(cards.IsReady);
            Assert.Equal(new[] { "1", "2" }, cards.GetAllUids().OrderBy(u => u));
            // Slots are five plus the server's extra slots: 5 + 1 = 6.
            Assert.Equal(6, cards.CardSlots);
            CharacterCard card = cards["1"];
            Assert.Equal(1, card.CharID);
            Assert.Equal(7, card.CgFace);
            Assert.Equal(3, card.Clothes);
            Assert.Equal(new List<int> { 501 }, card.Equipments);
            Assert.Equal(55, card.BasicAttrs[BasicAttrType.Strength]);
            Assert.Equal(21, card.CharCardFuture.KnightFuture.ID);
            // The rank follows the card's addition: card 1 with 120 ranks 4 and card 2 with 0
            // ranks 1.
            Assert.Equal(4, cards.GetRank("1"));
            Assert.Equal(1, cards.GetRank("2"));

            // Deleting and expanding only stage the change; the client shows 7 slots at once, and
            // the server record is checked only after the close has sent everything.
            cards.DeleteCard("2");
            Assert.True(cards.CanExpandSlot());
            cards.ExpandSlot();
            Assert.Equal(7, cards.CardSlots);
            Assert.True(cards.CanExpandSlot());
            Assert.Equal(100, cards.GetExpandSlotPrice());
            cards.ClosePanelAndSendReq();

            // Three events are awaited: the panel data reply, the delete reply and the expand
            // reply.
            Until(() => events.Count == 3, "the delete and expand replies");
            Assert.Equal(new[] { "1" }, ServerPlayer.Cards.Select(c => c.Uid));
            Assert.Equal(2, ServerPlayer.ExtraCardSlots);
            Assert.Equal(50, ServerPlayer.Balances[(uint)CurrencyType.Gold]);
            Assert.Equal(7, cards.CardSlots);
            Assert.Equal(new[] { "1" }, cards.GetAllUids());

            // Once the cards are loaded, RequestInitData hands back a finished request and sends
            // nothing with index 15.
            int asked = 0;
            Server.RequestReceived += r => { if (r.index == 15) asked++; };
            Assert.True(cards.RequestInitData().IsDone);
            Assert.Equal(0, asked);
        }

        /// <summary>
        /// Ten staged slots over ten frames, after a minute has passed, still reach the server as
        /// one index-15 request that adds one slot and takes 50 gold, 1000 to 950.
        /// </summary>
        [Fact]
        public void ChangesStagedOverManyFramesAfterAMinuteAreSentOnce()
        {
            ServerPlayer.Balances[(uint)CurrencyType.Gold] = 1000;
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Done(cards.RequestInitData());
            int asked = 0;
            Server.RequestReceived += r => { if (r.index == 15) Interlocked.Increment(ref asked); };
            // The review, not woken (its panels can't load here): each frame runs its update as the engine would.
            var go = new GameObject("char_cards");
            go.SetActive(false);
            var review = go.AddComponent<SubSceneCharCardsReview>();
            // OnSceneUpdate is non-public, so it is found by reflection and invoked as the
            // engine's per-frame call would be.
            MethodInfo update = typeof(SubSceneCharCardsReview).GetMethod("OnSceneUpdate", BindingFlags.Instance | BindingFlags.NonPublic);

            // Advances the clock a full minute so the update's timed send is already due on the
            // first frame.
            EngineHost.Step(60f);
            for (int frame = 0; frame < 10; frame++)
            {
                cards.ExpandSlot();
                update.Invoke(review, null);
                EngineHost.Step(1f / 30f);
            }

            // The condition never holds, so this just runs the engine for a second, long enough
            // for a second request to be counted if one were sent.
            EngineHost.RunUntil(() => false, 1f);
            Assert.Equal(1, asked);
            Assert.Equal(1, ServerPlayer.ExtraCardSlots);
            Assert.Equal(950, ServerPlayer.Balances[(uint)CurrencyType.Gold]);
        }

        /// <summary>
        /// A second close before the first reply must not send the slot again: the server gains one
        /// slot for 50 gold and the client ends at 5 + 1 = 6 slots.
        /// </summary>
        [Fact]
        public void ClosingTwiceBeforeTheReplyBuysTheStagedSlotOnce()
        {
            ServerPlayer.Balances[(uint)CurrencyType.Gold] = 1000;
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Done(cards.RequestInitData());

            cards.ExpandSlot();
            cards.ClosePanelAndSendReq();
            cards.ClosePanelAndSendReq();

            EngineHost.RunUntil(() => false, 1f);
            Assert.Equal(1, ServerPlayer.ExtraCardSlots);
            Assert.Equal(950, ServerPlayer.Balances[(uint)CurrencyType.Gold]);
            Assert.Equal(6, cards.CardSlots);
        }

        /// <summary>
        /// Each case makes the server refuse: no gold gives GOLD_NOT_ENOUGH and 45 extra slots
        /// gives MAX_SLOTS. The client then drops the staged slot back to 5 + extraSlots and the
        /// server keeps its count.
        /// </summary>
        [Theory]
        [InlineData(0, 0, CharCardsExcptionNo.GOLD_NOT_ENOUGH)]
        [InlineData(1000, 45, CharCardsExcptionNo.MAX_SLOTS)]
        public void AStagedSlotTheServerRefusesIsDropped(long gold, int extraSlots, int expectedNo)
        {
            ServerPlayer.Balances[(uint)CurrencyType.Gold] = gold;
            ServerPlayer.ExtraCardSlots = extraSlots;
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Done(cards.RequestInitData());
            CharCardsException error = null;
            cards.Event.AddListener(CharCardsEventType.EXPAND_SLOT, e => error = e.Exception);

            cards.ExpandSlot();
            cards.ClosePanelAndSendReq();

            Until(() => error != null, "the refused expansion");
            Assert.Equal(expectedNo, error.No);
            Assert.Equal(5 + extraSlots, cards.CardSlots);
            Assert.Equal(extraSlots, ServerPlayer.ExtraCardSlots);
        }

        [Fact]
        public void DeletingACardTheServerNoLongerHasFailsAndTheCardStaysOffTheList()
        {
            ServerPlayer.Cards.Add(Card("1", 120));
            PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
            Done(cards.RequestInitData());
            // Clearing the server's cards after the load makes the staged delete of uid 1 come
            // back UID_NOT_FIND, yet the card stays off the client's list.
            ServerPlayer.Cards.Clear();
            CharCardsException error = null;
            cards.Event.AddListener(CharCardsEventType.DELETE_CARD, e => error = e.Exception);

            cards.DeleteCard("1");
            cards.DeleteCard("unknown");
            cards.ClosePanelAndSendReq();

            Until(() => error != null, "the refused delete");
            Assert.Equal(CharCardsExcptionNo.UID_NOT_FIND, error.No);
            Assert.Empty(cards.GetAllUids());
        }
    }
}
