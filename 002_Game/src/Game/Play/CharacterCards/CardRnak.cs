/*
 * Card ranks with increasing values, from D at 0 up to SS at 140.
 */
namespace Game.Play.CharacterCards
{
    //卡牌等级
    public enum CardRnak
    {
        D = 0,
        C = 80,
        B = 100,
        A = 115,
        S = 130,
        SS = 140,
    }
}
