/*
 * Pure helpers for int bit flags.
 */
namespace Game.Core.Util
{
    public static class BitwiseFlagHelper
    {
        public static bool HasFlag(int flags, int flag)
        {
            // A multi-bit flag needs all of its bits set. A flag of 0 is always true.
            return (flags & flag) == flag;
        }

        public static int SetFlag(int flags, int flag)
        {
            return flags | flag;
        }

        public static int UnsetFlag(int flags, int flag)
        {
            return flags & ~flag;
        }
    }
}
