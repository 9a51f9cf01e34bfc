/*
 * Drives the login handshake's requests against the server and checks what the client models hold
 * afterwards. Each test seeds ServerPlayer, sends requests through Player.Instance's models, waits
 * with AllDone or Done, then reads the models and the events they raised. The second test sends
 * the progress request twice, so the client holds a valid phase before the server's phase turns
 * invalid.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.CommonInfo;
using Game.Play.Currency;
using Game.Play.Progress;
using Game.Play.Schedule;
using Xunit;

namespace Tests
{
    // Job: load the player's data and enter the game: the requests of SceneLogin.FirstHandshake, then the phase
    // scene it switches to (PlayerProgress.GetPhaseSceneName).
    public class HandshakeTests : LoggedInGame
    {
        /// <summary>
        /// Steps frames until every request in the list is done, then requires that none carries an
        /// error; the label names the wait if it runs out.
        /// </summary>
        static void AllDone(List<AsyncOpBase> reqs, string what)
        {
            Until(() => reqs.TrueForAll(r => r.IsDone), what);
            Assert.All(reqs, r => Assert.Null(r.Error));
        }

        [Fact]
        public void FirstHandshakeLoadsThePlayerAndPicksThePhaseScene()
        {
            var p = ServerPlayer;
            p.FirstTime = false;
            p.TutorialFinish = true;
            p.CharId = 2;
            p.Level = 12;
            p.Balances[1] = 500;
            p.Balances[2] = 1200;
            p.BasicAttrs[0] = 30;
            p.Phase = 5;
            p.Day = 7;
            // Day 7 gets a date row with week 7, and the test expects loading this day to raise
            // ON_SUNDAY.
            DesignTables.Install("date", typeof(DateDesignTable), new[] { new DateDesignData { id = 7, week = 7 } });
            Player player = Player.Instance;
            bool levelUp = false, sunday = false;
            player.PlayerCommonInfo.Event.AddListener(CommonInfoEvent.LEVEL_UP, e => levelUp = true);
            player.PlayerSchedule.Event.AddListener(ScheduleEvent.ON_SUNDAY, e => sunday = true);

            // The base requests go first, because the character and tutorial checks below read
            // their results before the rest are sent.
            AllDone(new List<AsyncOpBase>
            {
                player.PlayerCommonInfo.SendCommonInfoReq(),
                player.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gem, CurrencyType.Gold, CurrencyType.FPoint),
                player.PlayerCurrency.SendPrepaidRpcRequest(CurrencyType.Gem, CurrencyType.Gold, CurrencyType.FPoint),
            }, "base requests");
            Assert.True(player.PlayerCommonInfo.HasCharacter());
            Assert.True(player.PlayerCommonInfo.TutorialFinish);
            AllDone(new List<AsyncOpBase>
            {
                player.PlayerAttrs.SendAttrsReq(),
                player.PlayerBackpack.SendBackpackReq(),
                player.PlayerProgress.SendProgressReq(),
                player.PlayerSchedule.SendDayReq(),
                player.PlayerSchedule.SendScheduleReq(),
                player.PlayerFriend.SendLoginGetAssistReq(),
            }, "remaining requests");
            player.PlayerAttrs.UpdateAdditionalAttr();

            Assert.Equal(12, player.PlayerCommonInfo.Level);
            // Loading level 12 from the server raises no level-up event.
            Assert.False(levelUp);
            Assert.Equal(500, player.PlayerCurrency.Balance(CurrencyType.Gem));
            Assert.Equal(1200, player.PlayerCurrency.Balance(CurrencyType.Gold));
            Assert.Equal(30, player.PlayerAttrs.GetBasicAttr(BasicAttrType.Strength));
            Assert.Equal(7, player.PlayerSchedule.Day);
            Assert.True(sunday);
            Assert.Equal("routine", player.PlayerProgress.GetPhaseSceneName());
        }

        [Fact]
        public void UnknownSavedPhaseIsRefusedAndTheLastPhaseKept()
        {
            PlayerProgress progress = Player.Instance.PlayerProgress;
            // Loads a valid phase first, which the refused reply below must leave in place.
            Done(progress.SendProgressReq(), "progress");
            ServerPlayer.Phase = 0x0A;

            ProgressReqRpc req = Done(progress.SendProgressReq(), "progress");

            // The refusal arrives as the request's error, while Phase and the scene name stay as
            // the first request left them.
            Assert.Equal(ProgressRpcExceptionNo.RPC_INVALID_PHASE, req.Error.No);
            Assert.Equal(ProgressPhase.Home, progress.Phase);
            Assert.Equal("home", progress.GetPhaseSceneName());
        }
    }
}
