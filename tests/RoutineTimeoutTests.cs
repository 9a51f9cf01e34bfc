using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Play;
using Xunit;

namespace Tests
{
    // A request the server never answers ends at its 7 s deadline as each routine model's timeout error (16), which
    // the sub-scenes answer with the connection-lost message.
    public class RoutineTimeoutTests : LoggedInGame
    {
        [Fact]
        public void UnansweredRequestsOfEachRoutineModelTimeOut()
        {
            Server.Stop();
            Player player = Player.Instance;
            var requests = new List<AsyncOpBase>
            {
                player.PlayerEdu.SendGetResultsRpcRequest(),
                player.PlayerMap.SendEntryVerifyReq(),
                player.PlayerAvg.SendDataReq(),
                player.PlayerBattle.SendStatusVerifyReq(),
                player.PlayerInteraction.SendInfoReq(),
                player.PlayerCompetition.SendGetStatusReq(),
                player.PlayerEnergy.SendRefreshRpcRequest(),
            };
            Until(() => requests.TrueForAll(r => r.IsDone), "the deadlines");
            Assert.All(requests, r =>
            {
                Assert.True(r.TimeOut);
                Assert.Equal(16, ((ExceptionBase)r.Error).No);
            });
        }
    }
}
