/*
 * Album table that resolves an album entry's CG through BackgroundDesignTable and groups entries
 * by character. ConvertDesign fills the shared id map and a per-character list in one pass when
 * the table awakes at play time. The CG, atlas and sprite getters return an empty string when the
 * background table or the album row is missing. The small atlas and sprite names are also withheld
 * whenever the background lookup yields an empty name, as happens when GetBg blanks a blacklisted
 * id.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class AlbumDesignTable : DesignTable<AlbumDesignData>
    {
        #region constants
        /// <summary>
        /// Row type value that marks an album entry costing gold. Rows of any other type cost 0.
        /// </summary>
        public const int CostType = 2;
        #endregion


        /// <summary>
        /// Maps a character id to that character's album rows, kept in _designList order. It is
        /// null until ConvertDesign runs.
        /// </summary>
        private Dictionary<int, List<AlbumDesignData>> _charToData;

        public AlbumDesignTable()
        {
            fileName = "album";
        }

        public int Count
        {
            get { return designMap.Count; }
        }

        public string GetNormalCgName(int id)
        {
            BackgroundDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if (bgTable == null)
            {
                return string.Empty;
            }

            AlbumDesignData data = GetDesignData(id);
            if (data == null) return string.Empty;

            return bgTable.GetBg(data.cgId);
        }

        public string GetSmallAtlasName(int id)
        {
            BackgroundDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if (bgTable == null)
            {
                return string.Empty;
            }
            AlbumDesignData data = GetDesignData(id);
            if (data == null) return string.Empty;

            // An empty background name means the CG is unavailable, so its thumbnail atlas is
            // withheld as well.
            return !string.IsNullOrEmpty(bgTable.GetBg(data.cgId)) ? data.smallAtlas : string.Empty;
        }

        public string GetSmallSpriteName(int id)
        {
            BackgroundDesignTable bgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BackgroundDesignTable>();
            if (bgTable == null)
            {
                return string.Empty;
            }

            AlbumDesignData data = GetDesignData(id);
            if (data == null) return string.Empty;

            return !string.IsNullOrEmpty(bgTable.GetBg(data.cgId)) ? data.smallSprite : string.Empty;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so changes a caller makes persist in
        /// the table. An unknown character gets a new empty list.
        /// </summary>
        public List<AlbumDesignData> GetCharAlbumDesignDataList(int charID)
        {
            List<AlbumDesignData> list = null;
            _charToData.TryGetValue(charID, out list);

            return list == null ? new List<AlbumDesignData>() : list;
        }

        public int GetCost(int id)
        {
            // Example: a row with type 2 and gold 300 gives 300, while a row with type 1 gives 0.
            return IsCostType(id) ? GetDesignData(id).gold : 0;
        }

        public int GetCharID(int id)
        {
            AlbumDesignData data = GetDesignData(id);
            return data.charId;
        }

        public bool IsCostType(int id)
        {
            AlbumDesignData data = GetDesignData(id);
            return data.type == CostType;
        }

        protected override void ConvertDesign()
        {
            if(_designList == null)
            {
                TitanUtil.Log.Warn("table '{0}' data missing.", fileName);
                return;
            }

            _charToData = new Dictionary<int, List<AlbumDesignData>>();
            for (int n = 0; n < _designList.Count; n++)
            {
                DesignData item = _designList[n];
                // Dictionary.Add throws on a repeated id, so ids in the file must be unique.
                designMap.Add(item.id, item);

                int charID = _designList[n].charId;
                if(!_charToData.ContainsKey(charID))
                {
                    _charToData[charID] = new List<AlbumDesignData>();
                }

                _charToData[charID].Add(_designList[n]);
            }

            // The list is emptied once its rows live in designMap and _charToData.
            _designList.Clear();
        }
    }
}
