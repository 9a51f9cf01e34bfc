/*
 * Currency exception numbers. Values 1 to 4 are for amount and balance checks, and 16 onward for
 * RPC failures.
 */
namespace Game.Play.Currency
{
    public enum CurrencyExceptionNo
    {
        BadDepositAmount = 1,           //错误充值数值
        BadWithdrawAmount = 2,          //错误提取数值
        BalanceWillOverflow = 3,             //超出余额最大值
        BalanceWillUnderflow = 4,            //余额透支
        RpcAsyncOpTimeout = 16,        //异步事件超时
        RpcAsyncOpError = 17,          //异步RPC请求失败
        RpcCooldownNotOver = 32,       //冷却时间未结束
        RpcUnknownError = 33,           //未知错误
    }
}
