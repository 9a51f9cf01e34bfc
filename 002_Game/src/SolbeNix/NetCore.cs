/*
 * Frames, encrypts and queues protobuf messages over an asynchronous socket, and turns socket
 * callbacks into events run on the caller's thread. send_message puts encoded messages on a locked
 * queue. A background thread drains that queue into a buffer, prefixing each message with a 4-byte
 * Header, then RC4-encrypts and writes the buffered bytes. Incoming bytes are decrypted in
 * on_read, appended to a FIFO buffer and parsed by a header/body state machine. Decoded messages,
 * errors and connection changes are queued as actions that run only when poll is called.
 */
extern alias proto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ProtoBuf;
using ProtoBuf.Meta;

namespace SolbeNix
{
    /// <summary>
    /// A 4-byte frame header made of a checksum byte, a message type byte and a 16-bit body size.
    /// decode checks the checksum before storing type and size, and keeps the previous values on a
    /// mismatch.
    /// </summary>
    public class Header
    {
        private static byte ChkSumKey = 0x5C;
        private static byte ChkSumMod = 30;
        private static byte MsgTypeMul = 3;

        private static int ChkSumLen = sizeof(byte);
        private static int MsgTypeLen = sizeof(byte);
        private static int MsgSizeLen = sizeof(ushort);
        /// <summary>
        /// HeaderLen is 1 + 1 + 2 = 4, and encode writes indices 0 to 3, so the buffer must hold at
        /// least 4 bytes.
        /// </summary>
        private static int HeaderLen = ChkSumLen + MsgTypeLen + MsgSizeLen;

        private byte type;
        private ushort size;

        public static int Length { get { return HeaderLen; } private set { } }
        public byte message_type { get { return type; } private set { } }
        public ushort message_size { get { return size; } private set { } }

        private static byte calc_chksum(byte msg_type, ushort msg_size)
        {
            // By operator precedence this computes ((type * 3 + size) % 30) ^ 0x5C. For example,
            // type 2 and size 100 give 106, then 106 % 30 = 16, then 16 ^ 0x5C = 0x4C.
            return (byte)((msg_type * MsgTypeMul + msg_size) % ChkSumMod ^ ChkSumKey);
        }

        // endianness-dependent helper
        private static void ushort2byte(ushort s, out byte b1, out byte b2)
        {
            // On little-endian hosts b1 takes the high byte, so 0x0102 is sent as 0x01, 0x02. On
            // big-endian hosts b1 takes the low byte instead.
            if (BitConverter.IsLittleEndian)
            {
                b1 = (byte)(s >> 8);
                b2 = (byte)(s & 0xFF);
            }
            else
            {
                b2 = (byte)(s >> 8);
                b1 = (byte)(s & 0xFF);
            }
        }

        // endianness-dependent helper
        private static ushort byte2ushort(byte b1, byte b2)
        {
            return BitConverter.IsLittleEndian ? (ushort)((b1 << 8) + b2) : (ushort)((b2 << 8) + b1);
        }

        public static void encode(byte msg_type, ushort msg_size, byte[] buf)
        {
            buf[0] = calc_chksum(msg_type, msg_size);
            buf[1] = msg_type;
            ushort2byte(msg_size, out buf[2], out buf[3]);
        }

        public static byte[] encode(byte msg_type, ushort msg_size)
        {
            byte[] buf = new byte[Header.HeaderLen];
            encode(msg_type, msg_size, buf);
            return buf;
        }

        public bool decode(byte[] buf)
        {
            byte chksum = buf[0];
            byte msg_type = buf[1];
            ushort msg_size = byte2ushort(buf[2], buf[3]);

            byte chk = calc_chksum(msg_type, msg_size);
            if (chksum != chk)
            {
                TitanUtil.Log.Error("invalid header checksum, 0x{0:x} expected, got 0x{1:x}", chk, chksum);
                return false;
            }

            this.type = msg_type;
            this.size = msg_size;
            return true;
        }
    }

    public class NetCore : TitanUtil.AsyncSockEvent
    {
        private enum ReadState { Header = 1, Body = 2, }

        /// <summary>
        /// Commands for the sending thread: SendBody appends a framed message, ClearBuffer drops
        /// unsent bytes, and Quit ends the thread.
        /// </summary>
        private class SendTask
        {
            public const int SendBody = 1;
            public const int ClearBuffer = 8;
            public const int Quit = 9;

            public int cmd;
            public byte type;
            public byte[] body;
            public int size;
        }

        private TitanUtil.AsyncSock async_sock;
        private TitanUtil.FIFOBuffer read_buf;
        private ReadState read_state;
        private Header header;

        /// <summary>
        /// Recreated in on_connected so each connection's decrypt stream starts fresh. The
        /// client-to-server cipher is created inside each sending thread instead.
        /// </summary>
        private TitanUtil.RC4 key_s2c;

        public bool is_connected { get { return async_sock.is_connected; } }
        public string addr { get { return async_sock.addr; } }

        private Queue<SendTask> send_queue;
        private Queue<Action> event_queue;

        private NetCoreEvent event_cb;

        private static byte[] KeyC2S = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] KeyS2C = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// 65535 is the largest size the 16-bit header field can carry, and send_message drops
        /// anything larger.
        /// </summary>
        public static readonly uint MsgBufferMax = 0xFFFF;

        public NetCore(NetCoreEvent callback)
        {
            async_sock = new TitanUtil.AsyncSock(this);
            read_buf = new TitanUtil.FIFOBuffer();
            read_state = ReadState.Header;
            header = new Header();

            key_s2c = new TitanUtil.RC4(KeyS2C);

            send_queue = new Queue<SendTask>();
            event_queue = new Queue<Action>();

            event_cb = callback;
        }

        private void send_queue_put(SendTask s)
        {
            lock (send_queue)
            {
                send_queue.Enqueue(s);
                // The queue is pulsed only on the change from empty to one item, because the
                // consumer blocks only when the queue is empty.
                if (send_queue.Count == 1)
                {
                    Monitor.PulseAll(send_queue);
                }
            }
        }

        /// <summary>
        /// With wait false, an empty queue returns null at once. With wait true, the call releases
        /// the lock and blocks until send_queue_put pulses, then dequeues.
        /// </summary>
        private SendTask send_queue_get(bool wait)
        {
            lock (send_queue)
            {
                if (send_queue.Count == 0)
                {
                    if (!wait)
                        return null;
                    Monitor.Wait(send_queue);
                }
                return send_queue.Dequeue();
            }
        }

        private void send_queue_clear()
        {
            lock (send_queue)
            {
                send_queue.Clear();
            }
        }

        private void event_queue_put(Action act)
        {
            lock (event_queue)
            {
                event_queue.Enqueue(act);
            }
        }

        private Action event_queue_get()
        {
            lock (event_queue)
            {
                if (event_queue.Count == 0)
                    return null;
                return event_queue.Dequeue();
            }
        }

        private static void launch_thread(ThreadStart fn)
        {
            Thread thread = new Thread(fn);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the connect to finish. If it has not finished and
        /// cancel_connect reports success, a timeout event is queued. If connect returns null, the
        /// method returns without queuing anything.
        /// </summary>
        private void thread_connect(string host, int port, int timeout)
        {
            var ar = async_sock.connect(host, port);
            if (ar == null)
            {
                return;
            }

            var success = ar.AsyncWaitHandle.WaitOne(timeout);
            if (!success && async_sock.cancel_connect())
            {
                event_queue_put(() => { event_cb.on_connect_timeout(); });
            }
        }

        /// <summary>
        /// Started by on_connected, with its own key_c2s so each connection's outgoing stream
        /// starts from a fresh cipher state. It takes tasks into buf until the queue is empty, and
        /// blocks only when both the queue and buf are empty. Once no task is pending, everything
        /// in buf is encrypted and sent in one write, so several messages can leave together.
        /// </summary>
        private void thread_sending()
        {
            TitanUtil.FIFOBuffer buf = new TitanUtil.FIFOBuffer();
            TitanUtil.RC4 key_c2s = new TitanUtil.RC4(KeyC2S);
            while (true)
            {
                var task = send_queue_get(false);
                if (task == null)
                {
                    if (buf.length <= 0)
                        task = send_queue_get(true);
                }

                if (task != null)
                {
                    switch (task.cmd)
                    {
                        case SendTask.SendBody:
                            // task.size is used rather than body.Length because the encoded array
                            // can be longer than the message. send_message already capped the size
                            // at 0xFFFF, so the ushort cast loses nothing.
                            var hb = Header.encode(task.type, (ushort)(task.size));
                            buf.write(hb, 0, Header.Length);
                            buf.write(task.body, 0, task.size);
                            break;
                        case SendTask.ClearBuffer:
                            buf.clear();
                            break;
                        // Quit returns immediately, and bytes still in buf are not written.
                        case SendTask.Quit:
                            return;
                        default:
                            TitanUtil.Log.Warn("unknown task cmd: {0}", task.cmd);
                            break;
                    }
                }
                else
                {
                    var d = new byte[buf.length];
                    int sz = buf.read(d, 0, buf.length);
                    key_c2s.crypt(d, 0, sz);
                    async_sock.write(d, 0, sz);
                }
            }
        }

        /// <summary>
        /// Returns at once, and the outcome is reported later through the event queue that poll
        /// drains.
        /// </summary>
        public void connect(string host, int port, int timeout)
        {
            launch_thread(() => { thread_connect(host, port, timeout); });
        }

        public void disconnect()
        {
            async_sock.disconnect();
        }

        /// <summary>
        /// When not connected, when msg is null, or when the message is too large, it is dropped
        /// with at most a log line. An encode failure calls event_cb directly on the calling thread
        /// rather than through the event queue.
        /// </summary>
        public void send_message(byte type, titan.Client msg)
        {
            if (!async_sock.is_connected)
            {
                TitanUtil.Log.Warn("not connected, cannot send message now");
                return;
            }

            if (msg == null) return;

            byte[] body = null;
            int msg_size = 0;
            try
            {
                body = Protocol.encode(msg, out msg_size);
            }
            catch (ProtoException exc)
            {
                event_cb.on_message_error(0, "message encode error", exc.Message);
                return;
            }

            if ((uint)msg_size > MsgBufferMax)
            {
                TitanUtil.Log.Error("message length({0}) limit({1}) exceeded", msg_size, MsgBufferMax);
                return;
            }

            send_queue_put(new SendTask() { cmd = SendTask.SendBody, type = type, body = body, size = msg_size });
        }

        /// <summary>
        /// Runs queued callbacks on the calling thread until the queue is empty, including any that
        /// are queued while it runs.
        /// </summary>
        public void poll()
        {
            while (true)
            {
                var act = event_queue_get();
                if (act == null)
                    break;
                act();
            }
        }

        // be called by async_sock
        public void on_connected()
        {
            // Stale bytes, a half-read frame or the previous decrypt state would corrupt parsing
            // of the new stream, so all three are reset.
            if (read_buf.length > 0)
            {
                TitanUtil.Log.Warn("read-buffer is not empty, discarding leftover bytes");
            }
            read_buf.clear();
            read_state = ReadState.Header;
            key_s2c = new TitanUtil.RC4(KeyS2C);

            launch_thread(() => { thread_sending(); });
            event_queue_put(() => { event_cb.on_connected(); });
        }

        public void on_closed()
        {
            // Pending sends are dropped before Quit is queued, so Quit is the next task the
            // sending thread dequeues.
            send_queue_clear();
            send_queue_put(new SendTask() { cmd = SendTask.Quit });

            event_queue_put(() => { event_cb.on_closed(); });
        }

        public void on_read(byte[] data, int size)
        {
            // Decrypts in place, so the caller's array is modified. Bytes must arrive in stream
            // order for the RC4 state to stay aligned.
            key_s2c.crypt(data, 0, size);
            read_buf.write(data, 0, size);

            // Parses as many complete frames as are buffered. A step that returns false stops the
            // loop until more data arrives.
            while (read_buf.length > 0)
            {
                bool suc = false;
                switch (read_state)
                {
                    case ReadState.Header:
                        suc = read_hdr();
                        break;
                    case ReadState.Body:
                        suc = read_body();
                        break;
                    default:
                        event_queue_put(() => { event_cb.on_message_error(0, "read error", "unknown read state"); });
                        return;
                }

                if (!suc)
                    break;
            }
        }

        public void on_connect_error(int errno, string errmsg)
        {
            event_queue_put(() =>
            {
                event_cb.on_connect_error(errno, errmsg);
            });
        }

        public void on_read_error(int errno, string errmsg)
        {
            event_queue_put(() =>
            {
                event_cb.on_message_error(errno, "socket read error", errmsg);
            });
        }

        public void on_write_error(int errno, string errmsg)
        {
            event_queue_put(() =>
            {
                event_cb.on_message_error(errno, "socket write error", errmsg);
            });
        }

        private bool read_hdr()
        {
            if (read_buf.length < Header.Length)
                return false;

            byte[] buf = new byte[Header.Length];
            if (read_buf.read(buf, 0, Header.Length) != Header.Length)
            {
                event_queue_put(() =>
                {
                    event_cb.on_message_error(0, "header read error", "cannot read from buffer");
                });
                return false;
            }

            if (!header.decode(buf))
            {
                event_queue_put(() =>
                {
                    event_cb.on_message_error(0, "header decode error", "checksum mismatch");
                });
                return false;
            }

            // A zero-size frame stays in the Header state, so it produces no message event.
            if (header.message_size > 0)
                read_state = ReadState.Body;

            return true;
        }

        private bool read_body()
        {
            // Waits for the whole body. For example, with size 300 and 120 bytes buffered it
            // returns false, and the next on_read tries again.
            if (read_buf.length < header.message_size)
                return false;

            byte[] buf = new byte[header.message_size];
            if (read_buf.read(buf, 0, header.message_size) != header.message_size)
            {
                event_queue_put(() =>
                            {
                                event_cb.on_message_error(0, "body read error", "cannot read from buffer");
                            });

                return false;
            }

            // The state goes back to Header before decoding, so a decode failure drops only this
            // body and parsing resumes at the next header.
            read_state = ReadState.Header;

            titan.Client msg = null;
            try
            {
                msg = Protocol.decode(buf, buf.Length);
            }
            catch (ProtoException exc)
            {
                event_queue_put(() =>
                {
                    event_cb.on_message_error(0, "message decode error", exc.Message);
                });
                return false;
            }

            // The type is copied to a local because the next frame overwrites header before poll
            // runs the queued lambda.
            byte msg_type = header.message_type;
            event_queue_put(() => { event_cb.on_message(msg_type, msg); });
            return true;
        }
    }

    public static class Protocol
    {
        private static proto::TitanProto proto = new proto::TitanProto();

        public static byte[] encode(titan.Client msg, out int size)
        {
            var ms = new MemoryStream();
            proto.Serialize(ms, msg);
            size = (int)ms.Length;
            // GetBuffer can return an array longer than the serialized data, so callers must use
            // size rather than the array length.
            return ms.GetBuffer();
        }

        public static titan.Client decode(byte[] buf, int size)
        {
            var ms = new MemoryStream(buf, 0, size);
            var msg = proto.Deserialize(ms, null, typeof(titan.Client)) as titan.Client;
            return msg;
        }
    }
}
