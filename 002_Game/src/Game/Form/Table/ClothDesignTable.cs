/*
 * Table of cloth rows loaded from the "cloth" file, using only the base lookups.
 */
using Game.Form.Row;

namespace Game.Form.Table
{
    public class ClothDesignTable : DesignTable<ClothDesignData>
    {
        public ClothDesignTable()
        {
            fileName = "cloth";
        }
    }
}
