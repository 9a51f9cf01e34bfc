/*
 * Platform codes kept as strings, one constant per platform.
 */
using Game.Core.Common;

namespace Game.Common
{
    public class PlatformDefine
    {
        public const string Android = "1";
        public const string Mycard = "2";
        public const string Ios = "3";
    }
}
