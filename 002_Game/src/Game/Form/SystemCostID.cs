namespace Game.Form
{
    /// <summary>
    /// Rows of the system cost table. Row 2 (card slots) and rows 6 and 7 (schedule items) are
    /// taken; these fill the free rows in order.
    /// </summary>
    public enum SystemCostID
    {
        CurrencyJobFresh = 3,
        CurrencyJobAbortNoReward = 4,
    }
}
