/*
 * Battle-aid table reached through item ids. An item row's foreignId names the battle-aid row for
 * that item, and the file loaded is "assist".
 */
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class ItemBattleAidDesignTable : DesignTable<ItemBattleAidDesignData>
    {
        public ItemBattleAidDesignTable()
        {
            this.fileName = "assist";
        }

        private ItemDesignData GetItemDesignData(int itemId)
        {
            ItemDesignTable itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            // Delegates to ItemDesignTable, whose GetDesignData logs a warning and returns null
            // for an unknown item.
            return itemTable.GetDesignData(itemId);
        }

        public int GetIdByItem(int itemId)
        {
            ItemDesignData data = GetItemDesignData(itemId);
            if (data != null)
            {
                // Example: item 501 with foreignId 12 gives 12, while an unknown item gives 0.
                return data.foreignId;
            }
            return 0;
        }

        public ItemBattleAidDesignData GetDesignDataByItem(int itemId)
        {
            ItemDesignData data = GetItemDesignData(itemId);
            if (data != null)
            {
                return GetDesignData(data.foreignId);
            }
            return null;
        }
    }
}
