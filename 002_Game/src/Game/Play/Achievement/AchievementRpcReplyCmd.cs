namespace Game.Play.Achievement {
    /// <summary>
    /// 成就系統所使用的RPC轉送命令列舉
    /// </summary>
    public enum AchievementRpcReplyCmd {

        /// <summary>
        /// 取得初始化資料
        /// </summary>
        InitData = 33,

		/// <summary>
        /// 送回成就結果
        /// </summary>
        Result = 34,

		/// <summary>
        /// 確定目前沒有新的成就資料
        /// </summary>
        Empty = 35,

		/// <summary>
        /// 返回單個目標獎勵狀態
        /// </summary>
        Reward = 36,
        
        /// <summary>
        /// 返回類型中全目標獎勵狀態
        /// </summary>
        RewardAll = 37,
    }
}
