
/*
 * Login errors, logout reasons, timing defaults, events, exception numbers and RPC commands for
 * the client session.
 */
namespace Game.Play.Session
{
    public enum LoginErrno
    {
        /// <summary>
        /// LoginConcurrent 0x04 has the same value as SESSION_CONCURRENT.
        /// </summary>
        LoginTimeout = 0x01,
        LoginConcurrent = 0x04,
        LoginLimitReached = 0x05,
        LoginAuthError = 0x10
    }

    public enum LogoutReason
    {
        /// <summary>
        /// Values 0 to 6 by position, with NormalLogout first.
        /// </summary>
        NormalLogout,
        ServerNotBootedYet,
        ServerInShutdown,
        AccNotYetEnabled,
        SessionIdleTimeout,
        EntityKicked,
        EntityBanned
    }

    public static class SessionDefine
    {
        /// <summary>
        /// The three floats carry no unit here; HEARTBEAT_TIMEOUT 3.0 is below HEARTBEAT_IVAL 5.1.
        /// </summary>
        public const float DEFAULT_ESTABLISH_TIMEOUT = 30.0f;
        public const float DEFAULT_HEARTBEAT_TIMEOUT = 3.0f;
        public const float DEFAULT_HEARTBEAT_IVAL = 5.1f;
        public const int UNTOLERABLE_HEARTBEAT_LOST_COUNT = 10;
    }

    public static class SessionEventType
    {
        public const int SESSION_DISCONNECTED = 0x01;
        public const int SESSION_LOGGED_IN = 0x02;
        public const int SESSION_LOGGED_OUT = 0x03;
        public const int SESSION_CONCURRENT = 0x04;
        public const int SESSION_TOO_MANY_HEARTBEATS_LOST = 0x05;
    }

    public static class SessionExceptionNo
    {
        //Session RPC exceptions
        public const int SESSION_ASYNC_OP_TIMEOUT = 0x01;
        public const int SESSION_ASYNC_OP_ERROR = 0x02;

        /// <summary>
        /// Establish-state errors sit at 0x03 to 0x05, connect errors at 0x10 to 0x13, and login
        /// errors at 0x20 to 0x26.
        /// </summary>
        public const int ALREADY_ESTABLISHING = 0x03;
        public const int ALREADY_ESTABLISHED= 0x04;
        public const int ALREADY_DISCONNECTED = 0x05;

        /// <summary>
        /// This numbering differs from the play modules' RPC exceptions: 0x10 (16) here is
        /// ALREADY_CONNECTING, not RPC_ASYNC_OP_TIMEOUT.
        /// </summary>
        public const int ALREADY_CONNECTING = 0x10;
        public const int ALREADY_CONNECTED = 0x11;
        public const int CONNECT_TIMEOUT = 0x12;
        public const int CONNECT_ERROR = 0x13;

        public const int NOT_YET_CONNECTED = 0x20;
        public const int ALREADY_LOGGING_IN = 0x21;
        public const int ALREADY_LOGGED_IN = 0x22;
        public const int LOGIN_TIMEOUT = 0x23;
        public const int LOGIN_LIMIT_REACHED = 0x24;
        public const int LOGIN_AUTH_FAILED = 0x25;
        public const int LOGIN_ERROR = 0x26;
    }
    
    public enum SessionRpcCmd
    {
        /// <summary>
        /// The notifications sit at 1 and 2, and the heartbeat request and reply at 0x10 and 0x11.
        /// </summary>
        NotifySessionEstablished = 0x01,
        NotifySessionClosed = 0x02,
        HeartbeatRequest = 0x10,
        HeartbeatReply = 0x11,
    }
}
