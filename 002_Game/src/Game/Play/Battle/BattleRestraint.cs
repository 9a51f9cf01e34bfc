/*
 * Matchup outcome codes: 1 is a win, 2 a draw and 3 a loss.
 */
namespace Game.Play.Battle
{
    //战斗相克分为赢了，打平了，输了
    public enum BattleRestraint
    {
        Win = 0X01,
        Draw = 0X02,
        Loss = 0X03,
    }
}
