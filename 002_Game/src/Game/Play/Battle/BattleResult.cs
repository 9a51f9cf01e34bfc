/*
 * Battle outcome codes. Each loss value is its win counterpart plus 0x10; for example, WinFall
 * 0x03 matches LossFall 0x13.
 */
namespace Game.Play.Battle
{
    //枚举类型。”WinRound“--蜜村`薇希亚胜利结果，2局比赛时，没有一次赢得战斗；“WinNoraml”--蜜村`薇希亚胜利结果，2局比赛时,1次赢得战斗；
    //“WinFall”--击落事件导致蜜村`薇希亚胜利，；“WinHeadShot”--爆头事件导致蜜村`薇希亚胜利，“LossRound”--卡洛儿`赫摩森胜利，规则和“WinRound”相同。
    public enum BattleResult
    {
        WinRound = 0X01,
        WinNormal = 0X02,
        WinFall = 0X03,
        WinHeadShot = 0X04,
        LossRound = 0X11,
        LossNormal = 0X12,
        LossFall = 0X13,
        LossHeadShot = 0X14,
    }
}
