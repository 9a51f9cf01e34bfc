/*
 * Loads and caches one AudioCtrl per table row, for the AudioType given as the first extra
 * constructor argument. OnInit reads each row's clip name from the named design field. OnLoad
 * either reuses a controller that is already built or builds one through AudioBuilder. Both paths
 * end in CbBuild, which releases the previous row through UnloadPrev, stores the controller and
 * answers the caller's handle.
 */
using UnityEngine;
using System.Collections.Generic;
using TitanUtil;
using Game.Core;
using Game.Core.Audio;
using Game.Core.Form;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using AudioType = Game.Core.Audio.AudioType;

namespace Game.Avg.Assets {
	public class AssetsAudio : AssetsBase {
		class AssetAudioInfo {
			public int id;
			public string assetName;
			public DesignData designData;
			public AudioCtrl audioCtrl;
		}
		
		private Dictionary<string, AssetAudioInfo> _pool = new Dictionary<string, AssetAudioInfo>();
		
		public AssetsAudio(int[] ids, IDesignTableBase tbl, string nameField, params object[] args) : base (ids, tbl, nameField, args) {
		}
		
		public AssetsAudio(List<int[]> list, IDesignTableBase[] tbls, string[] nameFields, params object[] args) : base (list, tbls, nameFields, args) {
		}

		protected override bool OnInit(string rowKey, int id, IDesignTableBase tbl, string nameField) {
			if (id == 0)
				return false;
			
			AssetAudioInfo info = new AssetAudioInfo();
			info.id = id;
			info.designData = tbl.GetBaseDesignData(id);
			if (info.designData != null && !string.IsNullOrEmpty(nameField)) {
				info.assetName = GetDesignDataField(info.designData, nameField);
			}
			
			_pool.Add(rowKey, info);
			return true;
		}
		
		protected override void OnLoad(LoadAssetHandle handle) {
			string rowKey = handle.rowKey;
			
			// info
			if (_pool[rowKey].audioCtrl != null) {
				CbBuild(_pool[rowKey].audioCtrl, null, handle);
				return;
			}
			
			// args
			if (_initParams.Length < 1) {
				Log.Error("Expect get args: [AudioType], but get {0}", _initParams.Length);
				return;
			}
			// The cast requires the first constructor argument to be a boxed AudioType.
			AudioType aType = (AudioType)_initParams[0];

			// build
			AudioBuilder builder = new AudioBuilder(aType);
			builder.AddClipToBuild(_pool[rowKey].assetName);
			// The handle is passed as the build argument so that CbBuild can get back the row key
			// and the caller's callback.
			builder.Build(CbBuild, handle);
		}

		protected override void OnUnload(string rowKey) {
			if (_pool[rowKey].audioCtrl != null) {
				_pool[rowKey].audioCtrl.Destroy();
			}
		}

		protected override object OnGetAsset(string rowKey) {
			object obj = null;
			if (_pool.ContainsKey(rowKey)) {
				obj = _pool[rowKey].audioCtrl;
			}
			return obj;
		}
		
		public string GetClipName(int id) {
			string rowKey = GetRowKey(id);
			string assetName = null;
			if (_pool.ContainsKey(rowKey)) {
				assetName = _pool[rowKey].assetName;
			}
			return assetName;
		}
		
		private void CbBuild(AudioCtrl audioCtrl, AudioException audioException, params object[] args) {
			LoadAssetHandle handle = args[0] as LoadAssetHandle;
			string rowKey = handle.rowKey;

			UnloadPrev(rowKey);
			
			if (audioCtrl == null && audioException != null) {
				Log.Error(audioException.ToString());
			}
			
			// The controller is stored even when it is null after a failed build, so GetAsset then
			// returns null for this row.
			_pool[rowKey].audioCtrl = audioCtrl;
			
			handle.Callback(audioCtrl);
		}
	}
}
