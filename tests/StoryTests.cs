using Game.Play;
using Game.Play.Avg;
using Xunit;

namespace Tests
{
    // Job: the story (AVG) dialogue. PlayerAvg asks the server which story waits to be played, and records each one
    // played, which clears it.
    public class StoryTests : LoggedInGame
    {
        [Fact]
        public void WaitingStoryIsNamedAndItsRecordClearsIt()
        {
            ServerPlayer.AvgPending = 120;
            PlayerAvg avg = Player.Instance.PlayerAvg;

            AvgRpcReq data = Done(avg.SendDataReq());
            Assert.Null(data.Error);
            Assert.Equal(120, data.AvgData.id);
            Assert.False(data.AvgData.is_event);

            avg.SendRecordReq(false, 120, true);
            Until(() => ServerPlayer.AvgRecords.Count == 1, "the record");
            Assert.Equal(new uint[] { 0, 120, 1 }, ServerPlayer.AvgRecords[0]);
            Assert.Equal(0, Done(avg.SendDataReq()).AvgData.id);
        }
    }
}
