// Stand-in for the game's web servers (version, server list, account, token, transfer code, billing): plain HTTP on 127.0.0.1, in the envelope of the client's WebApiRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server
{
    /// <summary>
    /// Answers GET "?id=&lt;api id&gt;&amp;data=&lt;json&gt;&amp;checksum=&lt;hex&gt;" (POST: the same as form fields)
    /// with {"errno":0,"data":...} or {"errno":n,"data":{}}. A call without id is the version call.
    /// The checksum is not checked. Billing never takes money: no purchase is ever verified.
    /// </summary>
    public sealed class WebServer
    {
        public const int DefaultPort = 8080;

        // Errnos of the APIs, as the client reads them.
        public const int ERRNO_OK = 0;
        public const int ERRNO_UNKNOWN_API = 1;
        public const int ERRNO_ACC_NOT_FOUND = 17;
        public const int ERRNO_CODE_EXPIRED = 20;
        public const int ERRNO_TRADE_NOT_FOUND = 21;
        public const int ERRNO_NOT_PAID = 22;
        public const int ERRNO_PRODUCT_NOT_FOUND = 23;

        private const int REDEEM_CODE_LIFETIME = 24 * 60 * 60;
        private const int REDEEM_CODE_COOLDOWN = 10 * 60;

        private sealed class Account
        {
            public string Auid;
            public string Acc;
            public string Duid;
            public string Code;
            public DateTime CodeTime;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _tradeStatus = new Dictionary<string, string>();
        private HttpListener _listener;
        private Thread _thread;
        private int _port;

        /// <summary>Name, id, host and port of the one game server in the server list.</summary>
        public string GameServerName = "local";
        public int GameServerId = 1;
        public string GameServerHost = "127.0.0.1";
        public int GameServerPort = 7000;

        /// <summary>The game server that the issued login tokens log into.</summary>
        public GameServer Game;

        /// <summary>The version code the version call reports for any client key.</summary>
        public int VersionCode = 0;

        /// <summary>The patch root the version call reports; null: "http://127.0.0.1:&lt;port&gt;/patch/".</summary>
        public string PatchRoot;

        /// <summary>Folder served under /patch/; null serves nothing.</summary>
        public string PatchDirectory;

        public string Root
        {
            get { return string.Format("http://127.0.0.1:{0}/", _port); }
        }

        public void Start(int port)
        {
            _port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(Root);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "WebServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Close();
            _listener = null;
            _thread.Join();
        }

        private void Serve()
        {
            HttpListener listener = _listener;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("WebServer: {0}", e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            if (request.Url.AbsolutePath.StartsWith("/patch/"))
            {
                ServeFile(context, request.Url.AbsolutePath.Substring("/patch/".Length));
                return;
            }

            Dictionary<string, string> fields = ReadFields(request);
            string id, json;
            fields.TryGetValue("id", out id);
            JsonObject data = fields.TryGetValue("data", out json) && !string.IsNullOrEmpty(json)
                ? (JsonObject)JsonNode.Parse(json)
                : new JsonObject();

            JsonNode reply;
            int errno = id == null ? Version(data, out reply) : Call(int.Parse(id), data, out reply);
            JsonObject envelope = new JsonObject { ["errno"] = errno, ["data"] = reply ?? new JsonObject() };
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToJsonString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static Dictionary<string, string> ReadFields(HttpListenerRequest request)
        {
            string query = request.Url.Query.TrimStart('?');
            if (request.HttpMethod == "POST")
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    query = reader.ReadToEnd();
                }
            }
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                fields[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
            return fields;
        }

        private void ServeFile(HttpListenerContext context, string relative)
        {
            string path = PatchDirectory == null ? null : Path.GetFullPath(Path.Combine(PatchDirectory, relative));
            if (path == null || !path.StartsWith(Path.GetFullPath(PatchDirectory)) || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] body = File.ReadAllBytes(path);
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>Any client key runs: it gets this machine's addresses and VersionCode.</summary>
        private int Version(JsonObject data, out JsonNode reply)
        {
            string key = (string)data["key"];
            reply = new JsonObject
            {
                ["version"] = string.Format("{0}.{1}", key, VersionCode),
                ["server"] = GameServerName,
                ["patch"] = PatchRoot ?? Root + "patch/",
                ["web"] = Root,
                ["billing"] = Root,
                ["app"] = Root + "app",
                ["disabled"] = false,
                ["compatibility"] = true,
            };
            return ERRNO_OK;
        }

        private int Call(int id, JsonObject data, out JsonNode reply)
        {
            reply = null;
            lock (_lock)
            {
                switch (id)
                {
                    case 1:
                        return AccCreate(data, out reply);
                    case 2:
                        return TokenCreate(data, out reply);
                    case 17:
                        return RedeemCodeCreate(data, out reply);
                    case 18:
                        return RedeemCodeStatus(data, out reply);
                    case 19:
                        return RedeemCodeSubmit(data, out reply);
                    case 31:
                        reply = new JsonObject { ["list"] = ProductList() };
                        return ERRNO_OK;
                    case 33:
                        return Purchase(data, out reply);
                    case 35:
                        return PurchaseVerify(data, out reply);
                    case 37:
                        return PurchaseUpdate(data);
                    case 39:
                    case 41:
                        reply = new JsonObject { ["url"] = Root + (id == 39 ? "billing/prepay" : "billing/report") };
                        return ERRNO_OK;
                    case 102:
                        reply = ServerList();
                        return ERRNO_OK;
                    default:
                        return ERRNO_UNKNOWN_API;
                }
            }
        }

        /// <summary>A new account; its name, like a transfer code, has the length that PanelRedeem takes (9 to 16, and 16).</summary>
        private int AccCreate(JsonObject data, out JsonNode reply)
        {
            Account account = new Account
            {
                Auid = Guid.NewGuid().ToString("N"),
                Acc = string.Format("acc{0:D9}", _accounts.Count + 1),
                Duid = (string)data["duid"],
            };
            _accounts[account.Auid] = account;
            reply = new JsonObject { ["auid"] = account.Auid };
            return ERRNO_OK;
        }

        private int TokenCreate(JsonObject data, out JsonNode reply)
        {
            reply = null;
            Account account;
            if (!_accounts.TryGetValue((string)data["auid"] ?? string.Empty, out account))
            {
                return ERRNO_ACC_NOT_FOUND;
            }
            string token = Guid.NewGuid().ToString("N");
            if (Game != null)
            {
                Game.IssueToken(token, account.Acc);
            }
            reply = new JsonObject { ["acc"] = account.Acc, ["token"] = token };
            return ERRNO_OK;
        }

        private int RedeemCodeCreate(JsonObject data, out JsonNode reply)
        {
            reply = null;
            Account account;
            if (!_accounts.TryGetValue((string)data["auid"] ?? string.Empty, out account))
            {
                return ERRNO_ACC_NOT_FOUND;
            }
            if (account.Code == null || Remaining(account, REDEEM_CODE_COOLDOWN) <= 0)
            {
                account.Code = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                account.CodeTime = DateTime.UtcNow;
            }
            reply = CodeReply(account);
            return ERRNO_OK;
        }

        private int RedeemCodeStatus(JsonObject data, out JsonNode reply)
        {
            reply = null;
            Account account;
            if (!_accounts.TryGetValue((string)data["auid"] ?? string.Empty, out account))
            {
                return ERRNO_ACC_NOT_FOUND;
            }
            reply = CodeReply(account);
            return ERRNO_OK;
        }

        /// <summary>Hands the account of acc to the device that knows its code; the code is used up.</summary>
        private int RedeemCodeSubmit(JsonObject data, out JsonNode reply)
        {
            reply = null;
            string acc = (string)data["acc"];
            string code = (string)data["code"];
            foreach (Account account in _accounts.Values)
            {
                if (account.Acc != acc)
                {
                    continue;
                }
                if (account.Code == null || account.Code != code)
                {
                    return ERRNO_ACC_NOT_FOUND;
                }
                if (Remaining(account, REDEEM_CODE_LIFETIME) <= 0)
                {
                    return ERRNO_CODE_EXPIRED;
                }
                account.Code = null;
                account.Duid = (string)data["duid"];
                reply = new JsonObject { ["auid"] = account.Auid };
                return ERRNO_OK;
            }
            return ERRNO_ACC_NOT_FOUND;
        }

        private static int Remaining(Account account, int seconds)
        {
            return seconds - (int)(DateTime.UtcNow - account.CodeTime).TotalSeconds;
        }

        private static JsonObject CodeReply(Account account)
        {
            bool has = account.Code != null && Remaining(account, REDEEM_CODE_LIFETIME) > 0;
            return new JsonObject
            {
                ["code"] = has ? account.Code : string.Empty,
                ["lifetime"] = has ? Remaining(account, REDEEM_CODE_LIFETIME) : 0,
                ["cooldown"] = has ? Math.Max(0, Remaining(account, REDEEM_CODE_COOLDOWN)) : 0,
            };
        }

        private static JsonArray ProductList()
        {
            return new JsonArray
            {
                new JsonObject
                {
                    ["key"] = 1, ["productID"] = "gem_small", ["itemID"] = 1, ["amount"] = 60,
                    ["extraItemID"] = 0, ["extraAmount"] = 0, ["mailID"] = 0, ["mailItemID"] = 0,
                    ["mailItemAmount"] = 0, ["icon"] = "gem_small", ["price"] = 1.99,
                },
            };
        }

        /// <summary>Opens an order; it stays unpaid.</summary>
        private int Purchase(JsonObject data, out JsonNode reply)
        {
            reply = null;
            foreach (JsonNode product in ProductList())
            {
                if ((int)product["key"] == (int)data["key"])
                {
                    string tradeNo = Guid.NewGuid().ToString("N");
                    _tradeStatus[tradeNo] = "open";
                    reply = new JsonObject { ["productID"] = (string)product["productID"], ["tradeNo"] = tradeNo };
                    return ERRNO_OK;
                }
            }
            return ERRNO_PRODUCT_NOT_FOUND;
        }

        /// <summary>No store receipt is ever accepted, so no purchase is ever paid.</summary>
        private int PurchaseVerify(JsonObject data, out JsonNode reply)
        {
            reply = null;
            return ERRNO_NOT_PAID;
        }

        private int PurchaseUpdate(JsonObject data)
        {
            string tradeNo = (string)data["tradeNo"] ?? string.Empty;
            if (!_tradeStatus.ContainsKey(tradeNo))
            {
                return ERRNO_TRADE_NOT_FOUND;
            }
            _tradeStatus[tradeNo] = (string)data["status"];
            return ERRNO_OK;
        }

        private JsonArray ServerList()
        {
            return new JsonArray
            {
                new JsonObject
                {
                    ["Name"] = GameServerName,
                    ["Id"] = GameServerId,
                    ["Addresses"] = new JsonArray
                    {
                        new JsonObject { ["Host"] = GameServerHost, ["Port"] = GameServerPort },
                    },
                },
            };
        }
    }
}
