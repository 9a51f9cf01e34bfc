/*
 * Base of the Avg asset caches. The constructor turns an id list into string row keys and lets the
 * subclass's OnInit accept or reject each one. It also counts how often each key appears and
 * records the order in which keys appear. Loads go through BeginLoad, which wraps the caller's
 * callback in a LoadAssetHandle for the subclass's OnLoad; the audio and sprite subclasses call
 * UnloadPrev during a load. Unload lowers the per-key count and calls OnUnload only at zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TitanUtil;
using Game.Core;
using Game.Core.Event;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Avg.Event;

namespace Game.Avg.Assets {
	public class AssetsBase {
		public delegate void CBLoaded(object obj, object[] args);
		
		protected sealed class LoadAssetHandle {
			public string rowKey;
			public object[] args;
			private CBLoaded _cb;
			
			public LoadAssetHandle(string rowKey, CBLoaded cb, object[] args) {
				this.rowKey = rowKey;
				this._cb = cb;
				this.args = args;
			}
			
			/// <summary>
			/// Exceptions thrown by the user callback are logged and swallowed, so they do not
			/// escape into the loader that finished.
			/// </summary>
			public void Callback(object obj) {
				if (_cb == null)
					return;
				
				try {
					_cb(obj, args);
				} catch (System.Exception e) {
					Log.Error("Failed to invoke user callback: {0}", e.ToString());
				}
			}
		}
		
		public EventDispatcher<AssetsBaseEvent> Event = new EventDispatcher<AssetsBaseEvent>();
		protected const string POOL_KEY_DELIMITER = "_";
		
		/// <summary>
		/// Maps each row key to the number of times it appears in the constructor's list; for
		/// example, ids [7,7,9] give {"7":2,"9":1}.
		/// </summary>
		protected Dictionary<string, int> _counter = new Dictionary<string, int>();
		/// <summary>
		/// Holds the accepted row keys in constructor order with duplicates kept, so [7,7,9] gives
		/// ["7","7","9"]; UnloadPrev and UnloadAll take entries from it.
		/// </summary>
		protected List<string> _layoutSeq = new List<string>();
		protected object[] _initParams;
		protected bool _preloadable = true;
		private bool _preloading = false;
		private int _preloadedCount = 0;
		
		protected virtual bool OnInit(string rowKey, int id, IDesignTableBase tbl, string nameField) {
			Log.Error("not yet implemented");
			return false;
		}
		
		protected virtual bool OnInit(string rowKey, int[] row, IDesignTableBase[] tbls, string[] nameFields) {
			Log.Error("not yet implemented");
			return false;
		}
		
		protected virtual void OnLoad(LoadAssetHandle handle) {
			Log.Error("not yet implemented");
		}
		
		protected virtual void OnUnload(string rowKey) {
			
		}
		
		protected virtual object OnGetAsset(string rowKey) {
			return null;
		}
		
		public AssetsBase(int[] ids, IDesignTableBase tbl, string nameField, params object[] args) {
			if (ids == null) {
				return;
			}
			
			_initParams = args;
			
			for (int i = 0; i < ids.Length; i++) {
				string rowKey = ids[i].ToString();
				if (!_counter.ContainsKey(rowKey)) {
					// A rejected row gets neither a counter entry nor a layout slot. A repeated
					// key skips OnInit and only raises its count.
					if (!OnInit(rowKey, ids[i], tbl, nameField)) {
						continue;
					}
					_counter.Add(rowKey, 0);
				}
				_counter[rowKey] = _counter[rowKey] + 1;
				_layoutSeq.Add(rowKey);
			}
		}
		
		public AssetsBase(List<int[]> list, IDesignTableBase[] tbls, string[] nameFields, params object[] args) {
			if (list == null) {
				return;
			}
			
			_initParams = args;
			
			for (int i = 0; i < list.Count; i++) {
				string rowKey = GetRowKey(list[i]);
				if (!_counter.ContainsKey(rowKey)) {
					if (!OnInit(rowKey, list[i], tbls, nameFields)) {
						continue;
					}
					_counter.Add(rowKey, 0);
				}
				_counter[rowKey] = _counter[rowKey] + 1;
				_layoutSeq.Add(rowKey);
			}
		}
		
		public void PreLoad() {
			if (!_preloadable) {
				return;
			}
			
			// While this is set, UnloadPrev does nothing, so preloaded assets are not released as
			// each one arrives.
			_preloading = true;
			
			CBLoaded cbLoaded = delegate(object obj, object[] args) {
				_preloadedCount++;
				// Preloading ends once the completions reach the number of distinct keys, because
				// each key is loaded once below.
				if (_preloadedCount >= _counter.Count) {
					_preloading = false;
				}
				Event.Dispatch(AssetsBaseEvent.LOAD_PROGRESS, new AssetsBaseEvent());
			};
			
			if (_counter.Count == 0) {
				cbLoaded(null, null);
				return;
			}
			
			foreach(string rowKey in _counter.Keys) {
				BeginLoad(rowKey, cbLoaded);
			}
		}
		
		public void Load(int id, CBLoaded cbLoaded, params object[] args) {
			string rowKey = GetRowKey(id);
			BeginLoad(rowKey, cbLoaded, args);
		}
		
		public void Load(int[] ids, CBLoaded cbLoaded, params object[] args) {
			string rowKey = GetRowKey(ids);
			BeginLoad(rowKey, cbLoaded, args);
		}
		
		public int GetCount() {
			return _counter.Count;
		}
		
		public object GetAsset(params int[] ids) {
			string rowKey = GetRowKey(ids);
			return OnGetAsset(rowKey);
		}
		
		public void UnloadAll() {
			// Walks backwards so that RemoveAt does not shift entries not yet visited. Each entry
			// lowers its key's count once, so [7,7,9] fully releases both keys.
			for (int i = _layoutSeq.Count - 1; i >= 0; i--) {
				string rowKey = _layoutSeq[i];
				_layoutSeq.RemoveAt(i);
				Unload(rowKey);
			}
		}
		
		protected string GetRowKey(int id) {
			return id.ToString();
		}
		
		/// <summary>
		/// Joins the values with the delimiter. [12,3] gives "12_3"; [12] gives "12", which matches
		/// GetRowKey(12); an empty array gives an empty string.
		/// </summary>
		protected string GetRowKey(int[] row) {
			if (row == null)
				return null;
			
			StringBuilder key = new StringBuilder();
			IEnumerator iter = row.GetEnumerator();
			while (iter.MoveNext()) {
				key.Append(iter.Current);
				key.Append(POOL_KEY_DELIMITER);
			}
			if (key.Length > 0) {
				key.Remove(key.Length - 1, 1);
			}
			
			return key.ToString();
		}

		protected string GetDesignDataField(DesignData designData, string fieldName) {
			string fieldValue = null;
			if (designData != null) {
				// Reads a public field by name through reflection and turns its value into text;
				// the field must exist and hold a non-null value.
				fieldValue = designData.GetType().GetField(fieldName).GetValue(designData).ToString();
			}
			return fieldValue;
		}
		
		private void BeginLoad(string rowKey, CBLoaded cbLoaded, params object[] args) {
			if (!_counter.ContainsKey(rowKey)) {
				Log.Error("key{0} not exist", rowKey);
				return;
			}
			
			LoadAssetHandle handle = new LoadAssetHandle(rowKey, cbLoaded, args);
			OnLoad(handle);
		}
		
		protected void UnloadPrev(string rowKey) {
			// 预加载模式下不释放
			if (_preloading)
				return;

			// 不存在
			if (_layoutSeq.Count == 0)
				return;
			
			// Only the oldest remaining entry is released, and only when it is not the key being
			// loaded. With ["3","5"], loading "5" unloads "3", while loading "3" changes nothing.
			if (_layoutSeq[0] != rowKey) {
				rowKey = _layoutSeq[0];
				_layoutSeq.RemoveAt(0);
				Unload(rowKey);
			}
		}
		
		private void Unload(string rowKey) {
			if (!_counter.ContainsKey(rowKey)) {
				Log.Error("{0} not exist", rowKey);
				return;
			}
			
			// Only the last release of a key calls OnUnload and removes the key, after which
			// BeginLoad rejects that key.
			_counter[rowKey] = _counter[rowKey] - 1;
			if (_counter[rowKey] > 0)
				return;
			
			OnUnload(rowKey);
			_counter.Remove(rowKey);
		}
	}
}
