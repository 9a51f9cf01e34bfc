/*
 * Builds and caches character models for [charID, clothID] rows. All rows with the same body model
 * name share one built AvgCharCtrl. OnInit checks each row and registers a ModelInfo, keyed by
 * body model, that counts the rows using it. OnLoad queues handles on that ModelInfo and runs at
 * most one CharBuilder build at a time per model. PostCbBuild stores and hides the result, then
 * answers every queued handle.
 */
using System.Collections.Generic;
using UnityEngine;
using TitanUtil;
using Game.Core;
using Game.Core.Model.Character;
using Game.Form.Row;
using Game.Form.Table;

namespace Game.Avg.Assets {
	public class AssetsChar : AssetsBase {
		private class AssetCharInfo {
			public int charID;
			public int clothID;
			public string modelBody;
			public string modelBodySkin;
			public CharacterDesignData charData;
			public ClothDesignData clothData;
		}
		
		//
		// 角色模型无衣服信息
		//
		private class ModelInfo {
			public string modelName;
			public string modelBody;
			public string modelFace;
			public string modelHair;
			public AvgCharCtrl avgCharCtrl;
			public bool isLoading;
			public int count;
			public List<LoadAssetHandle> loadingHandles = new List<LoadAssetHandle>();
		}
		
		private Dictionary<string, AssetCharInfo> _pool = new Dictionary<string, AssetCharInfo>();
		private Dictionary<string, ModelInfo> _modelInfo = new Dictionary<string, ModelInfo>();
		/// <summary>
		/// Per-character animator controllers from the list constructor. When one exists and editor
		/// preview is off, it is attached after the build.
		/// </summary>
		private Dictionary<int, RuntimeAnimatorController> _aniCtrller = new Dictionary<int, RuntimeAnimatorController>();
		private Dictionary<int, string[]> _aniClips = new Dictionary<int, string[]>();
		private bool _isEditorPreview;
		
		public AssetsChar(int[] ids, IDesignTableBase tbl, string nameField, params object[] args) : base (ids, tbl, nameField, args) {
		}
		
		public AssetsChar(List<int[]> list, IDesignTableBase[] tbls, string[] nameFields, params object[] args) : base (list, tbls, nameFields, args) {
			// Expects args in the order: animator controller map, clip-name map, editor preview
			// flag.
			_aniCtrller = args[0] as Dictionary<int, RuntimeAnimatorController>;
			_aniClips = args[1] as Dictionary<int, string[]>;
			_isEditorPreview = (bool) args[2];
		}
		
		protected override bool OnInit(string rowKey, int[] row, IDesignTableBase[] tbls, string[] nameFields) {
			int charID = row[0];
			int clothID = row[1];

			if (charID == 0)
				return false;
			
			CharacterDesignTable charTbl = tbls[0] as CharacterDesignTable;
			ClothDesignTable clothTbl = tbls[1] as ClothDesignTable;

			AssetCharInfo info = new AssetCharInfo();
			info.charID = charID;
			info.clothID = clothID;
			info.charData = charTbl.GetDesignData(charID);
			if (clothID > 0) {
				info.clothData = clothTbl.GetDesignData(clothID);
			}
			
			// Rows with no character entry or no model name are rejected, so their keys get no
			// counter entry.
			if (info.charData == null || string.IsNullOrEmpty(info.charData.avgModelName))
				return false;
			
			// A cloth that belongs to another character is ignored, and the row falls back to the
			// bare body.
			if (info.clothData != null && info.clothData.charID != charID)
				info.clothData = null;
			
			// unity browser raw model
			if (info.clothData == null) {
				// For a character model "m" with no cloth, the body key is "m_00000_body", the
				// same base part that every build adds.
				info.modelBody = string.Format("{0}_00000_body", info.charData.avgModelName);
			} else {
				info.modelBody = info.clothData.model;
				info.modelBodySkin = info.clothData.cloth;
			}
			
			_pool.Add(rowKey, info);

			// cache key那些是尚未被缓存需要构建的
			if (!_modelInfo.ContainsKey(info.modelBody)) {
				ModelInfo cacheInfo = new ModelInfo() {
					modelName = info.charData.avgModelName,
					modelFace = info.charData.avgFace,
					modelHair = info.charData.avgHair,
				};
				if (info.clothData != null) {
					cacheInfo.modelBody = info.modelBody;
				}
				_modelInfo.Add(info.modelBody, cacheInfo);
			}
			// Counts the rows that use this model; OnUnload destroys the shared controller when
			// this count reaches zero.
			_modelInfo[info.modelBody].count = _modelInfo[info.modelBody].count + 1;
			
			return true;
		}

		protected override void OnLoad(LoadAssetHandle handle) {
			string rowKey = handle.rowKey;

			// info
			AssetCharInfo info = _pool[rowKey];
			ModelInfo cacheInfo = _modelInfo[info.modelBody];
			
			// has other asset handle is loading
			if (cacheInfo.isLoading) {
				cacheInfo.loadingHandles.Add(handle);
				return;

			// has loaded
			} else if (!cacheInfo.isLoading && cacheInfo.avgCharCtrl != null) {
				// The model is already built, so the handle is queued and answered at once through
				// PostCbBuild, which reuses the stored controller.
				cacheInfo.loadingHandles.Add(handle);
				PostCbBuild(cacheInfo.avgCharCtrl, rowKey);
				return;
			}
			
			// begin
			cacheInfo.isLoading = true;
			cacheInfo.loadingHandles.Add(handle);
			
			// build
			CharBuilder builder = new CharBuilder(CharType.Avg, cacheInfo.modelName);
			builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", cacheInfo.modelName));
			
			if (!string.IsNullOrEmpty(cacheInfo.modelBody)) {
				builder.AddPartToBuild(CharPartType.Body, cacheInfo.modelBody);
			}
			
			if (!string.IsNullOrEmpty(cacheInfo.modelHair)) {
				builder.AddPartToBuild(CharPartType.Hair, cacheInfo.modelHair);
			}
			if (!string.IsNullOrEmpty(cacheInfo.modelFace)) {
				builder.AddPartToBuild(CharPartType.Face, cacheInfo.modelFace);
			}
			
			// The default "{model}_controller_00" is requested only when no supplied controller
			// will be attached after the build.
			if (_isEditorPreview || !_aniCtrller.ContainsKey(info.charID)) {
				builder.SetAnimCtrller(string.Format("{0}_controller_00", cacheInfo.modelName));
			}
			if (_aniClips.ContainsKey(info.charID) && _aniClips[info.charID] != null) {
				builder.SetAnimClips(_aniClips[info.charID]);
			}
			// The row key is the build argument, and every row that shares the model receives the
			// same result.
			builder.Build(CbBuild, rowKey);
		}

		protected override void OnUnload(string rowKey) {
			AssetCharInfo info = _pool[rowKey];
			ModelInfo cacheInfo = _modelInfo[info.modelBody];
			
			if (cacheInfo.avgCharCtrl != null) {
				cacheInfo.count--;
				if (cacheInfo.count == 0) {
					cacheInfo.avgCharCtrl.Destroy();
					cacheInfo.avgCharCtrl = null;
				}
			}
			_modelInfo[info.modelBody] = cacheInfo;
		}
		
		protected override object OnGetAsset(string rowKey) {
			AvgCharCtrl charCtrl = null;
			
			// try find full row key like [CharID]_[clothID]
			AssetCharInfo info = null;
			if (_pool.ContainsKey(rowKey)) {
				info = _pool[rowKey];
			}

			// try find base row key like [CharID]_0
			if (info == null) {
				// Falls back to the character's bare-body row, so "12_34" becomes "12_0";
				// AssetsMgr adds a row of that form for the player.
				string baseRowKey = GetBaseRowKey(rowKey);
				if (_pool.ContainsKey(baseRowKey)) {
					info = _pool[baseRowKey];
				}
			}

			// get state and alter clothes
			if (info != null) {
				charCtrl = _modelInfo[info.modelBody].avgCharCtrl;
				if (charCtrl != null) {
					// All clothes on one body share a controller, so the requested row's skin is
					// applied on every fetch. The skin is null for a bare-body row.
					charCtrl.AlterClothes(info.modelBodySkin);
				}
			}
			
			return charCtrl;
		}
		
		private string GetBaseRowKey(string rowKey) {
			// Keeps everything up to and including the last delimiter; a key that has no delimiter
			// becomes "0".
			string baseKey = rowKey.Substring(0, rowKey.LastIndexOf(POOL_KEY_DELIMITER) + 1);
			return baseKey + "0";
		}
		
		private void CbBuild(CharCtrl charCtrl, CharException charException, params object[] args) {
			string rowKey = args[0].ToString();
			
			AssetCharInfo info = _pool[rowKey];
			AvgCharCtrl avgCharCtrl = null;
			
			if (charCtrl == null) {
				if (charException != null)
					Log.Error(charException.ToString());
			} else {
				// force continue last animation
				if (!_isEditorPreview && _aniCtrller.ContainsKey(info.charID)) {
					charCtrl.AnimCtrllerClipsOverridability = true;
					charCtrl.AttachAnimCtrller(_aniCtrller[info.charID]);
				}
				avgCharCtrl = new AvgCharCtrl(charCtrl, info.charData);
			}

			// A failed build still reaches this call with null, so waiting handles are answered
			// and isLoading is cleared.
			PostCbBuild(avgCharCtrl, rowKey);
		}
		
		private void PostCbBuild(AvgCharCtrl avgCharCtrl, string rowKey) {
			AssetCharInfo info = _pool[rowKey];
			ModelInfo cacheInfo = _modelInfo[info.modelBody];
			
			if (avgCharCtrl != null) {
				// 将char Object设置为未激活状态
				avgCharCtrl.SetActive(false);
			}
			
			cacheInfo.avgCharCtrl = avgCharCtrl;
			
			for (int i = 0; i < cacheInfo.loadingHandles.Count; i++) {
				cacheInfo.loadingHandles[i].Callback(avgCharCtrl);
			}
			cacheInfo.loadingHandles.Clear();
			cacheInfo.isLoading = false;
			_modelInfo[info.modelBody] = cacheInfo;
		}
	}
}
