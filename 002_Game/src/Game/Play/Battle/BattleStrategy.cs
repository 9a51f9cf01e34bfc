/*
 * Battle strategy codes: Attack is 1, Precision 2 and Dodge 3.
 */
namespace Game.Play.Battle
{
    public enum BattleStrategy
    {
        Attack = 0X01,
        Precision = 0X02,
        Dodge = 0X03,
    }
}
