/*
 * Event id 1 marks a change in player energy.
 */
namespace Game.Play.Energy
{
    public static class EnergyEventType
    {
        public const int ENERGY_CHANGED = 1;  //体力已变更
    }
}
