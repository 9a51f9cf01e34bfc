/*
 * Startup configuration. It holds serialized asking flags and URIs and a DefaultSetup block, plus
 * a RuntimeSetup that is filled at run time through internal setters with maintenance, update,
 * free-app and download state and the list of game servers. Game servers are looked up by name
 * through a dictionary built lazily from GameServers. GameServer and ServerAddress are plain
 * holders for a server's name and ID and its host and port pairs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Conf
{
    public sealed class ConfigSetup : ScriptableObject
    {
        [SerializeField]
        private bool _askable;

        [SerializeField]
        private string[] _askUris;

        [SerializeField]
        private DefaultSetup _default;

        [SerializeField]
        private RuntimeSetup _runtime;

        // 詢問不同的server
        public bool Askable
        {
            get { return _askable; }
            set { _askable = value; }
        }

        // 詢問的來源
        public string[] AskUris
        {
            get { return _askUris; }
            set { _askUris = value; }
        }

        //預設設定檔
        public DefaultSetup Default
        {
            get { return _default; }
            // Default and Runtime have internal setters, so only code in the same assembly
            // replaces them.
            internal set { _default = value; }
        }
        
        public RuntimeSetup Runtime
        {
            get
            {
                // Created on first read when none is present, so callers get an object with its
                // default values instead of null.
                if (_runtime == null)
                {
                    _runtime = new RuntimeSetup();
                }
                return _runtime;
            }
            internal set { _runtime = value; }
        }
    }

    public sealed class RuntimeSetup
    {
        /// <summary>
        /// InMaintenanceMode and IsFreeApp both read true until they are set.
        /// </summary>
        private bool _inMaintenanceMode = true;
        private bool _needUpdateApp;
        private bool _isFreeApp = true;
        private string _appDownloadUrl;
        private Dictionary<string, GameServer> _serverLookup;

        // 伺服器維護中，是否可以登入
        public bool InMaintenanceMode
        {
            get { return _inMaintenanceMode; }
            internal set { _inMaintenanceMode = value; }
        }

        // 是否需要下載最新的APK (連到伺服器的版號要和手機上的一致)
        public bool NeedUpdateApp
        {
            get { return _needUpdateApp; }
            internal set { _needUpdateApp = value; }
        }

        public bool IsFreeApp
        {
            get { return _isFreeApp; }
            internal set { _isFreeApp = value; }
        }

        // Android或是iOS下載的網址
        public string AppDownloadUrl
        {
            get { return _appDownloadUrl; }
            internal set { _appDownloadUrl = value; }
        }

        // 預設要選擇的GameServer名稱
        public string ServerDefault { get; internal set; }
        public GameServer[] GameServers { get; internal set; }

        private Dictionary<string, GameServer> ServerLookup
        {
            get
            {
                // Built once, on first use, from GameServers, so GameServers must be assigned
                // before then. Duplicate names make Add throw, and a later assignment to
                // GameServers is not reflected.
                if (_serverLookup == null)
                {
                    _serverLookup = new Dictionary<string, GameServer>();
                    foreach (var gameServer in GameServers)
                    {
                        _serverLookup.Add(gameServer.Name, gameServer);
                    }
                }
                return _serverLookup;
            }
        }

        /// <summary>
        /// Call this before GetGameServer, which throws KeyNotFoundException for a name that is not
        /// present.
        /// </summary>
        public bool HasGameServer(string serverName)
        {
            return ServerLookup.ContainsKey(serverName);
        }

        public GameServer GetGameServer(string serverName)
        {
            return ServerLookup[serverName];
        }

        /// <summary>
        /// Returns null instead of throwing when the name is absent.
        /// </summary>
        private GameServer TryGetGameServer(string serverName)
        {
            GameServer gameServer;
            ServerLookup.TryGetValue(serverName, out gameServer);
            return gameServer;
        }
    }

    public sealed class GameServer
    {
        public string Name;
        public int Id;
        /// <summary>
        /// A single server may list several addresses.
        /// </summary>
        public ServerAddress[] Addresses;
    }

    public sealed class ServerAddress
    {
        public string Host;
        public int Port;
    }

    [System.Serializable]
    public sealed class DefaultSetup
    {
        [SerializeField]
        private string _serverName;

        /// <summary>
        /// 每次進遊戲都詢問的server，若是false就沿用之前的設定
        /// </summary>
        [SerializeField]
        private bool _alwaysSelectServer;

        [SerializeField]
        private string _patchName;

        [SerializeField]
        private string _webUrl;

        [SerializeField]
        private LoginType _editorLoginType;

        [SerializeField]
        private string _editorLoginUsername;

        [SerializeField]
        private string _editorLoginPassword;

        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        public bool AlwaysSelectServer
        {
            get { return _alwaysSelectServer; }
            // The setter is private, so outside this class the flag comes only from the serialized
            // asset.
            private set { _alwaysSelectServer = value; }
        }

        public string PatchName
        {
            get { return _patchName; }
            set { _patchName = value; }
        }

        public string WebUrl
        {
            get { return _webUrl; }
            set { _webUrl = value; }
        }

        public LoginType EditorLoginType
        {
            get { return _editorLoginType; }
            set { _editorLoginType = value; }
        }

        public string EditorLoginUsername
        {
            get { return _editorLoginUsername; }
            set { _editorLoginUsername = value; }
        }

        public string EditorLoginPassword
        {
            get { return _editorLoginPassword; }
            set { _editorLoginPassword = value; }
        }
    }
}
