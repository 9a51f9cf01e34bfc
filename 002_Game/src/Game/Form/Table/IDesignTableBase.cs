using Game.Form.Row;

namespace Game.Form.Table {
    /// <summary>
    /// 遊戲數值表的基本功能
    /// </summary>
    public interface IDesignTableBase {

        /// <summary>
        /// 做一個ID表以供查詢
        /// </summary>
        int[] GetAllID();

        /// <summary>
        /// 取得一筆基礎的行設計
        /// </summary>
        DesignData GetBaseDesignData(int id);
    }

}
