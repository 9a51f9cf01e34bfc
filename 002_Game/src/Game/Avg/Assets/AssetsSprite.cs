/*
 * Attaches background or icon atlases to UISprite objects by design table id. One AssignAtlasCtrl
 * is kept per row so the atlas can be deleted on unload. The sprite kind comes from the first
 * extra constructor argument, and each load first releases the previously shown row through
 * UnloadPrev.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Core;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Gui.Component;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;

namespace Game.Avg.Assets {
	//
	// UISprite
	//
	public class AssetsSprite : AssetsBase {
		public enum AssetsSpriteType {
			Bg,
			Icon,
		}
		
		protected class AssetSpriteInfo {
			public int id;
			public DesignData designData;
			public AssignAtlasCtrl atlasCtrl;
		}
		
		protected Dictionary<string, AssetSpriteInfo> _pool = new Dictionary<string, AssetSpriteInfo>();
		protected AssetsSpriteType _type = AssetsSpriteType.Icon;
		
		public AssetsSprite(int[] ids, IDesignTableBase tbl, string nameField, params object[] args) : base (ids, tbl, nameField, args) {
			_preloadable = false;
			_type = (AssetsSpriteType) _initParams[0];
		}
		
		public AssetsSprite(List<int[]> list, IDesignTableBase[] tbls, string[] nameFields, params object[] args) : base (list, tbls, nameFields, args) {
			_preloadable = false;
			_type = (AssetsSpriteType) _initParams[0];
		}
		
		protected override bool OnInit(string rowKey, int id, IDesignTableBase tbl, string nameField) {
			if (id == 0) {
				return false;
			}
			AssetSpriteInfo info = new AssetSpriteInfo();
			info.id = id;
			info.designData = tbl.GetBaseDesignData(id);
			
			_pool.Add(rowKey, info);
			return true;
		}

		protected override void OnLoad(LoadAssetHandle handle) {
			string rowKey = handle.rowKey;
			
			// using UISprite.atlasCtrl
			UISprite uiSprite = null;
			// The target UISprite, if there is one, is the first argument passed to Load.
			if (handle.args != null && handle.args.Length > 0) {
				uiSprite = handle.args[0] as UISprite;
			}

			// only one available
			UnloadPrev(rowKey);
			
			// build
			int rcgId = _pool[rowKey].id;
			// The caller's callback gets null as the asset, because the atlas is applied to the
			// sprite directly.
			AssignAtlasCtrl.CompleteCallback cbLoaded = delegate(bool success, object[] args) {
				handle.Callback(null);
			};
			
			// when usage like preload, should not attach this to a ugui obj
			if (_preloadable && uiSprite == null) {
				if (_type == AssetsSpriteType.Bg) {
					AssignAtlasCtrl.PreloadBgAtlasById(rcgId, cbLoaded);
				} else {
					AssignAtlasCtrl.PreloadIconAtlasById(rcgId, cbLoaded);
				}
			} else {
				AssignAtlasCtrl atlasCtrl = uiSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
				if (_type == AssetsSpriteType.Bg) {
					atlasCtrl.SetBgAtlasById(rcgId, cbLoaded);
				} else {
					atlasCtrl.SetIconAtlasById(rcgId, cbLoaded);
				}
				// Kept so that OnUnload can delete the atlas when this row's count reaches zero.
				_pool[rowKey].atlasCtrl = atlasCtrl;
			}
			// Completion callbacks that run after this line receive null args.
			handle.args = null;
		}

		protected override void OnUnload(string rowKey) {
			if (_pool[rowKey].atlasCtrl != null) {
				_pool[rowKey].atlasCtrl.EnforceDeleteAtlas();
			}
		}
		
		public DesignData GetDesignData(int id) {
			string rowKey = GetRowKey(id);
			DesignData designData = null;
			if (_pool.ContainsKey(rowKey)) {
				designData = _pool[rowKey].designData;
			}
			return designData;
		}
	}
}
