/*
 * Item table with a query that returns every item id in a given ItemCase.
 */
using System.Collections.Generic;
using Game.Common;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class ItemDesignTable : DesignTable<ItemDesignData>
    {
        public ItemDesignTable()
        {
            this.fileName = "item";
        }

        public List<int> GetItemIdByCase(ItemCase itemCase)
        {
            List<int> list= new List<int>();
            int[] ids = GetAllID();
            for(int i = 0; i < ids.Length; i++)
            {
                var data = GetDesignData(ids[i]);
                // Compares the row's stored int with the enum's numeric value. The result order
                // follows GetAllID.
                if (data.itemCase == (int)itemCase)
                {
                    list.Add(data.id);
                }
            }
            return list;
        }
    }
}
