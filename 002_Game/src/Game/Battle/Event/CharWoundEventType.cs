
/*
 * Holds the only character wound event id, which is 1.
 */
namespace Game.Battle.Event
{
    // 角色受傷開始事件中間類別
    public static class CharWoundEventType
    {
        public const int CHAR_WOUND = 1;
    }
}
