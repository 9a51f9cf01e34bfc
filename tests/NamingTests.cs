/*
 * Checks naming through PlayerNaming against the server: a first name taken on both sides, the
 * client's own check of a name before it is sent, and a server refusal that leaves the held name
 * in place. The theory counts requests with index 43 that reach the server, to tell a refusal by
 * the client from a request that was sent.
 */
using Game.Play;
using Game.Play.Naming;
using Xunit;

namespace Tests
{
    // Job: name the player: SceneLogin.RetrieveName/SubmitName through PlayerNaming (Naming 43/44).
    public class NamingTests : LoggedInGame
    {
        [Fact]
        public void UnnamedPlayerSubmitsANameAndIsNamedFromThenOn()
        {
            PlayerNaming naming = Player.Instance.PlayerNaming;
            Assert.Null(Done(naming.SendRetrieveRpcRequest(), "retrieve").NamingException);
            Assert.False(naming.IsNamed);

            SubmitRpcRequest submit = Done(naming.SendSubmitRpcRequest("Knight01"), "submit");

            Assert.Null(submit.NamingException);
            Assert.True(naming.IsNamed);
            Assert.Equal("Knight01", naming.GetName());
            Assert.Equal("Knight01", ServerPlayer.Name);
        }

        /// <summary>
        /// Eight Han characters pass, and the same eight with one more Latin letter are refused for
        /// width, so the limit falls between these two names; a space is refused as an invalid
        /// name.
        /// </summary>
        [Theory]
        [InlineData("Knight 1", NamingExceptionNo.INVALID_NAME)]
        [InlineData("騎士騎士騎士騎士K", NamingExceptionNo.INVALID_NAME_WIDTH)]
        [InlineData("騎士騎士騎士騎士", 0)]
        public void OnlyANameOfLettersDigitsOrHanAtMostSixteenWideIsSent(string name, int refusedWith)
        {
            int sent = 0;
            // Counts the submits that reach the server; a name refused by the client's check must
            // leave this count at 0.
            Server.RequestReceived += r => { if (r.index == 43) sent++; };

            SubmitRpcRequest submit = Done(Player.Instance.PlayerNaming.SendSubmitRpcRequest(name), "submit");

            if (refusedWith != 0)
            {
                Assert.Equal(refusedWith, submit.NamingException.No);
                Assert.Equal(0, sent);
                Assert.False(Player.Instance.PlayerNaming.IsNamed);
            }
            else
            {
                Assert.Null(submit.NamingException);
                Assert.Equal(1, sent);
            }
        }

        [Fact]
        public void ServerRefusalKeepsTheNameTheServerHolds()
        {
            ServerPlayer.Name = "Knight01";
            PlayerNaming naming = Player.Instance.PlayerNaming;
            Done(naming.SendRetrieveRpcRequest(), "retrieve");

            // The server already holds a name, so it refuses the new one, and the client keeps the
            // held name.
            SubmitRpcRequest submit = Done(naming.SendSubmitRpcRequest("Rider02"), "submit");

            Assert.Equal(NamingExceptionNo.RPC_UNKNOWN_ERROR, submit.NamingException.No);
            Assert.EndsWith("RPC unknown error: (0x0011)", submit.NamingException.Message);
            Assert.Equal("Knight01", naming.GetName());
            Assert.Equal("Knight01", ServerPlayer.Name);
        }
    }
}
