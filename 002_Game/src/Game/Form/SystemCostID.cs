namespace Game.Form
{
    /// <summary>
    /// Rows of the system cost table. Rows 1 (backpack extension), 2 (card slots), 3 (revert to
    /// last week), 6 and 7 (schedule items) and 8 to 10 (schedule quota) are taken; these fill the
    /// free rows in order.
    /// </summary>
    public enum SystemCostID
    {
        CurrencyJobFresh = 4,
        CurrencyJobAbortNoReward = 5,
    }
}
