/*
 * Character table loaded from the "character" file.
 */
using Game.Form.Row;

namespace Game.Form.Table
{
    public class CharacterDesignTable : DesignTable<CharacterDesignData>
    {
        #region implemented functions

        public CharacterDesignTable()
        {
            fileName = "character";
        }

        public int GetDefaultSdClothesID(int id)
        {
            CharacterDesignData data = GetDesignData(id);
            // An unknown id gives clothes id 0, after GetDesignData logs a warning.
            return data == null ? 0 : data.sdDefaultClothes;
        }

        #endregion
    }
}
