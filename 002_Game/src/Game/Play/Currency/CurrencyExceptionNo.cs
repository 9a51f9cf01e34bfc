namespace Game.Play.Currency
{
    /// <summary>
    /// Codes 1 to 4 are checked on the client against CurrencyDefine before any RPC is sent.
    /// </summary>
    public static class CurrencyExceptionNo
    {
        public const int BAD_DEPOSIT_AMOUNT = 1;           //错误充值数值
        public const int BAD_WITHDRAW_AMOUNT = 2;          //错误提取数值
        public const int BALANCE_OVERFLOW = 3;             //超出余额最大值
        public const int BALANCE_UNDERFLOW = 4;            //余额透支
        public const int RPC_ASYNC_OP_TIMEOUT = 16;        //异步事件超时
        public const int RPC_ASYNC_OP_ERROR = 17;          //异步RPC请求失败
        public const int RPC_COOLDOWN_NOT_OVER = 32;       //冷却时间未结束
        public const int RPC_UNKNOWN_ERROR = 33;           //未知错误
    }
}
