namespace Game.Play.Battle
{
    //helper 枚举类型
    public enum BattleAssistType
    {
        /// <summary>
        /// Sent as the assist source, so the values must match the server's.
        /// </summary>
        Self = 0X01,//自己协助
        Friend = 0X02,//好友助手
    }
}
