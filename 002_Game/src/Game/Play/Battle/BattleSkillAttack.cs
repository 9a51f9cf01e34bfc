namespace Game.Play.Battle
{
    public static class BattleSkillAttack
    {
        /// <summary>
        /// Attack skill points taken off per point of luck.
        /// </summary>
        public const int POINTGAIN_PER_LUCK = 1;
    }
}
