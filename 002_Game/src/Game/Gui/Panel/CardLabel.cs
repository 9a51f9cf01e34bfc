using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 角色卡標籤編號
    /// </summary>
    public static class CardLabel {

        /// <summary>
        /// 名字
        /// </summary>
        public const int name = 0;

        /// <summary>
        /// 體重
        /// </summary>
        public const int weight = 1;

        /// <summary>
        /// 攻擊
        /// </summary>
        public const int attack = 2;

        /// <summary>
        /// 命中
        /// </summary>
        public const int hit = 3;

        /// <summary>
        /// 閃避
        /// </summary>
        public const int dodge = 4;

        /// <summary>
        /// 幸運
        /// </summary>
        public const int luck = 5;
    }
}
