using UnityEngine;

namespace Game.Gui.Panel {

    /// <summary>
    /// 開始選單的事件類別
    /// </summary>
    public static class PanelStartMenuEventType {
        /// <summary>
        /// 按下主選單
        /// </summary>
        public const int MENU_ON_CLICK = 1;

        /// <summary>
        /// 動畫播放結束
        /// </summary>
        public const int PLAY_TWEEN_FINISHED = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 主線事件提示打開
        /// </summary>
        public const int MAIN_EVENT_HINT_ON_OPEN = 3;

        /// <summary>
        /// 主線事件提示關閉
        /// </summary>
        public const int MAIN_EVENT_HINT_ON_CLOSE = 4;

        /// <summary>
        /// 角色事件提示打開
        /// </summary>
        public const int CHAR_EVENT_HINT_ON_OPEN = 5;

        /// <summary>
        /// 按下還原按鈕
        /// </summary>
        public const int REVERT_ON_CLICK = 6;

        /// <summary>
        /// 按下支援任務按鈕
        /// </summary>
        public const int ASSIST_MISSION_ON_CLICK = 7;

        /// <summary>
        /// 按下日常任務按鈕
        /// </summary>
        public const int DAILY_MISSION_ON_CLICK = 8;

        /// <summary>
        /// 按下領取支援任務獎勵按鈕
        /// </summary>
        public const int ASSIST_REWARD_ON_CLICK = 9;

        //留至第16項
        /// <summary>
        /// 按下領取日常任務獎勵按鈕
        /// </summary>
        public const int DAILY_REWARD_ON_CLICK = 16;
        /// <summary>
        /// 任務表開啟
        /// </summary>
        public const int DIARY_ON_OPEN = 17;
        //-------------------------------------------------------
        /// <summary>
        /// 有關系統選單開啟事件
        /// </summary>
        public const int SYSTEM_MENU_ON_OPEN = 18;

        /// <summary>
        /// 有關系統選單關閉事件
        /// </summary>
        public const int SYSTEM_MENU_ON_CLOSE = 19;

        /// <summary>
        /// 按下模型事件
        /// </summary>
        public const int MODEL_ON_CLICK = 20;

        /// <summary>
        /// 按下活動事件
        /// </summary>
        public const int ACTIVITY_ON_CLICK = 21;
        //-------------------------------------------------------
        /// <summary>
        /// 週報
        /// </summary>
        public const int REPORT_ON_CLICK = 22;
    }
}
