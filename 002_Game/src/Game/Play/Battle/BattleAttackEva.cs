/*
 * Attack grades numbered 1 for Good through 3 for Critical.
 */
namespace Game.Play.Battle
{
    public enum BattleAttackEva
    {
        Good = 0x01,
        Excellent = 0x02,
        Critical = 0x03,
    }
}
