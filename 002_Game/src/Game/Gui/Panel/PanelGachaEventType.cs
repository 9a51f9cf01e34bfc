using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelGacha介面會發生的事件
    /// </summary>
    public static class PanelGachaEventType {

        /// <summary>
        /// 有獲得回應的事件
        /// </summary>
        public const int OPEN_ICON_ITEM_DONE  = 1;

        /// <summary>
        /// 開卡完成
        /// </summary>
        public const int OPEN_CARD_DONE       = 2;

        /// <summary>
        /// 轉寶石盒、轉卡包
        /// </summary>
        public const int TURN_BACKPACK        = 3;

        /// <summary>
        /// 按下抽獎按鈕
        /// </summary>
        public const int GACHA_ON_CLICK       = 4;
    }
}
