namespace Game.Interaction {
    /// <summary>
    /// 表達類型的編號
    /// </summary>
    public struct EmoteDefine {
        /// <summary>
        /// N:一般普通 Normal
        /// </summary>
        public const int NORMAL = 9;
    }
}
