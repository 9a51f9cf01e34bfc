/*
 * Base for every table row. ParseDesignData reads the required "id" and, for a nonzero id, passes
 * the row to the subclass's DetailParseDesignData.
 */
using System;
using System.Collections.Generic;
using TitanUtil;

namespace Game.Form.Row
{
	[Serializable]
	public abstract class DesignData
	{
		public int id;
        
        public static T GetValueFromJsonRowData<T>(Dictionary<string, string> jsonRowData, string checkKey, T defaultValue)
        {
            if(jsonRowData.ContainsKey(checkKey))
            {
                // Converts with the invariant culture, so "1.5" becomes 1.5f on any locale, while
                // "" or "abc" for a number throws.
                return (T)Convert.ChangeType(jsonRowData[checkKey], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

		public void ParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
		{
			id	= Convert.ToInt32 (jsonRowData["id"]);
            // A zero id is logged and the row is left unparsed. A missing "id" key throws
            // KeyNotFoundException instead.
            if (id == 0)
            {
                Log.Error("Setting Error: The file = {0} has designID = 0", fileName);
                return;
            }

            DetailParseDesignData(jsonRowData, fileName);
		}

		protected abstract void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName);	// Each template class need to implement this method.
	}
}
