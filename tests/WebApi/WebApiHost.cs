using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Game.Conf;
using Game.Core.Asset;
using Game.Core.Conf;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A fresh engine with the game's configs in force, their web addresses pointed at a local root.
    /// The configs are put into ConfigManager by reflection until the host ships them as assets.
    /// </summary>
    public static class GameConfigs
    {
        public const string BundleVersion = "1.11.5";

        private static int _frameSleep;

        public static void ResetEngine()
        {
            EngineHost.Reset();
            EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "titan-tests", Guid.NewGuid().ToString("N"));
            // Real HTTP needs real time: each simulated frame waits a little longer than usual.
            _frameSleep = EngineHost.FrameSleepMilliseconds;
            EngineHost.FrameSleepMilliseconds = 10;
        }

        /// <summary>Setup asks the version API at askUri; the web API root is already webRoot.</summary>
        public static void Install(string askUri, string webRoot)
        {
            var setup = ScriptableObject.CreateInstance<ConfigSetup>();
            setup.Askable = true;
            setup.AskUris = new[] { askUri };

            var general = ScriptableObject.CreateInstance<ConfigGeneral>();
            general.bundleVersion = BundleVersion;

            var apis = ScriptableObject.CreateInstance<ConfigWebApis>();
            SetField(apis, "_modules", new List<ConfigWebApis.WebModuleCnf>
            {
                Module(ConfigWebApis.WebModule.Login, "login", ConfigWebApis.WebApiID.LoginAccCreate, ConfigWebApis.WebApiID.LoginTokenCreate,
                    ConfigWebApis.WebApiID.RedeemCodeCreate, ConfigWebApis.WebApiID.RedeemCodeStatus, ConfigWebApis.WebApiID.RedeemCodeSubmit),
                Module(ConfigWebApis.WebModule.Billing, "billing", ConfigWebApis.WebApiID.BillingGetList, ConfigWebApis.WebApiID.BillingPurchase),
                Module(ConfigWebApis.WebModule.Game, "game", ConfigWebApis.WebApiID.GameGetServerList),
            });
            SetField(apis, "_webApiRoot", webRoot);
            SetField(apis, "_webBillingRoot", webRoot);

            var patch = ScriptableObject.CreateInstance<ConfigPatch>();

            var assets = new Dictionary<Type, ConfigAsset>();
            foreach (ScriptableObject config in new ScriptableObject[] { setup, general, apis, patch })
            {
                var asset = new ConfigAsset(config.GetType().Name);
                SetField(asset, "_configLoaded", new AssetData(config, config.GetType().Name));
                assets[config.GetType()] = asset;
            }
            SetField(ConfigManager.Instance, "_configAssets", assets);
        }

        /// <summary>Takes the configs out again, so that destroying ConfigManager releases nothing, and
        /// gives the engine its frame wait and data folder back.</summary>
        public static void Uninstall()
        {
            SetField(ConfigManager.Instance, "_configAssets", null);
            EngineHost.FrameSleepMilliseconds = _frameSleep;
            EngineHost.DataPath = null;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static ConfigWebApis.WebModuleCnf Module(ConfigWebApis.WebModule module, string path, params ConfigWebApis.WebApiID[] ids)
        {
            var cnf = new ConfigWebApis.WebModuleCnf();
            var apis = new List<ConfigWebApis.WebApiCnf>();
            foreach (ConfigWebApis.WebApiID id in ids)
            {
                var api = new ConfigWebApis.WebApiCnf();
                SetField(api, "_id", id);
                SetField(api, "_checksumKey", "key" + (int)id);
                apis.Add(api);
            }
            SetField(cnf, "_module", module);
            SetField(cnf, "_path", path);
            SetField(cnf, "_webApiCnfs", apis);
            return cnf;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
