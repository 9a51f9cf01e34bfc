namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelLoginBonus介面會發生的事件
    /// </summary>
    public static class PanelLoginBonusEventType {
        /// <summary>
        /// 關閉畫面
        /// </summary>
        public const int UI_ON_CLOSE = 1;
    }
}
