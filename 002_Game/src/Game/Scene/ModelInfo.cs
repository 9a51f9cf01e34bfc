using System;

namespace Game.Scene
{
    /// <summary>
    /// 骑士, 战马, 武器的模型数据和材质数据.
    /// </summary>
    [Serializable]
    public class ModelInfo
    {
        /// <summary>
        /// 骑士模型名字.
        /// </summary>
        public string KnightModel;

        /// <summary>
        /// 骑士材质名字.
        /// </summary>
        public string KnightMaterial;

        /// <summary>
        /// 战马模型名字.
        /// </summary>
        public string HorseModel;

        /// <summary>
        /// 战马材质名字.
        /// </summary>
        public string HorseMaterial;

        /// <summary>
        /// 武器模型名字.
        /// </summary>
        public string WeaponModel;

        /// <summary>
        /// 武器材质名字.
        /// </summary>
        public string WeaponMaterial;
	}
}
