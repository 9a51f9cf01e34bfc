namespace Game.Play.Attrs {
    /// <summary>
    /// 屬性相關的自訂例外
    /// </summary>
    public static class AttrsExceptionNo {

        /// <summary>
        /// (RPC)非同步呼叫時發生逾時
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        /// <summary>
        /// (RPC)非同步呼叫時發生錯誤
        /// </summary>
        public const int RPC_ASYNC_OP_ERROR = 17;
        /// <summary>
        /// (RPC)上次傳送後還沒到cd
        /// </summary>
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        /// <summary>
        /// (RPC)未知的錯誤
        /// </summary>
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
