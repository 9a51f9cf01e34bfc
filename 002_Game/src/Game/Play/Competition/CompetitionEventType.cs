/*
 * Event ids 1 to 4 for a competition opening, finishing setup, reaching its ending page, and
 * having its phase checked.
 */
namespace Game.Play.Competition
{
    public static class CompetitionEventType
    {
        public const int ON_OPEN_COMPETITION = 0x01;    //开启试合场景
        public const int SET_IS_DONE = 0x02;            //试合数据设置完成
        public const int ON_COMPETITION_ENDING = 0x03;  //试合结算页面
        public const int PHASE_VERIFIED = 0x04;         //试合阶段校验
    }
}
