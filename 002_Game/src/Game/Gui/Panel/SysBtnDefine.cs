namespace Game.Gui.Panel {
    /// <summary>
    /// 選單按鈕上位置的對應
    /// </summary>
    public struct SysBtnDefine {

        //---------- 第一排 ---------
        /// <summary>
        /// 好友
        /// </summary>
        public const int Friend = 0;
        /// <summary>
        /// 信箱
        /// </summary>
        public const int Mailbox = 1;
        /// <summary>
        /// 兌換密碼
        /// </summary>
        public const int RedeemCode = 2;
        /// <summary>
        /// 劇終畫面
        /// </summary>
        public const int Finale = 3;
        /// <summary>
        /// 成就
        /// </summary>
        public const int Achievement = 4;

        //---------- 第二排 -----------
        /// <summary>
        /// 系統設定
        /// </summary>
        public const int Volume = 5;
        /// <summary>
        /// 課金
        /// </summary>
        public const int Recharge = 6;
        /// <summary>
        /// 相簿介面
        /// </summary>
        public const int Album = 7;
        /// <summary>
        /// 爵位
        /// </summary>
        public const int Vip = 8;
        /// <summary>
        /// 交易所
        /// </summary>
        public const int Commercial = 9;

        /// <summary>
        /// 週報
        /// </summary>
        public const int Report = 10;
    }
}
