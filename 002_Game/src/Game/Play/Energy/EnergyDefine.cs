/*
 * 3 * 60 gives an autofill interval of 180 seconds.
 */
namespace Game.Play.Energy
{
    public static class EnergyDefine
    {
        public const int ENERGY_AUTOFILL_IVAL = 3 * 60; //玩家体力的自动恢复间隔，单位s
    }
}
