namespace Game.Play.Achievement {
    /// <summary>
    /// 成就系統所使用的RPC請求傳送命令列舉
    /// </summary>
    public enum AchievementRpcRequestCmd {

        /// <summary>
        /// 取得初始化資料
        /// </summary>
        InitData = 17,
        /// <summary>
        /// 取得成就取得結果資料
        /// </summary>
        Poll = 18,
        /// <summary>
        /// 領取某單一目標獎勵時
        /// </summary>
        Reward = 19,
        
        /// <summary>
        /// 傳送RewardRequest直接領取
        /// </summary>
        RewardAll = 20,
    }
}
