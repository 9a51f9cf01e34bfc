/*
 * Event ids: 1 for balance changed and 2 for prepaid.
 */
namespace Game.Play.Currency
{
    public static class CurrencyEventType
    {
        public const int BALANCE_CHANGED = 1;              //余额已变更通知
        public const int PREPAID = 2;                      //预充值
    }
}
