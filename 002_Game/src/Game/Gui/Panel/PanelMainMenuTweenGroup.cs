namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelMainMenu動態效果群組
    /// </summary>
    public enum PanelMainMenuTweenGroup {
        /// <summary>
        /// 進場
        /// </summary>
        Entering = 1,
        /// <summary>
        /// 出現子選單
        /// </summary>
        SysEntering = 3,
        /// <summary>
        /// 離場
        /// </summary>
        SysLeaving = 4,
    }
}
