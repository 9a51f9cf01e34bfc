namespace Game.Play.Achievement {
    /// <summary>
    /// 成就相關的自訂例外
    /// </summary>
    public static class AchievementExceptionNo {

        /// <summary>
        /// 物件或方法設定為null
        /// </summary>
        public const int INVALID_HANDLER = 1;
        /// <summary>
        /// 收集目標(如打倒敵人、愛情經驗)的Table資料未設定完成 
        /// </summary>
        public const int DATA_MODEL_NOT_READY = 2;

        /// <summary>
        /// (RPC)非同步呼叫時發生逾時
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT   = 16;
        /// <summary>
        /// (RPC)非同步呼叫時發生錯誤
        /// </summary>
        public const int RPC_ASYNC_OP_ERROR     = 17;
        /// <summary>
        /// (RPC)未知的錯誤
        /// </summary>
        public const int RPC_UNKNOWN_ERROR      = 33;
        /// <summary>
        /// (RPC)初始化時收到的資料錯誤
        /// </summary>
        public const int RPC_INIT_ERROR         = 34;
        /// <summary>
        /// (RPC)poll方法接收到的資料錯誤
        /// </summary>
        public const int RPC_POLL_ERROR        = 35;
        /// <summary>
        /// (RPC)獎勵領取時接收到的資料錯誤
        /// </summary>
        public const int RPC_REWARD_ERROR = 36;
        /// <summary>
        /// (RPC)一次性獎勵全領取時接收到的資料錯誤
        /// </summary>
        public const int RPC_REWARD_ALL_ERROR = 37;
    }
}
