namespace Game.Gui.Panel {
     /// <summary>
    /// PanelInteraction動態效果群組
    /// </summary>
    public enum PanelInteractionTweenGruop {
        /// <summary>
        /// 進場
        /// </summary>
        Entering = 1,
        /// <summary>
        /// 互動
        /// </summary>
        Start,
        /// <summary>
        /// 離場
        /// </summary>
        Leaving,
        /// <summary>
        /// 顯示結果
        /// </summary>
        ShowResult,
    }
}
