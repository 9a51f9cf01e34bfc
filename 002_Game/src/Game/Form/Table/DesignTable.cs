/*
 * Generic base for every design table, stored as a Unity ScriptableObject asset. In the editor,
 * PackDesignData parses each JSON row into a TDesignData and stores the rows in the serialized
 * _designList. At play time, Awake creates designMap and calls ConvertDesign, which moves the rows
 * into the map by id and clears the list. Subclasses override ConvertDesign to build extra
 * indexes. The id lookups therefore need Awake to have run in play mode, while
 * GetDesignDataInEditor reads the list in edit mode.
 */
using System;
using System.Collections.Generic;
using Game.Core.Form;
using UnityEngine;

namespace Game.Form.Table
{
	public abstract class DesignTable<TDesignData> : ScriptableObject, IPackDesignTable, IDesignTableBase 
        where TDesignData : Game.Form.Row.DesignData, new()
	{
        /// <summary>
        /// Maps id to row. It stays null outside play mode, where the id lookups below cannot be
        /// used.
        /// </summary>
        protected Dictionary<int, Game.Form.Row.DesignData> designMap;

        [SerializeField]
        protected List<TDesignData> _designList;

        /// <summary>
        /// Serialized generation time, read through GetGenerateTime and changed only outside play
        /// mode.
        /// </summary>
        [SerializeField]
        private int _gTime;

		/// <summary>
		/// Set by each subclass constructor. It is passed to row parsing and used in warnings.
		/// </summary>
		protected string fileName = string.Empty;

		protected DesignTable()
		{

		}

        public TDesignData GetDesignData(int id)
        {
            if (!designMap.ContainsKey(id))
            {
                // Logs with the asset's name, and a miss returns null to the caller.
                TitanUtil.Log.Warn("table '{0}' id {1} is missing", name, id);
                return default(TDesignData);
            }
            return designMap[id] as TDesignData;
        }

        public Game.Form.Row.DesignData GetBaseDesignData(int id)
        {
            if (!designMap.ContainsKey(id))
            {
                TitanUtil.Log.Warn("table '{0}' id {1} is missing", name, id);
                return null;
            }
            return designMap[id];
        }

		public int[] GetAllID()
		{
			// A new copy of the keys, so callers may keep or change it.
			int[] id_array = new int[designMap.Keys.Count];
			designMap.Keys.CopyTo(id_array, 0);	
			return id_array;
		}		

        public bool IsIDExist(int id)
        {
            return designMap.ContainsKey(id);
        }

        protected virtual void ConvertDesign()
        {
            if(_designList == null)
            {
                TitanUtil.Log.Warn("table '{0}' data missing.", fileName);
                return;
            }
            for(int i = 0; i < _designList.Count; i++)
            {
                var item = _designList[i];
                // Dictionary.Add throws on a repeated id.
                designMap.Add(item.id, item);
            }
            // Clearing drops the runtime list, so later reads go through designMap.
            _designList.Clear();
        }

		void Awake()
		{
            // The guard leaves _designList intact when the asset loads in the editor, so packing
            // and editor lookups still work.
            if(Application.isPlaying)
            {
                designMap = new Dictionary<int, Game.Form.Row.DesignData>();
                ConvertDesign();
            }
		}

        public int GetGenerateTime()
        {
            return _gTime;
        }

        public string GetFileName()
        {
            return fileName;
        }

        public void SetGenerateTime(int time)
        {
            if(Application.isPlaying)
            {
                return;
            }

            // An unchanged value returns early without writing.
            if(_gTime.CompareTo(time) == 0)
            {
                return;
            }

            _gTime = time;
        }

        public void PackDesignData(Dictionary<string, Dictionary<string, string>> jsonData)
        {
            // Replaces any earlier rows. The outer dictionary keys are not stored, because each
            // row gets its id from parsing.
            _designList = new List<TDesignData>();
            foreach(string key in jsonData.Keys)
            {
                Dictionary<string, string> dataRow = jsonData[key];
                TDesignData table = new TDesignData();
                table.ParseDesignData(dataRow, fileName);

                _designList.Add(table);
            }
        }

        public TDesignData GetDesignDataInEditor(int id)
        {
            if(Application.isPlaying)
            {
                // In play mode ConvertDesign has already cleared the list, so this returns null at
                // once.
                return default(TDesignData);
            }
            for(int n=0; n<_designList.Count; n++)
            {
                TDesignData data = _designList[n];
                if(data.id == id)
                {
                    return data;
                }
            }

            return default(TDesignData);
        }
	}
}
