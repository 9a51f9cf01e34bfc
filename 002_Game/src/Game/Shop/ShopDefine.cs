/*
 * Balloon colors 1 to 4 and gacha stages; the stage numbers skip 6 and 7.
 */
namespace Game.Shop
{
    public enum BalloonColor
    {
        Yellow = 1, Red = 2, Blue = 3, Purple = 4
    }

    public enum GachaProgress
    {
        Init=1, Hit=2, Stop=3, Result=4, Result1=5, Close=8
    }
}
