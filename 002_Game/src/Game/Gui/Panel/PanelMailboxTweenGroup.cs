namespace Game.Gui.Panel {
    /// <summary>
    /// PanelMailbox 動態效果群組
    /// </summary>
    public enum PanelMailboxTweenGroup {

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
