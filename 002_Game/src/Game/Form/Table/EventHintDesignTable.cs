/*
 * Table of event hint rows loaded from "event_hint", using only the base lookups.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class EventHintDesignTable : DesignTable<EventHintDesignData> 
	{
		public EventHintDesignTable() 
		{
			this.fileName = "event_hint";
		}
	}
}
