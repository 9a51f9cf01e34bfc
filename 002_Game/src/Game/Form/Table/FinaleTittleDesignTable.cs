/*
 * Table of finale titles loaded from the "finale_tittle" file.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class FinaleTittleDesignTable : DesignTable<FinaleTittleDesignData> 
	{
		public FinaleTittleDesignTable() 
		{
			this.fileName = "finale_tittle";
		}

        public string GetTiitle(int id)
        {
            FinaleTittleDesignData data = GetDesignData(id);
            // An unknown id gives an empty string, after the missing-id warning.
            if (data == null) return string.Empty;
            return data.tittle;
        }
	}
}
