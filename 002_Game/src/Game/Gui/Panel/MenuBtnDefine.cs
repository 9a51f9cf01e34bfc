namespace Game.Gui.Panel {
    /// <summary>
    /// 選單主按鈕上位置的對應
    /// </summary>
    public struct MenuBtnDefine {

        /// <summary>
        /// 行程表
        /// </summary>
        public const int Schedule = 0;

        /// <summary>
        /// 角色介面
        /// </summary>
        public const int CharInfo = 1;

        /// <summary>
        /// 寶物庫
        /// </summary>
        public const int Backpack = 2;

        /// <summary>
        /// 更衣室
        /// </summary>
        public const int DressingRoom = 3;

        /// <summary>
        /// 商城
        /// </summary>
        public const int Mall = 4;

        /// <summary>
        /// 系統
        /// </summary>
        public const int System = 5;
   }
}
