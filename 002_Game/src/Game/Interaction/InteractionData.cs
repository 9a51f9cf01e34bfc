/*
 * Loads one character's touch-interaction rows from the design table into a nested lookup by item
 * id, body part code and touch kind. It answers queries for the threshold, score, expression and
 * voice of a touch. Click rows (kind 1) and slide rows (kind 2) are kept apart per part. Each
 * getter picks the success or failed value from a flag the caller works out. The lookup is built
 * once in the constructor and only read afterwards.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;

namespace Game.Interaction
{
	public class InteractionData
	{
		/// <summary>
		/// Maps an item id to its parts; each part holds one click and one slide TouchData.
		/// </summary>
		private Dictionary<int,TouchItem> _touchItems;
		
		public InteractionData (int charId)
		{
			LoadTouchData(charId);
		}
		
		/// <summary>
		/// An unknown item id or a kind other than 1 or 2 logs a warning and returns 0. A part code
		/// with no row for that item throws KeyNotFoundException from the dictionary indexer.
		/// </summary>
		public int GetThreshold (int itemId, int part, int type)
		{
			if (!_touchItems.ContainsKey(itemId)) {
				TitanUtil.Log.Warn("invalid item id: {0}", itemId);
				return 0;
			}
			
			if (type == 1) {
				return _touchItems[itemId].touchParts[part].clickData.threshold;
			}
			else if (type ==2) {
				return _touchItems[itemId].touchParts[part].slideData.threshold;
			}
			else {
                TitanUtil.Log.Warn("invalid type: {0}", type);
				return 0;
			}
		}
		
		/// <summary>
		/// Same lookup rules as GetThreshold, choosing the success or failed score.
		/// </summary>
		public int GetScore (int itemId, int part, int type, bool success)
		{
			if (!_touchItems.ContainsKey(itemId)) {
				TitanUtil.Log.Warn("invalid item id: {0}", itemId);
				return 0;
			}
			
			if (type == 1) {
				return success ? _touchItems[itemId].touchParts[part].clickData.successScore : 
                                            _touchItems[itemId].touchParts[part].clickData.failedScore;
			}
			else if (type ==2) {
				return success ? _touchItems[itemId].touchParts[part].slideData.successScore : 
                                            _touchItems[itemId].touchParts[part].slideData.failedScore;
			}
			else {
				TitanUtil.Log.Warn("invalid type: {0}", type);
				return 0;
			}
		}
		
		/// <summary>
		/// Same lookup rules, returning an expression id that HomeCharCtrl looks up in the
		/// expression table.
		/// </summary>
		public int GetExpression (int itemId, int part, int type, bool success)
		{
			if (!_touchItems.ContainsKey(itemId)) {
				TitanUtil.Log.Warn("invalid item id: {0}", itemId);
				return 0;
			}
			
			if (type == 1) {
				return success ? _touchItems[itemId].touchParts[part].clickData.successExpression : 
                                        _touchItems[itemId].touchParts[part].clickData.failedExpression;
			}
			else if (type ==2) {
				return success ? _touchItems[itemId].touchParts[part].slideData.successExpression : 
                                        _touchItems[itemId].touchParts[part].slideData.failedExpression;
			}
			else {
				TitanUtil.Log.Warn("invalid type: {0}", type);
				return 0;
			}			
		}
		
		public int GetVoice (int itemId, int part, int type, bool success)
		{
			if (!_touchItems.ContainsKey(itemId)) {
				TitanUtil.Log.Warn("invalid item id: {0}", itemId);
				return 0;
			}
			
			if (type == 1) {
				return success ? _touchItems[itemId].touchParts[part].clickData.successVoice : 
                                            _touchItems[itemId].touchParts[part].clickData.faildeVoice;
			}
			else if (type ==2) {
				return success ? _touchItems[itemId].touchParts[part].slideData.successVoice : 
                                            _touchItems[itemId].touchParts[part].slideData.faildeVoice;
			}
			else {
				TitanUtil.Log.Warn("invalid type: {0}", type);
				return 0;
			}			
		}
		
		/// <summary>
		/// Collects distinct voice ids over every part's click and slide data, in first-seen order.
		/// TouchPart creates both entries up front, so a part defined for only one kind still adds
		/// the default voice id 0 from the other.
		/// </summary>
		public List<int> GetVoiceIdList() {
			List<int> voiceList = new List<int>();
			foreach (int itemId in _touchItems.Keys) {
				foreach(int partId in _touchItems[itemId].touchParts.Keys) {
					TouchPart part = _touchItems[itemId].touchParts[partId];
					if (part.clickData != null) {
						if (!voiceList.Contains(part.clickData.successVoice)) {
							voiceList.Add(part.clickData.successVoice);
						}
						if (!voiceList.Contains(part.clickData.faildeVoice)) {
							voiceList.Add(part.clickData.faildeVoice);
						}
					}
					if (part.slideData != null) {
						if (!voiceList.Contains(part.slideData.successVoice)) {
							voiceList.Add(part.slideData.successVoice);
						}
						if (!voiceList.Contains(part.slideData.faildeVoice)) {
							voiceList.Add(part.slideData.faildeVoice);
						}					
					}
				}
			}
			return voiceList;
		}

        /// <summary>
        /// Returns the item ids in ascending order.
        /// </summary>
        public List<int> GetItemList()
        {
            List<int> itemlist = new List<int>();
            foreach (int itemId in _touchItems.Keys)
            {
                itemlist.Add(itemId);
            }
            itemlist.Sort();
            return itemlist;
        }
		
		/// <summary>
		/// Scans every row in the table and keeps those for charId. A later row with the same item,
		/// part and kind replaces the earlier one.
		/// </summary>
		private void LoadTouchData(int charId) {
			_touchItems = new Dictionary<int, TouchItem>();
			
			IATouchDesignTable iaTouchTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IATouchDesignTable>();
			int[] iaTouchArray = iaTouchTable.GetAllID();
			for (int i = 0; i < iaTouchArray.Length; i++) {
				IATouchDesignData iaTouchData = iaTouchTable.GetDesignData(iaTouchArray[i]);
				if (iaTouchData.charId == charId) {
					int itemId = iaTouchData.itemId;
					TouchData touchData = new TouchData();
					touchData.touchType = iaTouchData.touchType;
					touchData.threshold = iaTouchData.threshold;
					touchData.successScore = iaTouchData.successScore;
					touchData.successExpression = iaTouchData.successExpression;
					touchData.successVoice = iaTouchData.successVoice;
					touchData.failedScore = iaTouchData.failedScore;
					touchData.failedExpression = iaTouchData.failedExpression;
					touchData.faildeVoice = iaTouchData.failedVoice;
					
					// Item and part entries are created on first sight, even for a row whose kind
					// is neither 1 nor 2; such a row then stores no data.
					if (!_touchItems.ContainsKey(itemId)) {					
						_touchItems[itemId] = new TouchItem();
					}
					
					if (!_touchItems[itemId].touchParts.ContainsKey(iaTouchData.touchPart)) {
						_touchItems[itemId].touchParts[iaTouchData.touchPart] = new TouchPart();
					}
					
					if (iaTouchData.touchType == 1) {
						_touchItems[itemId].touchParts[iaTouchData.touchPart].clickData = touchData;						                                                
					}
					else if (iaTouchData.touchType == 2) {
						_touchItems[itemId].touchParts[iaTouchData.touchPart].slideData = touchData;
					}
				}				
			}
		}
	}
	
	public class TouchData
	{
		public int touchType;
		public int threshold;
		public int successScore;
		public int successExpression;
		public int successVoice;
		public int failedScore;
		public int failedExpression;
		public int faildeVoice;
		
		public TouchData()
		{
		}
	}
	
	/// <summary>
	/// Both kinds start as a default TouchData with every value 0. A missing row therefore reads as
	/// threshold 0, which any relationship of 0 or more passes.
	/// </summary>
	public class TouchPart
	{
		public TouchData clickData = new TouchData();
		public TouchData slideData = new TouchData();
		
		public TouchPart()
		{
		}
	}
	
	public class TouchItem
	{
		public Dictionary<int, TouchPart> touchParts = new Dictionary<int, TouchPart>();
		
		public TouchItem ()
		{
		}
	}
}
