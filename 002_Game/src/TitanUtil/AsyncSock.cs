/*
 * Runs one TCP connection at a time behind _lock, which guards _socket, _connecting and
 * _connected. connect stores the socket and sets _connecting before BeginConnect, so
 * cancel_connect or disconnect can take it away, and on_connect_done checks that the socket is
 * still _socket before going on. After a connect succeeds, a background thread blocks in Receive
 * until the peer closes or an error occurs. Read and write errors are reported only while that
 * socket is still current.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace TitanUtil
{
    /// <summary>
    /// A TCP client. connect starts the connection in the background and hands back its
    /// IAsyncResult, so that the caller can wait on it with a timeout and then call cancel_connect.
    /// Once connected a background thread reads and passes the bytes to on_read; on_closed comes
    /// once per connection, when either side closes it.
    /// </summary>
    public class AsyncSock
    {
        private const int ReadBufferSize = 8192;

        private readonly AsyncSockEvent _handler;
        private readonly object _lock = new object();
        private Socket _socket;
        /// <summary>
        /// While _connecting is true, _socket is not null, which cancel_connect relies on when it
        /// closes the socket.
        /// </summary>
        private bool _connecting;
        private bool _connected;
        private string _addr;

        public AsyncSock(AsyncSockEvent handler)
        {
            _handler = handler;
            _addr = string.Empty;
        }

        public bool is_connected
        {
            get { lock (_lock) { return _connected; } }
        }

        public string addr
        {
            get { return _addr; }
        }

        /// <summary>
        /// Returns null, after on_connect_error, when the connection cannot even be started, or while
        /// another is open or under way.
        /// </summary>
        public IAsyncResult connect(string host, int port)
        {
            // The socket is made before taking the lock and is closed again if another connection
            // already holds _socket.
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            lock (_lock)
            {
                if (_socket != null)
                {
                    socket.Close();
                    _handler.on_connect_error((int)SocketError.IsConnected, "a connection is already open");
                    return null;
                }
                _addr = string.Format("{0}:{1}", host, port);
                _socket = socket;
                _connecting = true;
            }
            try
            {
                return socket.BeginConnect(host, port, on_connect_done, socket);
            }
            catch (Exception e)
            {
                // When BeginConnect throws, the state is rolled back so that a later connect is
                // not refused as already open.
                lock (_lock)
                {
                    _connecting = false;
                    _socket = null;
                }
                socket.Close();
                _handler.on_connect_error(error_no(e), e.Message);
                return null;
            }
        }

        /// <summary>
        /// Stops a connection that is still under way; false when it has already finished.
        /// </summary>
        public bool cancel_connect()
        {
            Socket socket;
            lock (_lock)
            {
                if (!_connecting)
                    return false;
                _connecting = false;
                socket = _socket;
                _socket = null;
            }
            // Closing makes the pending connect complete; on_connect_done then finds _connecting
            // false and ends quietly, without calling the handler.
            socket.Close();
            return true;
        }

        public void disconnect()
        {
            Socket socket;
            lock (_lock)
            {
                socket = _socket;
                _socket = null;
                _connecting = false;
                _connected = false;
            }
            if (socket == null)
                return;
            try
            {
                // Shutdown lets the reading thread's blocked Receive end, and its exception is
                // ignored. That thread then finds the socket no longer current, so it reports no
                // error but still calls on_closed.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }

        public void write(byte[] data, int offset, int size)
        {
            Socket socket;
            lock (_lock)
            {
                socket = _socket;
            }
            if (socket == null)
                return;
            try
            {
                // Send can take fewer bytes than asked, so it loops: with size 10 and a first Send
                // of 6, the next call sends 4 bytes from offset + 6. The loop blocks the calling
                // thread.
                int sent = 0;
                while (sent < size)
                {
                    sent += socket.Send(data, offset + sent, size - sent, SocketFlags.None);
                }
            }
            catch (Exception e)
            {
                // A send that fails after disconnect or after a new connect stays silent.
                if (is_current(socket))
                    _handler.on_write_error(error_no(e), e.Message);
            }
        }

        private void on_connect_done(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            lock (_lock)
            {
                // EndConnect is still called to finish the asynchronous operation, and its
                // exception is dropped.
                if (socket != _socket || !_connecting)
                {
                    // cancelled: the timeout has been reported instead
                    try { socket.EndConnect(ar); } catch (Exception) { }
                    return;
                }
                // Once _connecting is cleared here, cancel_connect returns false, and from then on
                // only disconnect can stop this socket.
                _connecting = false;
            }

            try
            {
                socket.EndConnect(ar);
            }
            catch (Exception e)
            {
                lock (_lock)
                {
                    if (_socket == socket)
                        _socket = null;
                }
                socket.Close();
                _handler.on_connect_error(error_no(e), e.Message);
                return;
            }

            lock (_lock)
            {
                // disconnect may have run while EndConnect was in progress; the socket is then
                // closed without on_connected.
                if (_socket != socket)
                {
                    socket.Close();
                    return;
                }
                _connected = true;
            }
            _handler.on_connected();

            Thread thread = new Thread(() => { thread_reading(socket); });
            thread.IsBackground = true;
            thread.Start();
        }

        private void thread_reading(Socket socket)
        {
            byte[] buf = new byte[ReadBufferSize];
            while (true)
            {
                int n;
                try
                {
                    n = socket.Receive(buf, 0, buf.Length, SocketFlags.None);
                }
                catch (Exception e)
                {
                    if (is_current(socket))
                        _handler.on_read_error(error_no(e), e.Message);
                    break;
                }
                // Zero bytes means the peer closed the connection.
                if (n <= 0)
                    break;
                // buf is reused by the next Receive, so only its first n bytes are valid during
                // on_read.
                _handler.on_read(buf, n);
            }

            lock (_lock)
            {
                // The state is cleared only if no newer connection has taken _socket; on_closed is
                // called in either case.
                if (_socket == socket)
                {
                    _socket = null;
                    _connected = false;
                }
            }
            socket.Close();
            _handler.on_closed();
        }

        private bool is_current(Socket socket)
        {
            lock (_lock)
            {
                return _socket == socket;
            }
        }

        private static int error_no(Exception e)
        {
            SocketException se = e as SocketException;
            // Exceptions other than SocketException, such as ObjectDisposedException from a closed
            // socket, give 0.
            return se != null ? (int)se.SocketErrorCode : 0;
        }
    }
}
