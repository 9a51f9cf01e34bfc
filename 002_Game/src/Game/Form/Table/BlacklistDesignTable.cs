/*
 * Table of blacklisted background ids, loaded from the "blacklist" file.
 */
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class BlacklistDesignTable : DesignTable<BlacklistDesignData>
    {
        public BlacklistDesignTable()
        {
            fileName = "blacklist";
        }

        /// <summary>
        /// Scans every row on each call, so the cost grows with the table. It returns true as soon
        /// as one row's bgId equals the given id.
        /// </summary>
        public bool CheckIdInBlacklist(int bgID)
        {
            int[] ids = GetAllID();
            for(int n=0; n<ids.Length; ++n)
            {
                int id = ids[n];
                BlacklistDesignData data = GetDesignData(id);

                if(bgID == data.bgId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
