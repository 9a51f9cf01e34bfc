using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Game.Conf;
using Game.Conf.Setup;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Conf;
using Game.Core.Gui.Panel;
using Game.Scene;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs: boot and load config; version check and asset download; pick a server. The levels are built by the host's
    // own level builder, the configs and the catalogue are the ones the host ships, and the stand-in web server serves
    // the host's patch folder, as `host/run.sh` joins them.
    public class BootTests : FreshEngine
    {
        private readonly Server.WebServer _web =
            new Server.WebServer { PatchDirectory = Path.Combine(AppContext.BaseDirectory, "patch") };
        private readonly List<string> _levels = new List<string>();

        public BootTests()
        {
            _web.Start(GameConfigs.FreePort());
            EngineHost.LevelLoading += OnLevelLoading;
            EngineHost.LevelLoading += Levels.Build;
        }

        public override void Dispose()
        {
            EngineHost.LevelLoading -= OnLevelLoading;
            EngineHost.LevelLoading -= Levels.Build;
            _web.Stop();
            GameConfigs.Uninstall();
            base.Dispose();
        }

        /// <summary>The shipped setup asks the stand-in on its default port; here it asks the one this test started.</summary>
        private void OnLevelLoading(string level)
        {
            _levels.Add(level);
            if (level == SceneNameDefine.MAIN_SCENE_LOGIN)
            {
                ConfigManager.Instance.GetConfig<ConfigSetup>().AskUris = new[] { _web.Root + "version" };
            }
        }

        private static void Boot()
        {
            GameConfigs.Ship();
            Application.LoadLevel(SceneNameDefine.MAIN_SCENE_INIT);
        }

        [Fact]
        public void InitGoesThroughPreloginWhichLoadsTheShippedConfigsToLogin()
        {
            Boot();
            // Found, not asked through its singleton: the prelogin scene destroys the singletons before it goes on.
            Until(() => UnityEngine.Object.FindObjectOfType<SceneLogin>() != null, "the login scene", 20f);

            Assert.Equal(new[] { "init", "prelogin", "login" }, _levels);
            Assert.Null(ConfigManager.Instance.Error);
            Assert.Equal("1.11.0", ConfigManager.Instance.GetConfig<ConfigGeneral>().bundleVersion);
            Assert.Equal("http://127.0.0.1:8080/patch/", ConfigManager.Instance.GetConfig<ConfigPatch>()["local"].Host);
        }

        [Fact]
        public void LoginFetchesTheCatalogueFromThePatchHostAndDownloadsItsBundles()
        {
            Boot();
            Until(() => ClientPrefs.DownLoadData != null, "the download record", 20f);

            Assert.Equal(_web.Root + "patch/taiwan.android/", AssetBundlePath.Host);
            // The catalogue leads the configs to the bundle it lists.
            AssetBundleInfo setup = AssetsAgent.Instance.GetAssetBundleInfo("conf", "setup_config", typeof(ScriptableObject), "");
            Assert.Equal(1, setup.Version);
            // Written once every bundle of the catalogue has come down: each with the version it came down at.
            Assert.Equal("{\"conf/conf.unity3d\":1}", ClientPrefs.DownLoadData);
        }

        [Fact]
        public void ALoginPanelThatCantBeBuiltEndsItsRequestWithTheError()
        {
            // No bundle holds the login panel's prefab (see the README).
            LoadPanelRequest req = Done(PanelManager.Instance.LoadPanel("panel_login", new GameObject("anchor").transform));
            Assert.NotNull(req.PanelException);
            Assert.False(req.TimeOut);
            Assert.False(PanelManager.Instance.PanelIsLoading("panel_login"));
        }

        [Fact]
        public void ADownloadThatStallsTimesOut()
        {
            // It takes the connection and never answers.
            var stalled = new TcpListener(IPAddress.Loopback, 0);
            stalled.Start();
            try
            {
                AssetException error = null;
                string url = "http://127.0.0.1:" + ((IPEndPoint)stalled.LocalEndpoint).Port + "/banner.png";
                AssetsManager.Instance.GetDownloadFile(new AssetUri(url, "banner", TypeControl.Texture), (data, e, args) => error = e);
                Until(() => error != null, "the download's deadline");
                Assert.Equal(AssetExceptionNo.DOWNLOAD_FILE_TIMEOUT, error.No);
            }
            finally
            {
                stalled.Stop();
            }
        }

        // SceneLogin.SelectGameServer first hides the login panel's buttons, a prefab that can't be had: the test starts at
        // the agent it calls, with the runtime server list and the name the popup hands on.
        [Fact]
        public void AServerPickedFromTheListIsTheOneTheLoginConnectsTo()
        {
            GameConfigs.Install(_web.Root + "version", _web.Root);
            ConfigSetup setup = ConfigManager.Instance.GetConfig<ConfigSetup>();
            // The login scene offers the list only to a setup that doesn't ask the version API.
            setup.Askable = false;
            setup.Default.WebUrl = _web.Root;
            setup.Default.ServerName = null;
            ConfigSetupAgent agent = ConfigSetupAgent.Instance;
            ConfigSetupAgentRequest info = agent.RequestInfo();
            Until(() => info.IsDone, "the server list", 20f);

            Game.Conf.GameServer picked = agent.GetRuntimeServers()[0];
            agent.SetDefaultServerName(picked.Name);
            info = agent.RequestInfo();
            Until(() => info.IsDone, "the version check of the start button", 20f);

            Assert.Null(info.Error);
            Assert.Equal(picked.Name, setup.Runtime.ServerDefault);
            Assert.Equal(_web.GameServerPort, setup.Runtime.GetGameServer(setup.Runtime.ServerDefault).Addresses[0].Port);
        }
    }
}
