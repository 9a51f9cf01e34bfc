/*
 * Integer codes for mission requests, replies, events, errors and rewards. Each command pairs a
 * request ending in hex 1 with a reply one higher, and error numbers are grouped by their high hex
 * digit for each mission kind.
 */
using System;

namespace Game.Play.Mission
{
    public enum MissionDailyCases
    {
        FinaleCount = 0x65,
        GachaCount = 0x66,
        InteractionCount = 0x67,
        PVPCount = 0x68,
        ScheduleQuotaRecoverCount = 0x69,
        RandomCourseCount = 0x6a,
        RefineCount = 0x6b,
        ScheduleRevertCount = 0x6c,
        ShopPurchaseCount = 0x6d,
        MissionAssistCount = 0x6e
    }

    public static class MissionEventType
    {
        /// <summary>
        /// Shares the value 1 with ASSIST_INFO, so a comparison against 1 matches both, and a
        /// switch can hold only one case for the two.
        /// </summary>
        public const int POLL_ASSIST = 1;
        public const int ASSIST_INFO = 1;
        public const int DAILY_INFO = 2;
        public const int ASSIST_REWARD = 3;
        public const int DAILY_REWARD = 4;
        public const int POKE_SLOT_SELECT = 5;
    }

    public static class MissionExceptionNo
    {
        /// <summary>
        /// These are the same numbers as in the RPC exception classes of the other play modules,
        /// such as naming and schedule.
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }

    public enum MissionJobOperateCurrency
    {
        /// <summary>
        /// Hex values: 15 here and 10000 for Abort.
        /// </summary>
        Refresh = 0x0f,
        Abort = 0x2710
    }

    public enum MissionJobOperation
    {
        /// <summary>
        /// Refresh and Abort have different values from the same names in
        /// MissionJobOperateCurrency, so casting one enum to the other does not keep the name.
        /// </summary>
        Poll = 0x00,
        Receive = 0x01,
        Refresh = 0x02, 
        Abort = 0x03,
    }

    public enum MissionRpcCmd
    {
        AssistPollReq = 0x01,
        AssistPollRply = 0x02,

        AssistInfoReq = 0x11,
        AssistInfoRply = 0x12,

        AssistPokeInfoReq = 0x21,
        AssistPokeInfoRply = 0x22,

        AssistPokeReq = 0x31,
        AssistPokeRply = 0x32,
        
        AssistRewardReq = 0x41,
        AssistRewardRply = 0x42,

        DailyInfoReq = 0x51,
        DailyInfoRply = 0x52,

        DailyRewardReq = 0x61,
        DailyRewardRply = 0x62,

        JobOperateReq = 0x71,
        JobOperateRply = 0x72,

        JobCheckReq = 0x81,
        JobCheckRply = 0x82,
    }

    public enum MissionRpcErrno
    {
        /// <summary>
        /// Assist errors sit at 0x1x, daily errors at 0x2x and job errors at 0x3x; 0x91 and 0xFF
        /// match the map result codes.
        /// </summary>
        Success = 0x00,

        AssistPollError = 0x10,
        AssistRewardError = 0x11,
        AssistPokeError = 0x12,

        DailyRewardError = 0x20,

        JobPollError = 0x30,
        JobOpError = 0x31,
        JobFetchError = 0x32,
        JoReceiveError = 0x33,
        JoRefreshError = 0x34,
        JobAbortError = 0x35,

        UnknownRpcCmd = 0x91,

        CooldownNotOver = 0xFF
    }

    public enum MissionStatus
    {
        Proceeding = 0x00,
        Success = 0x01,
        Failure = 0x02,
        Rewarded = 0x03,
        Poked = 0x04
    }

    public enum MissionType
    {
        Assist = 0x01,
        Daily = 0x02,
        JobHome = 0x03,
        JobHealthCenter = 0x04,
        JobStables = 0x05
    }

    public enum MissionRewardType
    {
        Item = 0x01,
        Attribute = 0x02,
        Point = 0x03,
        ScheduleQuota = 0x04
    }

    public enum MissionCheckingType
    {
        Attribute = 0x01,
        Relationship = 0x02
    }

    public enum MissionCheckingCmpType
    {
        /// <summary>
        /// The two comparisons are complements, so each value passes exactly one of them.
        /// </summary>
        GreatEqual = 0x01,
        Less = 0x02
    }
}
