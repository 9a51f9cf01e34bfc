namespace Game.Gui.Panel {
    /// <summary>
    /// PanelVolume的事件類別
    /// </summary>
    public static class PanelVolumeEventType {
        /// <summary>
        /// 按下確認按鈕
        /// </summary>
        public const int HOME_ON_CLICK      = 1;
    }
}
