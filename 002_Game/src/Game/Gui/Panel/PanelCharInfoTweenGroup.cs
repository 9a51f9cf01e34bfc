namespace Game.Gui.Panel {
    /// <summary>
    /// PanelCharInfo動態效果群組
    /// </summary>
    public enum PanelCharInfoTweenGroup {
        /// <summary>
        /// 進場
        /// </summary>
        Entering = 1,
        /// <summary>
        /// 離場
        /// </summary>
        Leaving = 2,
    }
}
