using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 相機畫面的相關事件
    /// </summary>
    public static class PanelCameraEventType {

        /// <summary>
        /// 相機介面的返回圖片的 on_click
        /// </summary>
        public const int CAMERA_BACK_ON_CLICK = 1;
        //-------------------------------------------------------
        /// <summary>
        /// 拍照介面的返回圖片的 on_click
        /// </summary>
        public const int PHOTO_BACK_ON_CLICK = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 點擊放大鈕
        /// </summary>
        public const int ZOOM_IN_ON_CLICK = 3;
        //-------------------------------------------------------
        /// <summary>
        /// 點擊縮小鈕
        /// </summary>
        public const int ZOOM_OUT_ON_CLICK = 4;
        //-------------------------------------------------------
        /// <summary>
        /// 點擊切換鈕
        /// </summary>
        public const int SWITCH_ON_CLICK = 5;

        /// <summary>
        /// 相機介面的動作鈕
        /// </summary>
        public const int ACTION_ON_CLICK = 6;
        //-------------------------------------------------------
        /// <summary>
        /// 相機介面的快門鈕
        /// </summary>
        public const int SHUTTER_ON_CLICK = 7;
        //-------------------------------------------------------
        /// <summary>
        /// 相機介面的相簿圖片的 on_click
        /// </summary>
        public const int GALLERY_ON_CLICK = 8;

        /// <summary>
        /// 拍照介面的分享按鈕
        /// </summary>
        public const int SHARE_ON_CLICK = 9;
    }
}
