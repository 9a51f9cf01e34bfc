using System;

namespace Game.Gui.Panel {

    /// <summary>
    /// 心心的Slider
    /// </summary>
    [Serializable]
    public struct HeartSlider {
        /// <summary>
        /// 角色編號
        /// </summary>
        public int charId;
        /// <summary>
        /// Slider
        /// </summary>
        public UISlider slider;
        /// <summary>
        /// 心心
        /// </summary>
        public UISprite heart;
        /// <summary>
        /// 名稱
        /// </summary>
        public UISprite nameBg;
        /// <summary>
        /// 底圖
        /// </summary>
        public UISprite heartBg;
    }
}
