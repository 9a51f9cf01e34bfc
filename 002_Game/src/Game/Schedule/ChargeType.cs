namespace Game.Schedule
{
    /// <summary>
    /// Tabs of the schedule panel; the value is the schedule type the tab lists, the tab index plus
    /// one.
    /// </summary>
    public enum ChargeType
    {
        PLAN_FOR_FREE = 1,
    }
}
