/*
 * A Unity component that owns the network core and routes traffic between it and game code. Awake
 * creates the NetCore, passing itself in as the event sink, along with a ClientRpc dispatcher.
 * LateUpdate polls the network once per frame, and OnDestroy disconnects. Game code must call
 * RegisterClientEventHandler before Connect or SendLogin; otherwise those calls log an error and
 * return. Incoming messages are routed by their type byte, either to the login handler or to the
 * RPC dispatcher.
 */
using System;
using System.Text;
using UnityEngine;
using TitanUtil;

namespace SolbeNix
{
    // CLR与Unity沟通桥梁
    // 堆栈主体，提供连接，RPC等功能
    public class StackCore : MonoBehaviour, NetCoreEvent
    {
        // message type
        public const byte MessageTypeLogin = 121;
        public const byte MessageTypeRPC   = 131;
        // push packet message
        public const UInt32 CmdTypeLogin      = 11;
        public const UInt32 CmdTypeLoginReply = 12;
        public const UInt32 CmdTypeRPC        = 13;

        private static StackCore instance = null;
        /// <summary>
        /// Returns the StackCore already in the scene, or creates one on a new GameObject that
        /// survives scene loads. The private setter ignores any assignment.
        /// </summary>
        public static StackCore Instance
        {
            get {
                if (instance == null)
                {
                    instance = FindObjectOfType<StackCore>();
                    if (instance == null)
                    {
                        GameObject obj = new GameObject();
                        obj.name = typeof(StackCore).Name;

                        instance = obj.AddComponent<StackCore>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return instance;
            }
            private set { }
        }

        private NetCore net;
        private ClientRpc client_rpc;
        private ClientEvent client_events;

        /// <summary>
        /// Runs from Awake. Until then net is null, so the public connect and send calls return
        /// without doing anything.
        /// </summary>
        private void init()
        {
            net = new NetCore(this);
            client_rpc = new ClientRpc();
        }

        /// <summary>
        /// Disconnects only when a connection is open; client_events is left unchanged.
        /// </summary>
        private void fini()
        {
            if (net == null)
                return;
            if (net.is_connected)
                net.disconnect();
        }

        private bool event_handler_check()
        {
            if (client_events == null)
            {
                Log.Error("unregistered event handler, please call the RegisterClientEventHandler() fisrt");
                return false;
            }
            return true;
        }

        private void poll()
        {
            if (net == null)
                return;

            // An exception from net.poll is logged and swallowed, so the frame carries on and the
            // next LateUpdate polls again.
            try
            {
                // network poll
                net.poll();
            }
            catch (Exception e)
            {
                // 发生错误
                Log.Exception(e, "event execution error");
            }
            finally
            {
            }
        }


        // exported class methods for C# (无需锁)
        // 注册事件处理接口
        public void RegisterClientEventHandler(ClientEvent ev_handler)
        {
            // Replaces any earlier handler. Passing null makes later Connect and SendLogin calls
            // fail the check.
            client_events = ev_handler;
        }

        // 连接服务器
        public void Connect(string host, int port, int timeout)
        {
            if (net == null)
                return;

            if (!event_handler_check())
                return;

            net.connect(host, port, timeout);
        }

        public void SendLogin(string username, string password, string json_data)
        {
            if (net == null)
                return;

            if (!event_handler_check())
                return;

            // The password is sent as ASCII bytes, while username and json_data go as strings. The
            // reply comes back later through on_message as a login-type message.
            var msg = new titan.Client
            {
                cmd = CmdTypeLogin,
                login = new titan.Login
                {
                    username = username,
                    password = Encoding.ASCII.GetBytes(password),
                    json_data = json_data,
                }
            };

            net.send_message(MessageTypeLogin, msg);
        }

        /// <summary>
        /// Unlike Connect and SendLogin, this skips the handler check. Each call wraps exactly one
        /// rpc in its own message.
        /// </summary>
        public void SendRpc(rpc.Rpc r)
        {
            if (net == null)
                return;

            var msg = new titan.Client
            {
                cmd = CmdTypeRPC,
            };
            msg.rpc_pack.Add(r);

            net.send_message(MessageTypeRPC, msg);
        }

        // NetCoreEvent Interface
        // 连接事件
        public void on_connected()
        {
            client_events.OnConnected(net.addr);
        }

        public void on_connect_timeout()
        {
            client_events.OnConnectTimeout(net.addr);
        }

        public void on_connect_error(int errno, string errmsg)
        {
            client_events.OnConnectError(net.addr, errno, errmsg);
        }

        // 断开连接事件
        public void on_closed()
        {
            client_events.OnDisconnected(net.addr);
        }

        // 数据事件
        public void on_message(byte type, titan.Client msg)
        {
            // For an RPC message only rpc_pack[0] is dispatched. Unknown types are logged as
            // warnings and dropped.
            switch (type)
            {
                case MessageTypeLogin:
                    client_events.OnLoginReply(msg.login_reply.success, msg.login_reply.errno);
                    break;
                case MessageTypeRPC:
                    client_rpc.dispatch(msg.rpc_pack[0]);
                    break;
                default:
                    Log.Warn("unknown message type: {0}", type);
                    break;
            }
        }

        public void on_message_error(int errno, string desc, string errmsg)
        {
            Log.Error("ERR{0} - {1}, err: {2}", errno, desc, errmsg);
        }

        void Awake()
        {
            init();
        }

		// LateUpdate is called once per frame
		void LateUpdate ()
        {
            poll();
		}

        void OnDestroy()
        {
            fini();
        }
    }
}
