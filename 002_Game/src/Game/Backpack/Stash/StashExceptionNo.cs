/*
 * Error codes for items and for the stash, numbered independently, so code 1 means a different
 * error in each class.
 */
namespace Game.Backpack.Stash
{
    /// <summary>
    /// 道具的错误编号
    /// </summary>
    internal static class ItemExceptionNo
    {
        public const int INVALID_ITEM = 1;
    }

    /// <summary>
    /// 仓库的错误编号
    /// </summary>
    internal static class StashExceptionNo
    {
        public const int INVALID_CAPACITY = 1;
        public const int INVALID_SLOT = 2;
        public const int INSERT_EMPTY_ITEM = 3;
    }
}
