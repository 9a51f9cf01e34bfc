/*
 * Overrides Invoke to pass the command number, request id and argument list to
 * PlayerCurrency.OnClientCmdReceived, cast as a CurrencyRpcCmd.
 */
using System.Collections.Generic;

using Game.Core.Common;
using Game.Play;

namespace SolbeNix
{
	public sealed class PlayerCurrencyClientCmd : PlayerCurrencyClientCmdRT
	{
		public PlayerCurrencyClientCmd()
        {
        }
        protected override void Invoke(uint p1, ulong p2, List<long> p3)
        {
            SingletonBase<Player>.Instance.PlayerCurrency.OnClientCmdReceived((Game.Play.Currency.CurrencyRpcCmd)p1, p2, p3);
        }
	}
}
