namespace Game.Gui.Panel {
    /// <summary>
    /// 任務表按鈕上位置的對應
    /// </summary>
    public struct DiaryPageBtnDefine {
        /// <summary>
        /// 支援任務
        /// </summary>
        public const int AssistMission = 0;
        /// <summary>
        /// 日常任務
        /// </summary>
        public const int DailyMission = 1;
        /// <summary>
        /// 主線事件提示
        /// </summary>
        public const int MainEvent = 2;
        /// <summary>
        /// 角色事件提示
        /// </summary>
        public const int CharEvent = 3;
    }
}
