namespace Game.Play.Achievement
{
    /// <summary>
    /// 成就结算类
    /// </summary>
    public class AchievementResult
    {
        /// <summary>
        /// 成就ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 结算类型
        /// </summary>
        public ResultTypes ResultType;
        /// <summary>
        /// 成就配置数据
        /// </summary>
        public Form.Row.AchievementDesignData Design;
    }

}
