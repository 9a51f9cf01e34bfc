/*
 * Table of interactive rows loaded from "home_interactive", with no extra queries.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class HInterActiveDesignTable : DesignTable<HInterActiveDesignData> 
	{
		public HInterActiveDesignTable() 
		{
			this.fileName = "home_interactive";
		}
	}
}
