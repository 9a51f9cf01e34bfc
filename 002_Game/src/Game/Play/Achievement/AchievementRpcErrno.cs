namespace Game.Play.Achievement {
    /// <summary>
    /// 送出請求時對回送資料使用返回值的定義
    /// </summary>
    public enum AchievementRpcErrno {

        /// <summary>
        /// PASS
        /// </summary>
        Success = 0,
        /// <summary>
        /// 初始化時的錯誤
        /// </summary>
        InitError = 1,
        /// <summary>
        /// poll方法的錯誤
        /// </summary>
        PollError = 2,
        /// <summary>
        /// 獎勵領取時的錯誤
        /// </summary>
        RewardError = 3,
        /// <summary>
        /// 一次性獎勵領取時的錯誤
        /// </summary>
        RewardAllError = 4,

        /// <summary>
        /// 沒有方法支援時的錯誤
        /// </summary>
        UnknownRpcCmd = 145,
    }
}
