/*
 * Finale reward values, exception numbers, an event id, commands, errors, data field indexes and
 * bonus kinds.
 */
namespace Game.Play.Finale
{
    public struct RewardDefine
    {
        //初次通关
        public const int FirstFinaleReward = 100;
        //非初次通关
        public const int OtherTimesFinaleReward = 30;
        //属性获得点数
        public const int AttrsSumReward = 1;
        //羁绊获得点数
        public const int RelationshipSumReward = 10;
        public const int Divisor = 1000;
    }

    public static class FinaleExcptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        /// <summary>
        /// Cooldown and unknown errors here are 48 and 49, not the 32 and 33 used by most other
        /// modules.
        /// </summary>
        public const int RPC_COOLDOWN_NOT_OVER = 48;
        public const int RPC_UNKNOWN_ERROR = 49;
        public const int GET_FAILURE = 50;             //获取通关情况失败
        public const int TODAT_IS_WRONG_DAY = 51;      //今天并不是通关日换算的固定日期，不能进行通关仪式
        public const int GIVE_REWARD_FAILURE = 52;     //查看领取各种奖励,有一项奖励领取失败
    }

    public static class FinaleEventType
    {
        /// <summary>
        /// 0x0101 is 257.
        /// </summary>
        public const int GET_DATA_FIN = 0x0101;
    }

    public enum FinaleRpcCmd
    {
        /// <summary>
        /// Requests take odd values and each reply takes the next even value.
        /// </summary>
        GetFinaleReq = 0x01,
        GetFinaleReply = 0x02,
        OverReq = 0x03,
        OverReply = 0x04,
        GmReq = 0x05,
        GmReply = 0x06,
    }

    public enum FinaleRpcErrno
    {
        Success,
        GetFailure = 0x01,
        TodayIsNotFinalDay = 0x02,
        GiveRewareFailure = 0x03,
        CooldownNotOver = 0xff,
    }

    //FinaleData的各个字段
    public enum FinaleDataIndex
    {
        /// <summary>
        /// Indexes 0x01 to 0x14 cover 20 fields: three ID/AVG pairs, then Addition and
        /// FirstTimeFinale. After those come four Type/Item/Count reward triples, starting at 0x09,
        /// 0x0c, 0x0f and 0x12.
        /// </summary>
        CharGratitudeID = 0x01,
        CharGratitudeAVG = 0x02,
        KnightFutureID = 0x03,
        KnightFutureAVG = 0x04,
        RelationshipFutureID = 0x05,
        RelationshipFutureAVG = 0x06,
        Addition = 0x07,
        FirstTimeFinale = 0x08,
        RewardType1 = 0x09,
        RewardItem1 = 0x0a,
        RewardCount1 = 0x0b,
        RewardType2 = 0x0c,
        RewardItem2 = 0x0d,
        RewardCount2 = 0x0e,
        RewardType3 = 0x0f,
        RewardItem3 = 0x10,
        RewardCount3 = 0x11,
        RewardType4 = 0x12,
        RewardItem4 = 0x13,
        RewardCount4 = 0x14,
    }

    public enum BounsType
    {
        /// <summary>
        /// Bonus kinds 1 to 4. FirstFinale and OtherFinale share names with the 100-point and
        /// 30-point reward values.
        /// </summary>
        Attrs = 0x01,
        Relationship = 0x02,
        FirstFinale = 0x03,
        OtherFinale = 0x04,
    }
}
