namespace Game.Gui.Panel {
    /// <summary>
    /// PanelSchedule動態效果群組
    /// </summary>
    public enum PanelScheduleTweenGroup {

        /// <summary>
        /// 進場
        /// </summary>
        Entering = 1,

        /// <summary>
        /// 離場
        /// </summary>
        Leaving,
    }
}
