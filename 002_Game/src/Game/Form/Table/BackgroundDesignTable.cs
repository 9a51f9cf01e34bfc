/*
 * Background table that turns a background id into its bg name, or an empty string for an unknown
 * id.
 */
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class BackgroundDesignTable : DesignTable<BackgroundDesignData>
    {
        public BackgroundDesignTable()
        {
            this.fileName = "background";
        }

        public string GetBg(int id)
        {
            BackgroundDesignData data = GetDesignData(id);
            if (data == null) return string.Empty;
            
            string bg = data.bg;

            // When GameRuntime.DisableSomeThing is set, ids listed in BlacklistDesignTable resolve
            // to an empty name.
            if (GameRuntime.DisableSomeThing)
            {
                var bl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BlacklistDesignTable>();
                if(bl != null && bl.CheckIdInBlacklist(id))
                {
                    bg = string.Empty;
                }
            }

            return bg;
        }
	}
}
