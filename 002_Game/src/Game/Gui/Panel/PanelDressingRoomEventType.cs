using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 更衣室的相關事件
    /// </summary>
    public static class PanelDressingRoomEventType {

        /// <summary>
        /// 離開更衣室的返回圖片的 on_click
        /// </summary>
        public const int HOME_ON_CLICK = 1;

        /// <summary>
        /// 開啟服裝列表
        /// </summary>
        public const int CLOTHES_ON_CLICK = 2;

        /// <summary>
        /// 拉近鏡頭的 on_click
        /// </summary>
        public const int ZOOM_IN_ON_CLICK = 3;

        /// <summary>
        /// 拉遠鏡頭的 on_click
        /// </summary>
        public const int ZOOM_OUT_ON_CLICK = 4;

        /// <summary>
        /// 開啟相機的 on_click
        /// </summary>
        public const int CAMERA_ON_CLICK = 5;

        /// <summary>
        /// 拖曳人物
        /// </summary>
        public const int ON_DRAG = 6;

        /// <summary>
        /// 開啟商店
        /// </summary>
        public const int SHOP_ON_CLICK = 7;
    }
}
