/*
 * Table of expression rows loaded from "expression", using only the base lookups.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class ExpressionDesignTable : DesignTable<ExpressionDesignData> 
	{
		public ExpressionDesignTable() 
		{
			this.fileName = "expression";
		}
	}
}
