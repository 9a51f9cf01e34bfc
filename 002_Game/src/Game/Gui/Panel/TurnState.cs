namespace Game.Gui.Panel {
    /// <summary>
    /// 翻面狀態
    /// </summary>
    enum TurnState {

        /// <summary>
        /// 無翻面
        /// </summary>
        None = 0,

        /// <summary>
        /// 向左翻面
        /// </summary>
        Left,

        /// <summary>
        /// 向右翻面
        /// </summary>
        Right,
    }
}
