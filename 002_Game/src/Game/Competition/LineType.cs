/*
 * Four line kinds with explicit values 0 through 3, in declaration order.
 */
using UnityEngine;
using Game.Conf;

namespace Game.Competition
{
    public enum LineType
    { 
        Type1 = 0,
        Type2 = 1,
        Type3 = 2,
        Type4 = 3,
    }


}
