/*
 * Table of rows loaded from "ia_bonus", using only the base lookups.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class IABonusDesignTable : DesignTable<IABonusDesignData> 
	{
		public IABonusDesignTable() 
		{
			this.fileName = "ia_bonus";
		}
	}
}
