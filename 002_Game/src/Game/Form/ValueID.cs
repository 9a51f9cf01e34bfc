namespace Game.Form
{
    /// <summary>
    /// Value ids that stand for a currency; they share the numbers of ItemID and CurrencyType.
    /// </summary>
    public enum ValueID
    {
        Gold = 2,
    }
}
