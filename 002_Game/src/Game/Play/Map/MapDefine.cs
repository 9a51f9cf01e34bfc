
/*
 * Command and result codes for map RPCs; each request ends in hex 1 and its reply is the next
 * value.
 */
namespace Game.Play.Map
{
    public enum MapRpcCmd
    {
        LogInVerifyReq = 0x01,
        LogInVerifyRply = 0x02,
        ScheduleVerifyReq = 0x11,
        ScheduleVerifyRply = 0x12,
        MapIdSelectedReq = 0x21,
        MapIdSelectedRply = 0x22,
        EntryVerifyReq = 0x31,
        EntryVerifyRply = 0x32,
        GetEntryInfoReq = 0x41,
        GetEntryInfoRply = 0x42,
        ModifyLockStatusReq = 0x51,
        ModifyLockStatusRply = 0x52
    }

    /// <summary>
    /// Success to LockStatusError count 0 to 5 by position, and the last two members have fixed
    /// values.
    /// </summary>
    public enum MapRpcErrno
    {
        Success,
        ProgressError,
        ScheduleError,
        ReentranceError,
        EntryExistError,
        LockStatusError,
        UnknownRpcCmd = 0x91,
        CooldownNotOver = 0xFF
    }
}
