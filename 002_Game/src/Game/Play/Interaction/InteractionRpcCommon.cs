namespace Game.Play.Interaction
{
    public enum InteractionRpcCmd
    {
        //获取游戏基础信息
        InfoReq = 0x01,
        InfoRply = 0x02,
        //开始一个游戏
        StartReq = 0x11,
        StartRply = 0x12,
        //使用道具
        UseItemReq = 0x21,
        UseItemRply = 0x22,
        //上传分数
        SendScore = 0x31,
        //提交游戏结果
        SendResult = 0x32,
        //用于GM
        GmStart = 0x41,
    }

    /// <summary>
    /// Game errors start at 0x51 and count up to ScoreReceived at 0x55.
    /// </summary>
    public enum InteractionRpcErrno
    {
        Success,           //成功
        NoPermission = 0x51,//不存在游戏权限
        AlreadyOver,       //已经进行过小游戏
        NoItem,            //没有道具
        ItemIdError,       //道具ID不存在
        ScoreReceived,     //分数已被提交
        CooldownNotOver = 0xFF,      //冷却事件未到
    }
}
