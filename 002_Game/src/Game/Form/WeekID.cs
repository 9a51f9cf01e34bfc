namespace Game.Form
{
    /// <summary>
    /// Week column of the date table: 1 to 6 are lesson days, 7 is the day off.
    /// </summary>
    public enum WeekID
    {
        Holiday = 7,
    }
}
