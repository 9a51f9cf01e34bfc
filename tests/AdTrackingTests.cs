/*
 * Checks that Partytrack starts only once and that role creation, purchases and story steps are
 * each reported. It reads the log lines written by the Partytrack calls and the ad logs stored by
 * the server.
 */
using System.Collections.Generic;
using Game.Common;
using Game.Play;
using Game.Play.Statistic;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: ad tracking. SceneLogin starts Partytrack through PartytrackLaunch and tracks the role creation;
    // the story steps go to the server as PlayerStatistic ad logs (idx 61), which get no reply.
    public class AdTrackingTests : LoggedInGame
    {
        private readonly List<string> _log = new List<string>();

        public AdTrackingTests()
        {
            // IsStarted is reset so that a start left over from another test does not stop Start
            // from logging.
            PartytrackDefine.IsStarted = false;
            Application.RegisterLogCallback((text, stack, type) => _log.Add(text));
        }

        [Fact]
        public void TrackingStartsOnceAndTheRoleCreationAndStoryStepsAreLogged()
        {
            PartytrackLaunch.Start();
            // The second Start adds no log line.
            PartytrackLaunch.Start();
            PartytrackLaunch.SendEvent(PartyEventType.CreateRole);
            Assert.Equal(new[] { "Partytrack.start 0", "Partytrack.sendEvent 30649" },
                _log.FindAll(l => l.StartsWith("Partytrack.")));

            StatisticRpcReq req = Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.StartStory);
            // The ad log request is done at once because it gets no reply, so the server's copy is
            // awaited separately with Until.
            Assert.True(req.IsDone);
            Assert.Null(req.Error);
            Player.Instance.PlayerStatistic.SendAdLogReq(AdLogCode.PV);
            Until(() => ServerPlayer.AdLogs.Count == 2, "the ad logs");
            Assert.Equal(new uint[] { 4, 5 }, ServerPlayer.AdLogs);
        }

        [Fact]
        public void APurchaseIsTrackedUnderItsOwnEvent()
        {
            PartytrackLaunch.SendEvent(PartyEventType.MyCard);
            Assert.Equal(new[] { "Partytrack.sendEvent 30648" }, _log.FindAll(l => l.StartsWith("Partytrack.")));
        }
    }
}
