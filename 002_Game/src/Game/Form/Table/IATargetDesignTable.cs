/*
 * Table of rows loaded from "ia_target", using only the base lookups.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class IATargetDesignTable : DesignTable<IATargetDesignData> 
	{
		public IATargetDesignTable() 
		{
			this.fileName = "ia_target";
		}
	}
}
