/*
 * Names the currency whose prepaid flag just turned on.
 */
namespace Game.Play.Currency
{
    public class PrepaidEventArgs
    {
        public CurrencyType Type { get; set; }
    }
}
