/*
 * Per-operation and balance caps for gems, gold and fan points.
 */
namespace Game.Play.Currency
{
    public static class CurrencyDefine
    {
        public const long MAX_GEM_DEPOSIT = 10000L;        //单次充值最大金石数
        public const long MAX_GEM_WITHDRAW = 10000L;       //单词提取最大金石数
        public const long MAX_GEM_BALANCE = 999999L;       //金石最大保留数
        /// <summary>
        /// 100 * 10000L is 1,000,000 and 9999 * 10000L is 99,990,000. The L suffix makes each
        /// product a long.
        /// </summary>
        public const long MAX_GOLD_DEPOSIT = 100 * 10000L; //单次充值最大金币数
        public const long MAX_GOLD_WITHDRAW = 100 * 10000L;//单次提取最大金币数
        public const long MAX_GOLD_BALANCE = 9999 * 10000L;//金币最大保留数
        public const long MAX_F_POINT_DEPOSIT = 100 * 10000L; //单次充值最大粉丝点数
        public const long MAX_F_POINT_WITHDRAW = 100 * 10000L;//单次提取最大粉丝点数
        public const long MAX_F_POINT_BALANCE = 9999 * 10000L;//粉丝点数最大保留数
    }
}
