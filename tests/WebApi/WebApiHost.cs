using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Game.Conf;
using Game.Core.Conf;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The configs the host ships (host/patch/Resources), loaded through ConfigManager as the prelogin scene loads
    /// them, their web addresses pointed at a local root.
    /// </summary>
    public static class GameConfigs
    {
        /// <summary>Puts the app's Resources, as the host ships them, into the engine's data folder.</summary>
        public static void Ship()
        {
            string patch = Path.Combine(AppContext.BaseDirectory, "patch");
            foreach (string file in Directory.GetFiles(Path.Combine(patch, "Resources"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(EngineHost.DataPath, Path.GetRelativePath(patch, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
        }

        /// <summary>Setup asks the version API at askUri; the web API root is already webRoot.</summary>
        public static void Install(string askUri, string webRoot)
        {
            Ship();
            ConfigManager.Instance.LoadAllConfigs();
            EngineHost.RunUntil(() => !ConfigManager.Instance.IsLoading, 10f);
            ConfigManager.Instance.GetConfig<ConfigSetup>().AskUris = new[] { askUri };
            var apis = ConfigManager.Instance.GetConfig<ConfigWebApis>();
            SetField(apis, "_webApiRoot", webRoot);
            SetField(apis, "_webBillingRoot", webRoot);
        }

        /// <summary>Takes the configs out again, so that destroying ConfigManager releases nothing.</summary>
        public static void Uninstall()
        {
            SetField(ConfigManager.Instance, "_configAssets", null);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
