/*
 * Gender codes start at 1, so 0 matches none of them; ResultState defaults to None.
 */
using UnityEngine;

namespace Game.Education
{
    public static class CharGender
    {
        public const int Female = 1;
        public const int Male = 2;
        public const int Sui = 3;
    }

    public enum ResultState
    {
        None,
        Failure,
        Success,
        GreatSuccess,
        Sick,
    }

}
