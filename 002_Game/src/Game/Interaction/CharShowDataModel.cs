using System.Collections.Generic;

namespace Game.Interaction {
    /// <summary>
    /// 角色資訊檔案
    /// </summary>
    public struct CharShowDataModel {
        /// <summary>
        /// 角色時段 ex:登出、錯過行程
        /// </summary>
        public int term;
        /// <summary>
        /// 角色條件 ex:int、friendship、time
        /// </summary>
        public int condition;
        /// <summary>
        /// 條件比較值
        /// </summary>
        public int value;
        /// <summary>
        /// 表情
        /// </summary>
        public List<int> emotions;
        /// <summary>
        /// 聲音
        /// </summary>
        public List<int> voices;
        /// <summary>
        /// 台詞
        /// </summary>
        public List<int> dialogues;
    }
}
