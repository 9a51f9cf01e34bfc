/*
 * Creates one asset cache per kind in the play data and runs their preloading as a single job.
 * PreLoad adds up the distinct-key counts of the preloadable caches and listens to each cache's
 * LOAD_PROGRESS. OnAssetsLoadProgress turns every such event into PRELOAD_PROGRESS, and after the
 * last one it sends PRELOAD_COMPLETE. Dispose releases every cache, backgrounds included.
 */
using UnityEngine;
using Game.Core;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Model.Character;
using Game.Core.Form;
using Game.Core.Event;
using Game.Avg.Event;
using Game.Form.Row;
using Game.Form.Table;
using AudioType = Game.Core.Audio.AudioType;

namespace Game.Avg.Assets {
	public class AssetsMgr {
		private int _assetCount;
		private int _assetLoadedCount;
		private AssetsBase[] _preloadList;
		private AssetsBase[] _assetList;
		
		public AssetsMgr(AvgPlayData avgInfo, bool isEditorPreview) {
			// desgin table
			DesignTableManager dtMgr = SingletonBase<DesignTableManager>.Instance;
			PreloadData preloadData = avgInfo.GetPreloadData();
			
			// assets bg
			Bg = new AssetsSprite(
				preloadData.backgrounds, 
				dtMgr.GetDesignTable<BackgroundDesignTable>(),
				null, 
				AssetsSprite.AssetsSpriteType.Bg);
			
			// assets character
			// base row to build up character with nude body
			// from characters list, find those already dress up
			Game.Play.CommonInfo.PlayerCommonInfo dbPlayer = SingletonBase<Game.Play.Player>.Instance.PlayerCommonInfo;
			// Adds the player's bare-body row, so AssetsChar's base-key fallback finds a
			// controller for any outfit, and then adds the row for the current outfit.
			preloadData.chars.Add(new int[]{dbPlayer.CharId, 0});
			preloadData.chars.Add(new int[]{dbPlayer.CharId, dbPlayer.ClothesId});
			Char = new AssetsChar(
				preloadData.chars, 
				new IDesignTableBase[]{
					dtMgr.GetDesignTable<CharacterDesignTable>(),
					dtMgr.GetDesignTable<ClothDesignTable>()},
				null,
				preloadData.charAniCtrller,
				preloadData.charAniClips,
				isEditorPreview);
			
			// assets music
			Music = new AssetsAudio(
				preloadData.music, 
				dtMgr.GetDesignTable<BgmDesignTable>(), 
				"bgm", 
				AudioType.Bgm);
			
			// assets voice
			Voice = new AssetsAudio(
				preloadData.voices, 
				dtMgr.GetDesignTable<VoiceDesignTable>(), 
				"voice", 
				AudioType.Voice);
			
			// assets sound
			Sound = new AssetsAudio(
				preloadData.sounds, 
				dtMgr.GetDesignTable<SfxDesignTable>(),
				"fileName", 
				AudioType.Sfx);
			
			// assets item icon
			Item = new AssetsItemIcon(
				preloadData.items, 
				dtMgr.GetDesignTable<ItemDesignTable>(),
				"icon");
			
			// Backgrounds are left out because their cache sets _preloadable to false, so its
			// PreLoad would do nothing.
			_preloadList = new AssetsBase[] {
				Char,
				Music,
				Voice,
				Sound,
				Item
			};
			
			_assetList = new AssetsBase[] {
				Bg,
				Char,
				Music,
				Voice,
				Sound,
				Item
			};
		}
		
		public EventDispatcher<AssetsMgrEvent> Event = new EventDispatcher<AssetsMgrEvent>();
		
		public AssetsSprite Bg { get; private set; }
		public AssetsChar Char { get; private set; }
		public AssetsAudio Music { get; private set; }
		public AssetsAudio Voice { get; private set; }
		public AssetsAudio Sound { get; private set; }
		public AssetsItemIcon Item { get; private set; }
		
		public float PreLoadProgress {
			get {
				// With nothing to count, progress reads as complete. The counters are reset after
				// completion, so progress also reads 1 then.
				if (_assetCount == 0)
					return 1;
				
				return (float)_assetLoadedCount / (float)_assetCount;
			}
		}

		public void Dispose() {
			for (int i = 0; i < _assetList.Length; i++) {
				if (_assetList[i] == null)
					continue;
				
				_assetList[i].UnloadAll();
			}
		}
		
		public void PreLoad() {
			for (int i = 0; i < _preloadList.Length; i++) {
				if (_preloadList[i] == null)
					continue;

				int count = _preloadList[i].GetCount();
				if (count == 0) {
					continue;
				}
				
				_assetCount += _preloadList[i].GetCount();
				// Listeners are attached before any PreLoad starts, so completions that call back
				// at once are still counted.
				_preloadList[i].Event.AddListener(AssetsBaseEvent.LOAD_PROGRESS, OnAssetsLoadProgress);
			}
			
			// maybe no other assets need preload
			if (_assetCount == 0) {
				OnAssetsLoadProgress(null);
				return;
			}

			for (int i = 0; i < _preloadList.Length; i++) {
				if (_preloadList[i] == null)
					continue;

				_preloadList[i].PreLoad();
			}
		}
		
		private void OnAssetsLoadProgress(AssetsBaseEvent evt) {
			_assetLoadedCount++;
			Event.Dispatch(AssetsMgrEvent.PRELOAD_PROGRESS, new AssetsMgrEvent());
			
			// For example, a character cache with 3 keys and music with 2 give a total of 5, and
			// the fifth event passes this check.
			if (_assetLoadedCount < _assetCount)
				return;
			
			for (int i = 0; i < _preloadList.Length; i++) {
				if (_preloadList[i] == null)
					continue;

				_preloadList[i].Event.RemoveListener(AssetsBaseEvent.LOAD_PROGRESS, OnAssetsLoadProgress);
			}
			// Resetting lets a later PreLoad start from zero.
			_assetCount = 0;
			_assetLoadedCount = 0;
			
			Event.Dispatch(AssetsMgrEvent.PRELOAD_COMPLETE, new AssetsMgrEvent());
		}
	}
}
