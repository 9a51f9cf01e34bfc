// Stand-in for the game's server: the TCP game server on 127.0.0.1, speaking the client's frames (RC4 both ways, checksum header, type 121 login and 131 RPC, titan.Client through the TitanProto model).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
    /// <summary>
    /// Accepts a login whose username is a token that the web server's token API issued, then pushes
    /// "session established"; refuses any other and closes the connection. Each account keeps its own
    /// PlayerState across connections, and PlayerModules answers its RPCs.
    /// </summary>
    public sealed class GameServer
    {
        public const int DefaultPort = 7000;

        public const byte MessageTypeLogin = 121;
        public const byte MessageTypeRPC = 131;
        public const uint CmdTypeLoginReply = 12;
        public const uint CmdTypeRPC = 13;
        /// <summary>LoginErrno.LoginAuthError of the client: the token is not one the web server issued.</summary>
        public const uint LoginAuthError = 0x10;

        private static readonly byte[] KeyC2S = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly byte[] KeyS2C = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static readonly TitanProto Model = new TitanProto();

        /// <summary>Raised on a connection's thread with each RPC request, before it is answered.</summary>
        public event Action<rpc.Rpc> RequestReceived;

        /// <summary>The account each issued token logs into, and each account's player; they outlive connections.</summary>
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, PlayerState> _players = new Dictionary<string, PlayerState>();

        private readonly List<Connection> _connections = new List<Connection>();
        private TcpListener _listener;
        private Thread _thread;

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the port.</summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _thread = new Thread(Accept) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Stop();
            _listener = null;
            _thread.Join();
            lock (_connections)
            {
                foreach (Connection connection in _connections)
                {
                    connection.Close();
                }
                _connections.Clear();
            }
        }

        private void Accept()
        {
            TcpListener listener = _listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Connection connection = new Connection(this, client);
                lock (_connections)
                {
                    _connections.Add(connection);
                }
                new Thread(connection.Run) { IsBackground = true, Name = "GameServerConnection" }.Start();
            }
        }

        /// <summary>Lets token log into the account acc; the web server's token API calls it.</summary>
        public void IssueToken(string token, string acc)
        {
            lock (_players)
            {
                _tokens[token] = acc;
            }
        }

        /// <summary>The player of the account acc, new at its first use.</summary>
        public PlayerState PlayerOf(string acc)
        {
            lock (_players)
            {
                PlayerState player;
                if (!_players.TryGetValue(acc, out player))
                {
                    player = new PlayerState();
                    _players[acc] = player;
                }
                return player;
            }
        }

        private PlayerState LogIn(string token)
        {
            string acc;
            lock (_players)
            {
                if (token == null || !_tokens.TryGetValue(token, out acc))
                {
                    return null;
                }
            }
            return PlayerOf(acc);
        }

        /// <summary>Sends an unsolicited RPC to every open connection.</summary>
        public void Push(rpc.Rpc r)
        {
            lock (_connections)
            {
                foreach (Connection connection in _connections)
                {
                    connection.SendRpc(r);
                }
            }
        }

        private static byte Checksum(byte type, int size)
        {
            return (byte)((type * 3 + size) % 30 ^ 0x5C);
        }

        private sealed class Connection
        {
            private readonly GameServer _server;
            private readonly TcpClient _client;
            private readonly NetworkStream _stream;
            private readonly Rc4 _c2s = new Rc4(KeyC2S);
            private readonly Rc4 _s2c = new Rc4(KeyS2C);
            private PlayerState _player;

            public Connection(GameServer server, TcpClient client)
            {
                _server = server;
                _client = client;
                _stream = client.GetStream();
            }

            public void Run()
            {
                byte[] header = new byte[4];
                try
                {
                    while (ReadFull(header))
                    {
                        _c2s.Crypt(header, 0, header.Length);
                        byte type = header[1];
                        int size = (header[2] << 8) | header[3];
                        if (header[0] != Checksum(type, size))
                        {
                            Console.Error.WriteLine("GameServer: bad frame checksum, closing");
                            break;
                        }
                        if (size == 0)
                        {
                            continue;
                        }
                        byte[] body = new byte[size];
                        if (!ReadFull(body))
                        {
                            break;
                        }
                        _c2s.Crypt(body, 0, size);
                        titan.Client msg = (titan.Client)Model.Deserialize(new MemoryStream(body), null, typeof(titan.Client));
                        if (!Handle(type, msg))
                        {
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!(e is IOException) && !(e is ObjectDisposedException))
                    {
                        Console.Error.WriteLine("GameServer: {0}", e);
                    }
                }
                Close();
                lock (_server._connections)
                {
                    _server._connections.Remove(this);
                }
            }

            public void Close()
            {
                _client.Close();
            }

            /// <summary>False when the connection is to be closed: after a refused login.</summary>
            private bool Handle(byte type, titan.Client msg)
            {
                switch (type)
                {
                    case MessageTypeLogin:
                        _player = _server.LogIn(msg.login == null ? null : msg.login.username);
                        uint errno = _player == null ? LoginAuthError : 0;
                        Send(MessageTypeLogin, new titan.Client
                        {
                            cmd = CmdTypeLoginReply,
                            login_reply = new titan.LoginReply { success = errno == 0, errno = errno },
                        });
                        if (errno != 0)
                        {
                            return false;
                        }
                        SendRpc(PlayerModules.SessionEstablished());
                        break;
                    case MessageTypeRPC:
                        if (_player == null)
                        {
                            return false;
                        }
                        foreach (rpc.Rpc r in msg.rpc_pack)
                        {
                            _server.RequestReceived?.Invoke(r);
                            rpc.Rpc reply = PlayerModules.Answer(_player, r);
                            if (reply != null)
                            {
                                SendRpc(reply);
                            }
                            foreach (rpc.Rpc push in _player.TakePushes())
                            {
                                SendRpc(push);
                            }
                        }
                        break;
                    default:
                        Console.Error.WriteLine("GameServer: unknown message type {0}", type);
                        break;
                }
                return true;
            }

            public void SendRpc(rpc.Rpc r)
            {
                titan.Client msg = new titan.Client { cmd = CmdTypeRPC };
                msg.rpc_pack.Add(r);
                Send(MessageTypeRPC, msg);
            }

            private void Send(byte type, titan.Client msg)
            {
                lock (this)
                {
                    SendLocked(type, msg);
                }
            }

            private void SendLocked(byte type, titan.Client msg)
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(new byte[4], 0, 4);
                Model.Serialize(ms, msg);
                byte[] frame = ms.ToArray();
                int size = frame.Length - 4;
                frame[0] = Checksum(type, size);
                frame[1] = type;
                frame[2] = (byte)(size >> 8);
                frame[3] = (byte)(size & 0xFF);
                _s2c.Crypt(frame, 0, frame.Length);
                _stream.Write(frame, 0, frame.Length);
            }

            private bool ReadFull(byte[] buf)
            {
                int read = 0;
                while (read < buf.Length)
                {
                    int n = _stream.Read(buf, read, buf.Length - read);
                    if (n <= 0)
                    {
                        return false;
                    }
                    read += n;
                }
                return true;
            }
        }

        /// <summary>The RC4 stream cipher, one continuous keystream per instance.</summary>
        private sealed class Rc4
        {
            private readonly byte[] _s = new byte[256];
            private int _i;
            private int _j;

            public Rc4(byte[] key)
            {
                for (int k = 0; k < 256; k++)
                {
                    _s[k] = (byte)k;
                }
                for (int k = 0, j = 0; k < 256; k++)
                {
                    j = (j + _s[k] + key[k % key.Length]) & 0xFF;
                    byte t = _s[k];
                    _s[k] = _s[j];
                    _s[j] = t;
                }
            }

            public void Crypt(byte[] buf, int offset, int count)
            {
                for (int k = offset; k < offset + count; k++)
                {
                    _i = (_i + 1) & 0xFF;
                    _j = (_j + _s[_i]) & 0xFF;
                    byte t = _s[_i];
                    _s[_i] = _s[_j];
                    _s[_j] = t;
                    buf[k] ^= _s[(_s[_i] + _s[_j]) & 0xFF];
                }
            }
        }
    }
}
