/*
 * Competition phases and client exception numbers.
 */
namespace Game.Play.Competition
{
    public enum CompetitionPhase
    {
        /// <summary>
        /// Phases are numbered in order from 0 for NotCompetition to 5 for Ending.
        /// </summary>
        NotCompetition,     //试合休息阶段
        Opening,            //试合开幕
        FirstBattlePass,    //第一轮战斗结束
        SecondBattlePass,   //第二轮战斗结束
        BattleEnd,          //试合战斗结束
        Ending,             //试合结束
    }

    public enum CompetitionExceptionNo
    {
        RpcAsyncOpTimeout = 16,
        RpcAsyncOpError = 17,
        RpcCooldownNotOver = 32,
        RpcUnknownError = 33,
        ScheduleError = 34,
    }
}
