using UnityEngine;

namespace Game.Interaction {
    /// <summary>
    /// 主頁角色相關事件
    /// </summary>
    public static class HomeCharEventType {

        /// <summary>
        /// 進行角色表演事件
        /// </summary>
        public const int MODEL_TALK = 1;
    }
}
