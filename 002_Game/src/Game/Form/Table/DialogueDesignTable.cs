using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	/// <summary>
	/// Plain id lookup with no extra index.
	/// </summary>
	public class DialogueDesignTable : DesignTable<DialogueDesignData> 
	{
		public DialogueDesignTable() 
		{
			this.fileName = "dialogue";
		}
	}
}
