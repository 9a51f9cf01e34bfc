using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelSchedule介面會發生的事件
    /// </summary>
    public static class PanelScheduleEventType {

        /// <summary>
        ///  動畫播放結束事件
        /// </summary>
        public const int PLAY_TWEEN_FINISHED = 1;

        /// <summary>
        /// 按返回鈕
        /// </summary>
        public const int HOME_ON_CLICK = 2;

        /// <summary>
        /// 按下確認按鈕事件
        /// </summary>
        public const int OK_ON_CLICK = 3;

        /// <summary>
        /// 按加寶石按鈕事件
        /// </summary>
        public const int PLUS_GEM_ON_CLICK = 4;

        /// <summary>
        /// 按加金幣按鈕事件
        /// </summary>
        public const int PLUS_GOLD_ON_CLICK = 5;

        /// <summary>
        /// 按下行程切換按鈕事件
        /// </summary>
        public const int SCHEDULE_TOGGLE_ON_CLICK = 6;
    }
}
