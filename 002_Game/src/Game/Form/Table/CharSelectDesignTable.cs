/*
 * Character-select table that exposes the character ids of its rows.
 */
using System.Collections.Generic;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class CharSelectDesignTable : DesignTable<CharSelectDesignData>
    {
        private List<int> _allCharIDs = new List<int>();
        public CharSelectDesignTable()
        {
            this.fileName = "chaselect";
        }

        public List<int> GetAllCharID()
        {
            // The list is filled on the first call and then returned itself on later calls. An
            // empty table is rescanned on every call, because its count stays 0.
            if (_allCharIDs.Count == 0)
            {
                int[] ids = GetAllID();
                for (int i = 0; i < ids.Length; i++)
                {
                    _allCharIDs.Add(GetDesignData(ids[i]).charID);
                }
            }
            return _allCharIDs;
        }
    }
}
