/*
 * Receives clothes server commands and forwards the command number, cast to ClothesRpcCmd, with
 * the request id and argument lists to the player's PlayerClothes handler.
 */
using System;
using System.Collections.Generic;
using Game.Play;
using Game.Core.Common;
namespace SolbeNix
{
	public sealed class PlayerClothesClientCmd : PlayerClothesClientCmdRT
	{
		public PlayerClothesClientCmd () {}

		protected override void Invoke (UInt32 p1, UInt64 p2, List<UInt32> p3, List<String> p4)
		{
            Game.Core.Common.SingletonBase<Player>.Instance.PlayerClothes.OnClientCmdReceived((Game.Play.Clothes.ClothesRpcCmd)p1, p2, p3, p4);
		}
	}
}
