/*
 * Calendar table that indexes days by week while loading and records the final day. ConvertDesign
 * puts each row into designMap and widens its week's range of start and end ids. Afterward, the
 * last row with week 7 in key order becomes the final day. The getters only read these results, so
 * they depend on ConvertDesign having run.
 */
using System.Collections.Generic;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
	public class DateDesignTable : DesignTable<DateDesignData> 
	{
		/// <summary>
		/// Id of the last row whose week field is 7. It stays 0 if there is no such row.
		/// </summary>
		private int _finalDay;
        /// <summary>
        /// Maps a week index to the lowest and highest day id seen for that week.
        /// </summary>
        private Dictionary<int, week> _weekMap;

		public DateDesignTable() 
		{
			this.fileName = "date";
		}

        protected override void ConvertDesign()
        {
            if (_designList == null)
            {
                TitanUtil.Log.Warn("table '{0}' data missing.", fileName);
                return;
            }

            _weekMap = new Dictionary<int, week>();

            for (int i = 0; i < _designList.Count; i++)
            {
                DesignData item = _designList[i];
                designMap.Add(item.id, item);
                DateDesignData dateItem = item as DateDesignData;
                int weekIdx = dateItem.weekIndex;
				if (_weekMap.ContainsKey(weekIdx))
                {
                    // week is a struct, so val is a copy and must be written back below.
                    week val = _weekMap[weekIdx];
                    // Example: ids 8, 10 and 9 in week 2 give start 8 and end 10, and 9 changes
                    // neither.
                    if (dateItem.id < val.start)
                    {
                        val.start = dateItem.id;
                    }
                    else if(dateItem.id > val.end)
                    {
                        val.end = dateItem.id;
                    }

                    _weekMap[weekIdx] = val;
                }
                else
                {
                    week val;
                    val.start = dateItem.id;
                    val.end = dateItem.id;

                    _weekMap.Add(weekIdx, val);
                }
            }

            int[] ids = GetAllID();
            // Walks backward, so the break keeps the last matching id in key order.
            for (int i = ids.Length - 1; i >= 0; i--)
            {
                int id = ids[i];
                DateDesignData data = GetDesignData(id);
                if (data.week == 7)
                {
                    _finalDay = id;
                    break;
                }
            }

            _designList.Clear();
        }

		public int GetFinalDayId() 
		{
			return _finalDay;
		}

        public int GetWeekStartId(int weekIdx)
        {
            if(_weekMap.ContainsKey(weekIdx))
            {
                return _weekMap[weekIdx].start;
            }

            // An unknown week index gives 0.
            return 0;
        }

        public int GetWeekEndId(int weekIdx)
        {
            if (_weekMap.ContainsKey(weekIdx))
            {
                return _weekMap[weekIdx].end;
            }

            return 0;
        }

        struct week
        {
            public int start;
            public int end;
            
        }
	}
}
