namespace Game.Play.Currency
{
    public enum CurrencyRpcCmd
    {
        /// <summary>
        /// Requests and replies pair as 1 and 2, 3 and 4; the codes from 16 are server pushes.
        /// </summary>
        BalanceRequest = 1,    //余额请求
        BalanceReply = 2,      //余额回应

        PrepaidRequest = 3,    //预充值请求
        PrepaidReply = 4,      //预充值回应

        NotifyChanged = 16,    //余额已变更通知
        NotifySynced = 17,     //已刷新通知
        NotifyPrepaid = 18,    //余额预充值通知
    }

    public enum CurrencyRpcErrno
    {
        Success,                //成功
        CooldownNotOver = 0xFF, //错误码 - 冷却事件未到
    }

    /// <summary>
    /// None is 0, so a default or unset currency reads as invalid.
    /// </summary>
    public enum CurrencyType
    {
        None,   //错误类型
        Gem,    //金石类型
        Gold,   //金币类型
        FPoint  //粉丝点数类型
    }
}
