/*
 * Inspector attribute that carries a table Type, given once in the constructor and read through
 * TableType.
 */
using System;

namespace Game.Core.Common
{
    /// <summary>
    /// 控制表属性
    /// </summary>
    public sealed class GameDesignTableAttribute : UnityEngine.PropertyAttribute
    {
        public GameDesignTableAttribute(Type tableType)
        {
            TableType = tableType;
        }

        public Type TableType { get; private set; }
    }
}
