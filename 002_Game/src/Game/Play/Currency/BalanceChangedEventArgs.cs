/*
 * Describes one balance change: the currency and the signed difference, new minus old.
 */
namespace Game.Play.Currency
{
  public class BalanceChangedEventArgs  
  {
      public CurrencyType Type { get; set; }
      public long Delta { get; set; }
  }  
}
