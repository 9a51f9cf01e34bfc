/*
 * Table of event rows loaded from the "event" file, using only the base lookups.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class EventDesignTable : DesignTable<EventDesignData> 
	{
		public EventDesignTable() 
		{
			this.fileName = "event";
		}
	}
}
