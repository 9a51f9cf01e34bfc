/*
 * Holds three long gem amounts as constants, each double the one before.
 */
namespace Game.Play.Vip {
    /// <summary>
    /// VIP可购买的钻石常量
    /// </summary>
    public struct VipGem {
        public const long VipGem1 = 150;
        public const long VipGem2 = 300;

        public const long VipGem3 = 600;
    }
}
