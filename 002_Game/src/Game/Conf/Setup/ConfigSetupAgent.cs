/*
 * Decides at startup which servers, web roots and patch location the client uses, then fetches the
 * game server list. RequestInfo starts one coroutine that first runs LoadVersion. In non-askable
 * mode LoadVersion copies the defaults from ConfigSetup; in askable mode it sends the client's
 * version key to each ask URI in turn until one answers with a matching version, and copies that
 * answer into ConfigSetup.Runtime, ConfigWebApis and ConfigPatch. The server-list request builds
 * its URI from ConfigWebApis, so it must come after LoadVersion has set the web roots. The result
 * is reported through one shared ConfigSetupAgentRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TitanUtil;
using UnityEngine;

using Game.Common;
using Game.Core;
using Game.Core.Asset;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Conf;

namespace Game.Conf.Setup
{
    public sealed class ConfigSetupAgent : SingletonBase<ConfigSetupAgent>
    {
        /// <summary>
        /// The request currently in flight. It is non-null only between RequestInfo and the
        /// completion callback, so parallel callers share one request.
        /// </summary>
        ConfigSetupAgentRequest _infoReq;

        ConfigSetup ConfigSetup { get { return ConfigManager.Instance.GetConfig<ConfigSetup>(); } }

        public bool IsUseDefaultSetting()
        {
            return !ConfigSetup.Askable;
        }

        public bool IsAlwaysSelectServer()
        {
            return ConfigSetup.Default.AlwaysSelectServer;
        }

        public void SetDefaultServerName(string val)
        {
            ConfigSetup.Default.ServerName = val;
            Log.Info("setup Default server default: '{0}'", val);
        }

        public string GetDefaultServerName()
        {
            return ConfigSetup.Default.ServerName;
        }

        void SetRuntimeServers(GameServer[] servers)
        {
            ConfigSetup.Runtime.GameServers = servers;
        }

        public GameServer[] GetRuntimeServers()
        {
            return ConfigSetup.Runtime.GameServers;
        }

        void SetRuntimeServerDefault(string val)
        {
            ConfigSetup.Runtime.ServerDefault = val;
            Log.Info("setup runtime server default: '{0}'", val);
        }

        void SetRuntimeInMaintenanceMode(bool val)
        {
            ConfigSetup.Runtime.InMaintenanceMode = val;
        }

        void SetRuntimeNeedUpdateApp(bool val)
        {
            ConfigSetup.Runtime.NeedUpdateApp = val;
        }

        /// <summary>
        /// IsFreeApp stays true unless bundleVersion is valid and its second number is the
        /// AndroidPay or IosPay platform. An invalid or unknown version counts as free.
        /// </summary>
        void SetRuntimeIsFreeApp()
        {
            //Sets preset the platform,only ios and android
            bool IsFreeApp = true;
            var configGeneral = ConfigManager.Instance.GetConfig<ConfigGeneral>();
            if (!VersionInfo.IsValid(configGeneral.bundleVersion)) {
            } else {

                var clientVersion = new VersionInfo(configGeneral.bundleVersion);
                if (Enum.IsDefined(typeof(BuildPlatform), clientVersion.appType))
                {
                    var BuildAppType = (BuildPlatform)clientVersion.appType;
                    switch (BuildAppType)
                    {
                        case BuildPlatform.AndroidPay:
                        case BuildPlatform.IosPay:
                            IsFreeApp = false;
                            break;
                    }
                }
            }
            ConfigSetup.Runtime.IsFreeApp = IsFreeApp;
        }

        void SetRuntimeAppDownloadUrl(string val)
        {
            ConfigSetup.Runtime.AppDownloadUrl = val;
            Log.Info("setup runtime app download: '{0}'", val);
        }

        void SetWebApiUriRoot(string val)
        {
            var cnf = ConfigManager.Instance.GetConfig<ConfigWebApis>();
            cnf.WebApiRoot = val;
            Log.Info("setup api login: '{0}'", cnf.GetApiUri(ConfigWebApis.WebModule.Login));
        }

        void SetWebBillingUriRoot(string val)
        {
            var cnf = ConfigManager.Instance.GetConfig<ConfigWebApis>();
            cnf.WebBillingRoot = val;
            Log.Info("setup api billing: '{0}'", cnf.GetApiUri(ConfigWebApis.WebModule.Billing));
        }

        /// <summary>
        /// There are three outcomes. With patch-server loading, it returns the Host of the named
        /// ConfigPatch entry, or empty if the name is empty or has no entry. With local bundle
        /// loading, it returns a file URL under the project data path. Otherwise it returns empty.
        /// </summary>
        string GetPatchRootFromConfigPatch(string patchName)
        {
            var cnf = ConfigManager.Instance.GetConfig<ConfigPatch>();
            string patchRoot = string.Empty;
            if (GameRuntime.LoadAssetBundleFromPatchServer)
            {
                if (!string.IsNullOrEmpty(patchName))
                {
                    var patch = cnf[patchName];
                    if (patch != null)
                        patchRoot = patch.Host;
                }
            }
            else
            {
                if (!GameRuntime.LoadAssetBundleFromPatchServer && GameRuntime.LoadFromAbd)
                    patchRoot = string.Format("file://{0}/Game/assetbundle/", Application.dataPath);
            }
            return patchRoot;
        }

        /// <summary>
        /// Local bundle loading takes the folder from ConfigResource. Otherwise the folder is the
        /// nationality name and the ios or android head joined by a dot and lowercased, taken from
        /// the first two version numbers; the head is Ios only for IosFree and IosPay. Returns null
        /// when the version is invalid or either number is not a defined enum value.
        /// </summary>
        string GetPatchBundleFolder()
        {
            if (!GameRuntime.LoadAssetBundleFromPatchServer && GameRuntime.LoadFromAbd)
            {
                ConfigResource cnf = ConfigManager.Instance.GetConfig<ConfigResource>();
                if (cnf != null)
                    return cnf.BundleVersionPath;
                else
                    return null;
            }

            var configGeneral = ConfigManager.Instance.GetConfig<ConfigGeneral>();
            if (!VersionInfo.IsValid(configGeneral.bundleVersion))
                return null;

            VersionInfo clientVersion = new VersionInfo(configGeneral.bundleVersion);
            if (!Enum.IsDefined(typeof(BuildNationality), clientVersion.country) || !Enum.IsDefined(typeof(BuildPlatform), clientVersion.appType))
                return null;

            BuildPlatform platform = (BuildPlatform)clientVersion.appType;
            AssetBundlePathHead head = AssetBundlePathHead.Android;
            if (platform == BuildPlatform.IosFree || platform == BuildPlatform.IosPay)
                head = AssetBundlePathHead.Ios;

            return string.Format("{0}.{1}", (BuildNationality)clientVersion.country, (AssetBundlePathHead)head).ToLower();
        }

        /// <summary>
        /// Appends "/" to a non-empty folder that lacks one, then stores the root, and the root
        /// plus folder as the bundle path. For root "root/" and folder "abc", the bundle path is
        /// "root/abc/". A null folder adds nothing, so the bundle path equals the root.
        /// </summary>
        void SetPatchRoot(string val)
        {
            var cnf = ConfigManager.Instance.GetConfig<ConfigPatch>();
            string bundleFolder = GetPatchBundleFolder();
            if (!string.IsNullOrEmpty(bundleFolder) && !bundleFolder.EndsWith("/"))
                bundleFolder += "/";

            cnf.PatchRoot = val;
            cnf.PatchBundlePath = AssetBundlePath.Host = val + bundleFolder;
            Log.Info("setup patch root: '{0}'", val);
            Log.Info("setup patch bundle path: '{0}'", AssetBundlePath.Host);
        }

        /// <summary>
        /// A second call while a request is running returns the same request instead of starting
        /// another.
        /// </summary>
        public ConfigSetupAgentRequest RequestInfo()
        {
            if (_infoReq != null)
                return _infoReq;

            ConfigSetupAgentRequest rs = AsyncOpManager.Instance.CreateManagedAsyncOp<ConfigSetupAgentRequest>(7f);
            _infoReq = rs;

            // Runs once when loading ends, whether or not it succeeded. It sets IsFreeApp,
            // completes the request with the exception or null, and clears the field so a later
            // call starts afresh.
            Action<ConfigSetupAgentException> cb = exception => {
                SetRuntimeIsFreeApp();
                _infoReq.Done(exception);
                _infoReq = null;
            };
            StartCoroutine(LoadRequestInfo(cb));
            return rs;
        }

        /// <summary>
        /// Steps LoadVersion by hand, waiting one frame per step and remembering its last yielded
        /// value. This works because LoadVersion yields null while waiting and yields its exception
        /// right before stopping.
        /// </summary>
        IEnumerator LoadRequestInfo(Action<ConfigSetupAgentException> cb)
        {
            object co_rs = null;
            var co = LoadVersion();
            while (co.MoveNext())
            {
                co_rs = co.Current;
                yield return null;
            }

            // Only an exception stops here. Maintenance mode, an empty URI list and a null from
            // ConvertException all end LoadVersion without one, so the server list is still
            // fetched in those cases.
            if (co_rs != null && co_rs.GetType() == typeof(ConfigSetupAgentException))
            {
                cb((ConfigSetupAgentException)co_rs);
                yield break;
            }

            // Must follow LoadVersion, which sets the web API root that this request's URI is
            // built from.
            GetServerListReq req = WebGameApis.SendGetServers();
            while (!req.IsDone)
            {
                yield return null;
            }
            SetRuntimeServers(req.GameServers);

            cb(null);
        }

        IEnumerator LoadVersion()
        {
            // Ignore version checking while :
            // a) Non Ask mode
            // b) ask uri is empty
            if (!ConfigSetup.Askable)
            {
                SetRuntimeInMaintenanceMode(false);
                SetRuntimeNeedUpdateApp(false);

                SetRuntimeServerDefault(ConfigSetup.Default.ServerName);

                SetWebApiUriRoot(ConfigSetup.Default.WebUrl);
                SetWebBillingUriRoot(ConfigSetup.Default.WebUrl);
                SetPatchRoot(GetPatchRootFromConfigPatch(ConfigSetup.Default.PatchName));
                yield break;
            }

            // An empty or missing URI list ends without an exception and without setting any
            // runtime values or roots.
            var uris = ConfigSetup.AskUris;
            if (uris == null || uris.Length == 0)
                yield break;

            // Check client version
            var configGeneral = ConfigManager.Instance.GetConfig<ConfigGeneral>();
            if (!VersionInfo.IsValid(configGeneral.bundleVersion))
            {
                yield return new ConfigSetupAgentException(ConfigSetupAgentExceptionNo.WEB_API_VERSION_NOT_FOUND);
                yield break;
            }

            var clientVersion = new VersionInfo(configGeneral.bundleVersion);
            // URIs are tried in order, but only a version mismatch moves on to the next one; any
            // request error ends the whole check.
            for (int i = 0; i < uris.Length; i++)
            {
                WebGameApiVersionReq versionReq = AsyncOpManager.Instance.CreateManagedAsyncOp<WebGameApiVersionReq>(7f);
                versionReq.Execute(uris[i], clientVersion.key);
                while (!versionReq.IsDone)
                    yield return null;

                if (versionReq.Error != null)
                {
                    // Error number 20 is taken as maintenance mode. It yields no exception, so the
                    // caller counts it as success.
                    if (versionReq.Error.No == 20)
                    {
                        SetRuntimeInMaintenanceMode(true);
                        yield break;
                    }
                    else
                    {
                        yield return versionReq.ConvertException();
                        yield break;
                    }
                }

                var serverVersion = new VersionInfo(versionReq.Version);
                bool versionAllow = false;
                // Both keys (the first two numbers) must match. A client code at or below the
                // server's is allowed; a higher one is allowed only if the server reports
                // compatibility. For client "3.2.105" against server "3.2.110", the keys "3.2"
                // match and 105 ≤ 110, so the version is allowed and NeedUpdateApp becomes true.
                // Client "3.2.112" would need compatibility.
                if (clientVersion.key == serverVersion.key && clientVersion.code <= serverVersion.code)
                    versionAllow = true;
                else if (versionReq.Compatibility && clientVersion.key == serverVersion.key && clientVersion.code > serverVersion.code)
                    versionAllow = true;

                if (versionAllow)
                {
                    SetRuntimeInMaintenanceMode(false);
                    SetRuntimeNeedUpdateApp(clientVersion.code < serverVersion.code);

                    SetRuntimeServerDefault(versionReq.Server);

                    SetWebApiUriRoot(versionReq.Web);
                    SetWebBillingUriRoot(versionReq.WebBilling);
                    SetPatchRoot(versionReq.Patch);

                    SetRuntimeAppDownloadUrl(versionReq.App);

                    GameRuntime.DisableSomeThing = versionReq.Disabled;

                    yield break;
                }
            }
            // Reached only when every URI answered with a version that did not match.
            yield return new ConfigSetupAgentException(ConfigSetupAgentExceptionNo.WEB_API_VERSION_NOT_FOUND);
        }

        /// <summary>
        /// Parses "a.b.c" into country a, appType b and code c, with key "a.b". A string not of
        /// that form leaves every number 0 and the key null.
        /// </summary>
        sealed class VersionInfo
        {
            public int country { get; private set; }
            public int appType { get; private set; }
            public int code { get; private set; }
            public string key { get; private set; }

            public VersionInfo(string str)
            {
                if (string.IsNullOrEmpty(str))
                    return;

                if (!IsValid(str))
                    return;

                int[] splits = Split(str);
                if (splits != null)
                {
                    country = splits[0];
                    appType = splits[1];
                    code = splits[2];
                    key = string.Format("{0}.{1}", country, appType);
                }
            }

            /// <summary>
            /// Requires exactly three dot-separated runs of digits, such as "3.2.105". Signs,
            /// spaces and extra parts fail the match.
            /// </summary>
            public static bool IsValid(string str)
            {
                return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^\d+\.\d+\.\d+$");
            }

            /// <summary>
            /// Once IsValid passes, the three digit runs are the only matches, so the array always
            /// has three items. A run above int.MaxValue makes Convert.ToInt32 throw
            /// OverflowException.
            /// </summary>
            public int[] Split(string str)
            {
                if (!IsValid(str))
                    return null;

                List<int> rs = new List<int>();
                for (Match match = Regex.Match(str, @"\d+"); match.Success; match = match.NextMatch())
                {
                    rs.Add(Convert.ToInt32(match.Value));
                }
                return rs.ToArray();
            }
        }
    }
}
