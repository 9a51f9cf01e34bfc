namespace Game.Play.Attrs {
    /// <summary>
    /// 網路通訊指令
    /// </summary>
    public enum AttrRpcCmd {
        /// <summary>
        /// 請求傳送屬性
        /// </summary>
        AttrRequire    = 1,
        /// <summary>
        /// 得到新屬性
        /// </summary>
        AttrReply      = 2,
    }
}
