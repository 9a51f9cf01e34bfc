namespace Game.Play.Attrs {
    /// <summary>
    /// 角色或玩家屬性的數值定義
    /// </summary>
    public struct AttrDefine {

        /// <summary>
        /// 屬性上限
        /// </summary>
        public const int ATTR_MAX = 9999;

        /// <summary>
        /// 疲勞度上限
        /// </summary>
        public const int FATIGUE_MAX = 100;

    }
}
