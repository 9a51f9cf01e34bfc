/*
 * Drop table that groups drop rows by group id. It returns a group's rows, optionally merged with
 * other groups, ordered by the dropped item's rarity. ConvertDesign runs the base load, then
 * builds _groupToDatas from designMap. GetDatasByGroup reads ItemDesignTable through
 * DesignTableManager to sort, so that table must be loaded and hold every dropped item.
 */
using System;
using System.Collections.Generic;
using Game.Form.Row;
using Game.Core.Common;
using Game.Core.Form;

namespace Game.Form.Table
{
    public class DropItemDesignTable : DesignTable<DropItemDesignData>
    {
        /// <summary>
        /// Maps a group id to its rows. It is built once, in ConvertDesign.
        /// </summary>
        private Dictionary<int, List<DropItemDesignData>> _groupToDatas;
        public DropItemDesignTable()
        {
            this.fileName = "drop";
        }

        /// <summary>
        /// A copy of the group's cached list is returned and extended, so subgroup rows added here
        /// do not stay in that group on later calls.
        /// </summary>
        public List<DropItemDesignData> GetDatasByGroup(int group, params int[] args)
        {
            var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();

            List<DropItemDesignData> list = _groupToDatas.ContainsKey(group) ? new List<DropItemDesignData>(_groupToDatas[group]) : new List<DropItemDesignData>();

            for(int n=0; n<args.Length; n++)
            {
                int subGroup = args[n];
                // Example: for group 5 with args 0, 5 and 7, only group 7's rows are merged in.
                if (subGroup == 0 || subGroup == group) continue;

                List<DropItemDesignData> subList = _groupToDatas.ContainsKey(subGroup) ? _groupToDatas[subGroup] : new List<DropItemDesignData>();
                for (int k = 0; k < subList.Count; k++)
                {
                    // Rows already in the list are not added a second time.
                    if (!list.Contains(subList[k]))
                    {
                        list.Add(subList[k]);
                    }
                }
            }

            // Sorts by item rarity descending, then by item id descending. Example: a rarity 3
            // item comes before a rarity 1 item, and of two rarity 3 items, id 20 comes before id
            // 12.
            list.Sort(delegate(DropItemDesignData x, DropItemDesignData y)
            {
                var d3x = itemTable.GetDesignData(x.item);
                var d3y = itemTable.GetDesignData(y.item);

                if (d3x.rare > d3y.rare)
                {
                    return -1;
                }
                else if (d3x.rare < d3y.rare)
                {
                    return 1;
                }

                if (d3x.id > d3y.id)
                {
                    return -1;
                }
                else if (d3x.id < d3y.id)
                {
                    return 1;
                }

                return 0;
            });

            return list;
        }

        protected override void ConvertDesign()
        {
            // Fills designMap first, because the grouping below reads rows through GetDesignData.
            base.ConvertDesign();

            _groupToDatas = new Dictionary<int, List<DropItemDesignData>>();

            int[] ids = GetAllID();
            for (int n = 0; n < ids.Length; n++)
            {
                int id = ids[n];
                DropItemDesignData data = GetDesignData(id);
                if (data != null)
                {
                    if (!_groupToDatas.ContainsKey(data.group))
                    {
                        _groupToDatas[data.group] = new List<DropItemDesignData>();
                    }

                    if (!_groupToDatas[data.group].Contains(data))
                    {
                        _groupToDatas[data.group].Add(data);
                    }
                }
            }
        }
	}
}
