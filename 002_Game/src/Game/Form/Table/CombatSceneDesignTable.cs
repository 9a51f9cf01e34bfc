using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class CombatSceneDesignTable : DesignTable<CombatSceneDesignData> 
	{
		public CombatSceneDesignTable() 
		{
			this.fileName = "combat_scene";
		}

        /// <summary>
        /// Rows of the group are scanned in key order and the last match wins. For example, with
        /// start 3/10 and end 5/5, the date 4/1 matches because it falls inside the range.
        /// </summary>
        public string GetSceneName(int group, int month, int day)
        {
            string res = string.Empty;
            int[] ids = GetAllID();
            for(int i = 0; i < ids.Length; i++)
            {
                var data = GetDesignData(ids[i]);
                if (data.group != group)
                {
                    continue;
                }
                int startM = data.start_m;
                int startD = data.start_d;
                int endM = data.end_m;
                int endD = data.end_d;

                int cur = month * 100 + day;
                int start = startM * 100 + startD;
                int end = endM * 100 + endD;

                if (start <= end ? (cur >= start && cur <= end) : (cur >= start || cur <= end))
                {
                    res = data.scene;
                }
            }
            return res;
        }
	}
}
