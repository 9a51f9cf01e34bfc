/*
 * Caches item icons. An item id is accepted only when the named field of its item row parses as an
 * integer icon id that the icon table can look up.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Core;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;

namespace Game.Avg.Assets {
	public class AssetsItemIcon : AssetsSprite {
		public AssetsItemIcon(int[] ids, IDesignTableBase tbl, string nameField, params object[] args) : base (ids, tbl, nameField, AssetsSpriteType.Icon) {
			// Overrides the sprite base setting so that PreLoad runs and, when no UISprite is
			// given, only preloads the icon atlas.
			_preloadable = true;
		}
		
		public AssetsItemIcon(List<int[]> list, IDesignTableBase[] tbls, string[] nameFields, params object[] args) : base (list, tbls, nameFields, AssetsSpriteType.Icon) {
			_preloadable = true;
		}
		
		protected override bool OnInit(string rowKey, int id, IDesignTableBase tbl, string nameField) {
			if (id == 0)
				return false;
			
			IconDesignTable iconTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>();
			if (iconTbl == null)
				return false;
			
			DesignData itemDesignData = tbl.GetBaseDesignData(id);
			if (itemDesignData == null)
				return false;
			
			int iconId = 0;
			string fieldValue = GetDesignDataField(itemDesignData, nameField);
			if (!int.TryParse(fieldValue, out iconId))
				return false;
			
			AssetSpriteInfo info = new AssetSpriteInfo();
			// The entry stays keyed by item id but holds the icon id, so GetDesignData(itemId)
			// returns the icon row.
			info.id = iconId;
			info.designData = iconTbl.GetBaseDesignData(iconId);
			
			_pool.Add(rowKey, info);
			return true;
		}
	}
}
