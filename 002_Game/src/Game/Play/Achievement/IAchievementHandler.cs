namespace Game.Play.Achievement {
    /// <summary>
    /// 提供成就系統的事件接口，由外部設定事件處理方法
    /// </summary>
    public interface IAchievementHandler {

        /// <summary>
        /// 初始化資料完成時
        /// </summary>
        void OnAchievementReady();

        /// <summary>
        /// Update方法得到新資料時
        /// </summary>
        void OnAchievementResult();

        /// <summary>
        /// Update方法的結果空白，代表目前沒有新成就
        /// </summary>
        void OnAchievementResultEmpty();

		/// <summary>
		/// 領取獎勵完成
		/// </summary>
        void OnAchievementReceiveItem();

        /// <summary>
        /// 一次性全領取完成
        /// </summary>
        void OnAchievementReceiveItemAll();
    }
}
