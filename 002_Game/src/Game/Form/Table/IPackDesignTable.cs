using System.Collections.Generic;

namespace Game.Form.Table {
    /// <summary>
    /// 需要打包的遊戲數值表基本功能
    /// </summary>
    public interface IPackDesignTable {

        /// <summary>
        /// 將表資料進行打包
        /// </summary>
        /// <param name="jsonData">Json檔案資料</param>
        void PackDesignData(Dictionary<string, Dictionary<string, string>> jsonData);

        /// <summary>
        /// 設定表的產生時間
        /// </summary>
        /// <param name="time">檔案產生時間</param>
        void SetGenerateTime(int time);

        /// <summary>
        /// 取得表的產生時間
        /// </summary>
        /// <returns>產生時間</returns>
        int GetGenerateTime();

        /// <summary>
        /// 取得表的檔案名稱
        /// </summary>
        /// <returns>表的檔案名稱</returns>
        string GetFileName();
    }

}
