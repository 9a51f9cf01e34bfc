/*
 * Receives shop commands from the server and forwards them, with the command cast to ShopRpcCmd,
 * to the player's PlayerShop.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Play;
using Game.Play.Shop;

namespace SolbeNix
{
	public sealed class PlayerShopClientCmd : PlayerShopClientCmdRT
	{
		public PlayerShopClientCmd()
		{
		}

		protected override void Invoke(uint cmd, ulong id, List<uint> intArgs, List<string> strArgs)
		{
			SingletonBase<Player>.Instance.PlayerShop.OnClientCmdReceived((ShopRpcCmd)cmd, id, intArgs, strArgs);
		}
	}
}
