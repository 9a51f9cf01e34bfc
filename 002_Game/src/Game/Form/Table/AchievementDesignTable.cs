/*
 * Achievement table loaded from the "achievement" file. It adds a query for the ids whose rows are
 * marked open by default.
 */
using System.Collections.Generic;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class AchievementDesignTable : DesignTable<AchievementDesignData>
    {
        public AchievementDesignTable()
        {
            fileName = "achievement";
        }

        /// <summary>
        /// Builds a new array on each call by checking every row's DefaultOpen flag. The result
        /// order follows GetAllID, which is the key order of the map.
        /// </summary>
        public int[] GetDefaultOpenIDArray()
        {
            List<int> list = new List<int>();
            int[] ids = GetAllID();
            for(int n=0; n<ids.Length; n++)
            {
                int id = ids[n];
                AchievementDesignData data = GetDesignData(id);
                if(data.DefaultOpen)
                {
                    list.Add(id);
                }
            }

            return list.ToArray();
        }
    }
}
