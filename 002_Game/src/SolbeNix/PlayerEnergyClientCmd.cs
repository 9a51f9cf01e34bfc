/*
 * Forwards server energy commands to PlayerEnergy: p1 becomes the command, p2 the op id, p3 the
 * integer arguments.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Energy;

namespace SolbeNix
{
	public sealed class PlayerEnergyClientCmd : PlayerEnergyClientCmdRT
	{
		protected override void Invoke(uint p1, ulong p2, List<int> p3)
		{
			SingletonBase<Game.Play.Player>.Instance.PlayerEnergy.OnClientCmdReceived((EnergyRpcCmd)p1, p2, p3);
		}
	}
}
