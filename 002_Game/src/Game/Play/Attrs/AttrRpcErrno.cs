namespace Game.Play.Attrs {
    /// <summary>
    /// 網路通訊回應結果
    /// </summary>
    public enum AttrRpcErrno {
        /// <summary>
        /// pass
        /// </summary>
        Success             = 0,
        /// <summary>
        /// 冷卻時間未好
        /// </summary>
        CooldownNotOver     = 0xff,
    }
}
