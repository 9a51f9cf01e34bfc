using Game.Core.Common;
using System;
using UnityEngine;

namespace Game.Core.Model.Character
{
    /// <summary>
    /// Character 系統中會用到的資產路徑常數定義。
    /// </summary>
    public static class CharPathDefine
    {
        /// <summary>
        /// Avatar 根路徑。
        /// </summary>
        public readonly static String AvgRoot = String.Concat(FilePath.ArtPath, "/character/avg");

        /// <summary>
        /// Battler 根路徑。
        /// </summary>
        public readonly static String BatRoot = String.Concat(FilePath.ArtPath, "/character/bat");

        /// <summary>
        /// Doodad 根路徑。
        /// </summary>
        public readonly static String SdxRoot = String.Concat(FilePath.ArtPath, "/character/sdx");
    }
}
