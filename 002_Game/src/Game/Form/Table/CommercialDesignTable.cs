/*
 * Table of commercial rows loaded from the "commercial" file, using only the base lookups.
 */
using Game.Form.Row;

namespace Game.Form.Table
{
    public class CommercialDesignTable : DesignTable<CommercialDesignData>
    {
        public CommercialDesignTable()
        {
            fileName = "commercial";
        }
    }
}
