/*
 * Competition commands and errors. Each reply is its request plus one, and ScheduleError takes 1,
 * right after Success.
 */
namespace Game.Play.Competition
{
    //int cmd
    public enum CompetitionRpcCmd
    {
        GetStatusReq = 0x01,
        GetStatusRply = 0x02,
        GetCompetitorReq = 0x11,
        GetCompetitorRply = 0x12,
        CheckNextDayReq = 0x21,
        CheckNextDayRply = 0x22,
        CompetitionEndingReq = 0x31,
        CompetitionEndingRply = 0x32,
    }
    //int error
    public enum CompetitionRpcErrno
    {
        Success,
        ScheduleError,
        UnknownRpcCmd = 0x91,
        CooldownNotOver = 0xFF,
    }
}
