using System.Collections.Generic;
using Game.Play;
using Game.Play.Currency;
using Xunit;

namespace Tests
{
    // The rule the mall, gem and VIP buys rest on: the client's balance follows the server's Currency pushes, each a
    // delta on the local balance, which stops at zero.
    public class CurrencyTests : LoggedInGame
    {
        [Fact]
        public void ABalancePushMovesTheLocalBalanceByItsDeltaAndStopsAtZero()
        {
            PlayerCurrency currency = Player.Instance.PlayerCurrency;
            var deltas = new List<long>();
            currency.Event.AddListener(CurrencyEventType.BALANCE_CHANGED, e => deltas.Add(((BalanceChangedEventArgs)e.EventArgs).Delta));
            ServerPlayer.Balances[(uint)CurrencyType.Gold] = 500;
            Done(currency.SendBalanceRpcRequest(CurrencyType.Gold), "the gold balance");

            Server.Push(global::Server.PlayerModules.BalanceChanged((uint)CurrencyType.Gold, -120));
            Until(() => currency.Balance(CurrencyType.Gold) == 380, "the first push");
            Server.Push(global::Server.PlayerModules.BalanceChanged((uint)CurrencyType.Gold, -1000));
            Until(() => currency.Balance(CurrencyType.Gold) == 0, "the second push");
            Assert.Equal(new long[] { 500, -120, -380 }, deltas);
        }
    }
}
