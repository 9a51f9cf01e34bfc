namespace Game.Play.Battle
{
    public static class BattleController
    {
        /// <summary>
        /// Mount types of the two fighters; they form a cycle in that foot beats cavalry, cavalry
        /// beats riding and riding beats foot.
        /// </summary>
        public enum MountType
        {
            Foot = 0x01,
            Cavalry = 0x02,
            Riding = 0x03,
        }
    }
}
