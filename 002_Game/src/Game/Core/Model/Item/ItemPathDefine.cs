using Game.Core.Common;
using System;
using UnityEngine;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// Item 系統會用到的資產路徑常數定義。
    /// </summary>
    public static class ItemPathDefine
    {
        /// <summary>
        /// Item 根路徑。
        /// </summary>
        public readonly static String Root = String.Concat(FilePath.ArtPath, "/item");
    }
}
