
/*
 * Lesson count, fees, schedule ids, types, RPC codes and result codes for the weekly schedule.
 * ScheduleDefine, ScheduleFee and ScheduleType are structs holding only constants, so they carry
 * no instance state.
 */
namespace Game.Play.Schedule
{
    public struct ScheduleDefine
    {
        public const int lessonPerWeek = 13;
    }

    public static class ScheduleExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }

    public struct ScheduleFee
    {
        /// <summary>
        /// Quota fees double at each step: 150, 300, 600, then 1200 for ADD_QUOTA_MAX.
        /// </summary>
        public const int REVERT = 100;
        public const int ADD_QUOTA_FIRST = 150;
        public const int ADD_QUOTA_SECOND = 300;
        public const int ADD_QUOTA_THIRD = 600;
        public const int ADD_QUOTA_MAX = 1200;
        public const int ADVANCED_SCHEDULE=30;
        public const int PREMIUM_SCHEDULE=60;
    }

    public enum ScheduleIdDefine
    {
        /// <summary>
        /// Ids run without gaps from 1 to 0x19, 25 values in all, so a loop from Spear to Sick
        /// covers every one.
        /// </summary>
        Spear = 0x01,
        Riding = 0x02,
        Fencing = 0x03,
        Archery=0x04,
        Combat=0x05,
        Cooking=0x06,
        Chess=0x07,
        Dancing=0x08,
        Music=0x09,
        Manner=0x0A,
        Waiter=0x0B,
        Bartender=0x0C,
        Busker=0x0D,
        Leafleting=0x0E,
        Store=0x0F,
        HorseStable=0x10,
        EquipMaintenance=0x11,
        Tutor=0x12,
        Library=0x13,
        Restaurant=0x14,
        Shopping=0x15,
        Outdoor=0x16,
        Sleeping=0x17,
        MatialCompetition=0x18,
        Sick=0x19,
    }

    public enum ScheduleRpcCmd
    {
        /// <summary>
        /// Each reply is its request plus 1. DayReq and DayReply sit at 1 and 2, and ScheduleReq
        /// and ScheduleRply at 5 and 6, outside the high-hex-digit grouping.
        /// </summary>
        DayReq = 0x01,
        DayReply = 0x02,
        ScheduleReq = 0x05,
        ScheduleRply = 0x06,
        SetScheduleReq = 0x11,
        SetScheduleRply = 0x12,
        AddQuotaReq = 0x21,
        AddQuotaRply = 0x22,
        QuotaReq=0x31,
        QuotaRply=0x32,
        ScheduleEndReq = 0x41,
        ScheduleEndRply = 0x42,
        BuyScheduleItemReq=0x51,
        BuyScheduleItemRply=0x52,
        AddJobScheduleTimesReq = 0x61,
        AddJobScheduleTimesReply = 0x62,
        RemoveJobScheduleReq = 0x71,
        RemoveJobScheduleReply = 0x72,
        AcceptJobScheduleReq = 0x81,
        AcceptJobScheduleReply = 0x82
    }

    public enum ScheduleRpcErrno
    {
        /// <summary>
        /// Item and money errors sit at 0x13 to 0x16, and lookup and format errors at 0x23 to 0x27.
        /// </summary>
        Success = 0x00,
        ItemNotEnough = 0x13,
        MoneyNotEnough = 0x14,
        TodayIsNotSunday=0x15,
        BackpackIsFull=0x16,
        IdNotFound = 0x23,
        OutOfQuota = 0x24,
        FormatError = 0x25,
        MoneyError = 0x26,
        WrongItemId=0x27,
        OtherError = 0x50,
        CooldownNotOver = 0xFF
    }

    public struct ScheduleType
    {
        public const int LESSON = 1;
        public const int WORK = 2;
        public const int REST = 3;
        public const int SPECIAL = 4;
        public const int WORKPUBLISH=5;
    }

    public enum WeekCharID
    {
        /// <summary>
        /// Day values run from 0xBF to 0xC5 (191 to 197), Monday to Sunday, so subtracting Monday
        /// gives a 0 to 6 index: Wednesday 0xC1 minus 0xBF is 2.
        /// </summary>
        Monday = 0xBF,
        Tuesday = 0xC0,
        Wednesday = 0xC1,
        Thursday = 0xC2,
        Friday = 0xC3,
        Saturday = 0xC4,
        Sunday = 0xC5
    }   
}
