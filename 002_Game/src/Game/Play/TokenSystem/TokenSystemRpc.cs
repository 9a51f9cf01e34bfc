namespace Game.Play.TokenSystem
{
    /// <summary>
    /// Values are sent on the wire as uint, so declaration order is part of the protocol.
    /// </summary>
    public enum TokenSystemRpc : int
    {
        None,
        //Server
        GetTokenExchangeReq,//获取可兑换和代币的信息
        /// <summary>
        /// Request to claim a token reward.
        /// </summary>
        GetTokenRewardReq,//领取代币的奖励
        RemoveEnableExchangeReq,//删除兑换信息

        //Client
        GetTokenExchangeReply,//获取可兑换和代币的信息的回复
        /// <summary>
        /// Reply to claiming a token reward.
        /// </summary>
        GetTokenRewardReply,//领取代币的奖励的回复
        RemoveEnableExchangeReply,//删除兑换信息
        //Server To Client
        AddTokenCount,//添加代币
    }

    public enum TokenSystemRpcErrno : int
    {
        Success, //成功
        DontHaveDesignData, //服务器没有相对应的设计表
        GaveReward, //已经领取过相对应的奖励了
        NoEnableData, //没有可兑换和代币数据
        TokenConutNotEnough, //代币数量不足
        AddItemFailure, //添加物品失败


        /// <summary>
        /// Client-side code placed far above the server range so the two never collide.
        /// </summary>
        CooldownNotOver = 10000,
    }
}
