/*
 * Groups present rows by character. GetAvgPresentData builds one AvgPresentData per character id
 * from designMap on its first call, and later calls reuse it. Each AvgPresentData keeps that
 * character's rows in insertion order, plus an index from item to position. This lets both a
 * character's item list and the event tied to an item be found directly.
 */
using System.Collections.Generic;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class AvgPresentDesignTable : DesignTable<AvgPresentDesignData>
    {
        /// <summary>
        /// Null until the first GetAvgPresentData call.
        /// </summary>
        private Dictionary<int, AvgPresentData> _lookup;

        public AvgPresentDesignTable()
        {
            fileName = "avg_present";
        }

        public AvgPresentData GetAvgPresentData(int charID)
        {
            if(_lookup == null)
            {
                _lookup = new Dictionary<int, AvgPresentData>();
                foreach(var pair in designMap)
                {
                    AvgPresentDesignData data = pair.Value as AvgPresentDesignData;
                    if(!_lookup.ContainsKey( data.charID))
                    {
                        _lookup.Add(data.charID, new AvgPresentData());
                    }
                    _lookup[data.charID].Add(data);
                }
            }

            if (_lookup.ContainsKey(charID))
            {
                return _lookup[charID];
            }
            // A character with no rows gives null, not an empty AvgPresentData.
            return null;
        }


        public class AvgPresentData
        {
            private List<AvgPresentDesignData> _data;
            private Dictionary<int, int> _itemLookupSeq;
            public AvgPresentData()
            {
                _data = new List<AvgPresentDesignData>();
                _itemLookupSeq = new Dictionary<int, int>();
            }

            public void Add(AvgPresentDesignData data)
            {
                // A later row for an item that is already present is dropped, so the first row
                // added for each item wins.
                if(_itemLookupSeq.ContainsKey(data.itemID))
                {
                    return;
                }


                // Stores the index the row is about to take in _data, which keeps the two
                // collections aligned. Example: the third distinct item gets index 2.
                _itemLookupSeq.Add(data.itemID, _data.Count);

                _data.Add(data);
            }


            public int[] GetAllItemID()
            {
                // The order follows the dictionary keys, and a new array is returned on each call.
                List<int> list = new List<int>(_itemLookupSeq.Keys);
                return list.ToArray();
            }

            public int GetMapEventID(int itemID)
            {
                if (_itemLookupSeq.ContainsKey(itemID))
                {
                    int seq = _itemLookupSeq[itemID];
                    return _data[seq].eventID;
                }

                // An item this character has no row for gives event 0.
                return 0;
            }

        }
    }
}
