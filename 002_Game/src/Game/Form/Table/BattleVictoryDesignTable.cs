/*
 * Table of battle victory rows loaded from the "battle_victory" file, with no extra queries.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class BattleVictoryDesignTable : DesignTable<BattleVictoryDesignData> 
	{
		public BattleVictoryDesignTable() 
		{
			this.fileName = "battle_victory";
		}
	}
}
