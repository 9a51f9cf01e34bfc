/*
 * Tests run the game's own web and login requests end to end against a local web server and game
 * server. The constructor links the two servers and installs configs that point at the web server.
 * Each test then walks one job: the version check, account and token creation followed by a game
 * server login, or a transfer code issued, checked and redeemed. Dispose stops both servers before
 * it removes the configs.
 */
using Game.Conf;
using Game.Conf.Setup;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Acc;
using Server;
using System.Reflection;
using UnityEngine;
using StandInGameServer = Server.GameServer;
using Xunit;

namespace Tests
{
    // Jobs: version check and server list; create an account and log in; issue, check and redeem a
    // transfer code. Each runs the game's own requests against the stand-in servers on 127.0.0.1.
    public class WebJobsTests : FreshEngine
    {
        private readonly WebServer _web = new WebServer();
        private readonly StandInGameServer _game = new StandInGameServer();
        /// <summary>
        /// The game port is chosen before any game server runs, so the web server can list it in
        /// its version reply.
        /// </summary>
        private readonly int _gamePort = GameConfigs.FreePort();

        public WebJobsTests()
        {
            _web.Game = _game;
            // The web server hands out this port as the game server address in the version reply.
            _web.GameServerPort = _gamePort;
            _web.Start(GameConfigs.FreePort());
            GameConfigs.Install(_web.Root + "version", _web.Root);
        }

        public override void Dispose()
        {
            // Both servers stop before the configs are removed, then the base teardown runs.
            _web.Stop();
            _game.Stop();
            GameConfigs.Uninstall();
            base.Dispose();
        }

        [Fact]
        public void VersionCheckPointsTheClientAtThisMachineAndListsTheGameServer()
        {
            var req = Done(ConfigSetupAgent.Instance.RequestInfo());

            Assert.Null(req.Error);
            var setup = ConfigManager.Instance.GetConfig<ConfigSetup>();
            Assert.False(setup.Runtime.InMaintenanceMode);
            Assert.False(setup.Runtime.NeedUpdateApp);
            // The version reply points the web API root at the web server itself.
            Assert.Equal(_web.Root, ConfigManager.Instance.GetConfig<ConfigWebApis>().WebApiRoot);
            Assert.True(setup.Runtime.HasGameServer(setup.Runtime.ServerDefault));
            ServerAddress address = setup.Runtime.GetGameServer(setup.Runtime.ServerDefault).Addresses[0];
            Assert.Equal("127.0.0.1", address.Host);
            Assert.Equal(_gamePort, address.Port);
        }

        [Fact]
        public void NewAccountGetsATokenThatLogsIntoTheGameServer()
        {
            // Only this test starts the game server; the others never connect to it.
            _game.Start(_gamePort);
            PlayerAcc acc = Player.Instance.PlayerAcc;
            var accReq = Done(acc.AskLoginAcc(1, acc.Duid));
            Assert.Null(accReq.Error);
            acc.Auid = accReq.Auid;

            // The token request reads the auid from ClientPrefs.LoginAuid, which the Auid
            // assignment above is expected to fill.
            var tokenReq = Done(acc.AskLoginToken(1, ClientPrefs.LoginAuid, acc.Duid));
            Assert.Null(tokenReq.Error);
            Assert.NotEmpty(tokenReq.Acc);

            var login = Done(Player.Instance.PlayerSession.Establish("127.0.0.1", _gamePort, tokenReq.Token, string.Empty, 30f));
            Assert.Null(login.Error);
            Assert.True(login.IsLoggedIn);
        }

        [Fact]
        public void TransferCodeIssuedOnOneDeviceHandsTheAccountToAnother()
        {
            PlayerAcc acc = Player.Instance.PlayerAcc;
            var accReq = Done(acc.AskLoginAcc(1, acc.Duid));
            var tokenReq = Done(acc.AskLoginToken(1, accReq.Auid, acc.Duid));

            var codeReq = Done(acc.AskRedeemCode(accReq.Auid, acc.Duid));
            Assert.Null(codeReq.Error);
            Assert.NotEmpty(codeReq.Code);
            Assert.True(codeReq.Lifetime > 0);

            // The status call returns the same code that was issued, and a positive cooldown.
            var statusReq = Done(acc.AskRedeemCodeStatus(accReq.Auid, acc.Duid));
            Assert.Null(statusReq.Error);
            Assert.Equal(codeReq.Code, statusReq.Code);
            Assert.True(statusReq.Cooldown > 0);

            // The player types them into the redeem panel, which sends them only in the form it takes.
            var panel = new GameObject().AddComponent<PanelRedeem>();
            // The panel's private input fields are filled by reflection, so that its own checks
            // accept the account and the code before they are submitted.
            SetInput(panel, "_accInput", tokenReq.Acc);
            SetInput(panel, "_codeInput", codeReq.Code);
            Assert.True(panel.CheckAccInput());
            Assert.True(panel.CheckCodeInput());
            // Redeeming from another device id returns the original account's auid.
            var submitReq = Done(acc.SubmitRedeemCode(tokenReq.Acc, codeReq.Code, "other-device"));
            Assert.Null(submitReq.Error);
            Assert.Equal(accReq.Auid, submitReq.Auid);

            // A code works once: a second redeem reports the account or code as not found.
            var again = Done(acc.SubmitRedeemCode(tokenReq.Acc, codeReq.Code, "third-device"));
            Assert.Equal(AccExceptionNo.WEB_API_ACC_OR_CODE_NOT_FOUND, again.Error.No);
        }

        private static void SetInput(PanelRedeem panel, string field, string value)
        {
            var input = new GameObject().AddComponent<UIInput>();
            input.value = value;
            // A fresh UIInput holding the value replaces the panel's private field.
            typeof(PanelRedeem).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, input);
        }
    }
}
