using UnityEngine;

namespace Game.Play.Acc {
    /// <summary>
    /// 帳號密碼格式
    /// </summary>
    public static class AccDefine {

        /// <summary>
        /// 帳號長度最小值
        /// </summary>
        public const int MIN_ACC_WIDTH = 9;

        /// <summary>
        /// 帳號長度最大值
        /// </summary>
        public const int MAX_ACC_WIDTH = 16;

        /// <summary>
        /// 最小密碼長度
        /// </summary>
        public const int MIN_CODE_WIDTH = 16;

        /// <summary>
        /// 最大密碼長度
        /// </summary>
        public const int MAX_CODE_WIDTH = 16;
    }
}
