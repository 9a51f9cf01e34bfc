/*
 * Battle ranks in ascending order, from C at 1 to SS at 5.
 */
namespace Game.Play.Battle
{
    public enum BattleRank
    {
        C = 0x01,
        B = 0x02,
        A = 0x03,
        S = 0x04,
        SS = 0x05,
    }
}
