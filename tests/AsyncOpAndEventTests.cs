using System.Collections.Generic;
using System.Threading;
using Game.Core.Async;
using Game.Core.Event;
using Game.Play;
using Game.Play.CharacterCards;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A rule every model's request rests on: AsyncOpManager finishes a request that gets no reply in time with
    // the model's timeout error and sweeps it, so that a late reply is dropped.
    public class AsyncOpTimeoutTests : LoggedInGame
    {
        [Fact]
        public void ARequestWithNoReplyTimesOutAfterItsTimeoutIsSweptAndItsLateReplyIsDropped()
        {
            ServerPlayer.Cards.Add(new global::Server.CharCard { Uid = "1" });
            var gate = new ManualResetEventSlim(false);
            Server.RequestReceived += r => { if (r.index == 15) gate.Wait(); };
            try
            {
                PlayerCharacterCards cards = Player.Instance.PlayerCharacterCards;
                CharCardsRpcRequest op = cards.SendGetCharCardsPanelShowData();

                EngineHost.RunUntil(() => false, 6.8f);
                Assert.False(op.IsDone);
                EngineHost.RunUntil(() => op.IsDone, 0.5f);
                Assert.True(op.TimeOut);
                Assert.Equal(CharCardsExcptionNo.RPC_ASYNC_OP_TIMEOUT, op.Error.No);
                Until(() => !AsyncOpManager.Instance.HasManagedAsyncOp(op.Id), "the op swept");

                gate.Set();
                EngineHost.RunUntil(() => false, 1f);
                Assert.False(cards.IsReady);
                Assert.Empty(cards.GetAllUids());
            }
            finally
            {
                gate.Set();
            }
        }

    }

    // A rule every model's event rests on: EventDispatcher calls listeners in order and finds a listener by an
    // equal delegate, as a method group gives a new one each time.
    public class EventDispatcherTests
    {
        readonly List<string> _calls = new List<string>();

        void Record(CharCardsEvent e)
        {
            _calls.Add("record " + e.EventType);
        }

        [Fact]
        public void ListenersRunInOrderAndAnEqualDelegateFindsAndRemovesOneOfThem()
        {
            var dispatcher = new EventDispatcher<CharCardsEvent>();
            System.Action<CharCardsEvent> other = e => _calls.Add("other");
            dispatcher.AddListener(1, Record);
            dispatcher.AddListener(1, other);
            dispatcher.AddListener(1, Record);

            dispatcher.Dispatch(1);
            Assert.Equal(new[] { "record 1", "other", "record 1" }, _calls);
            Assert.True(dispatcher.HasListener(1, Record));
            dispatcher.RemoveListener(1, Record);
            _calls.Clear();
            dispatcher.Dispatch(1, new CharCardsEvent());
            Assert.Equal(new[] { "record 1", "other" }, _calls);

            dispatcher.RemoveListener(2, other);
            dispatcher.RemoveListener(1, Record);
            dispatcher.RemoveListener(1, Record);
            _calls.Clear();
            dispatcher.Dispatch(1, null);
            dispatcher.Dispatch(2);
            Assert.Empty(_calls);
            var evt = new CharCardsEvent();
            dispatcher.Dispatch(3, evt);
            Assert.Equal(3, evt.EventType);
            dispatcher.Dispatch(1, evt);
            Assert.Equal(new[] { "other" }, _calls);
            Assert.False(dispatcher.HasListener(1, Record));
        }
    }
}
