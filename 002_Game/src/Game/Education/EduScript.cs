/*
 * Plays a scripted scene: a main person and any other persons step through per-result frame lists
 * from EduSceneData, moving between named scene points while held items, mounts, effects and
 * sounds are attached and timed. SetEduSceneData unloads everything and starts a TaskAggregator
 * preload of the scene prefab, characters, items, mounts, effects and sounds. Each build callback
 * bumps a per-type counter in PreloadData and finishes its task once that type is complete, and
 * the aggregate completion calls DoAction. Playback needs both a finished preload and a result
 * from SetPlay, which must follow SetEduSceneData because unloading resets the result to None.
 * Update then advances each person's 0-to-1 ShowTime and calls DoPlayNext for the next frame; when
 * the main person runs out of frames, playback stops and PLAY_COMPLETE is dispatched. Preloaded
 * prototypes are cloned for each play into _cloneCtrls and an effect pool, and UnloadCloneAssets
 * destroys those clones between plays.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Asset;
using Game.Core.Model.Character;
using Game.Core.Model.Item;
using Game.Core.Fx;
using Game.Core.Common;
using Game.Core.Audio;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play;
using Game.Education.Event;
using TitanUtil;

namespace Game.Education
{
	public class EduScript : MonoBehaviour {
		private EventDispatcher<EduScriptEvent> _event;
		/// <summary>
		/// Created lazily on first read, so reading Event after OnDestroy has nulled it yields a
		/// new, empty dispatcher.
		/// </summary>
		public EventDispatcher<EduScriptEvent> Event {
			get {
				if (_event == null) _event = new EventDispatcher<EduScriptEvent>();
				return _event;
			}
			private set {
				_event = value;
			}
		}

		private Player _player;
		/// <summary>
		/// Write-only; while it is null the script counts as an editor preview and builds the main
		/// person from character and clothes IDs of 0.
		/// </summary>
		public Player Player {
			set { _player = value; }
		}

		private EduSceneData _eduSceneData;

		private GameObject		_eduScene;
		private SceneRenderSettingConfig _sceneRenderConfig;
		private PersonInfo		_mainPerson;
		private PersonInfo[]	_otherPersons;
		/// <summary>
		/// Holds the main person's result; None means nothing is requested and keeps Ready false.
		/// </summary>
		private ResultState		_resultState = ResultState.None;

		/// <summary>
		/// Cache of scene point lookups keyed by the formatted path, including paths that were not
		/// found.
		/// </summary>
		private Dictionary<string, Transform>	_pointLookup = new Dictionary<string, Transform>();

		/// <summary>
		/// Prototypes built during preload, keyed by item name, mount name, effect name and sound
		/// ID; playback works on clones of them.
		/// </summary>
		private Dictionary<string, ItemCtrl>	_itemCtrls = new Dictionary<string, ItemCtrl>();
		private Dictionary<string, CharCtrl>	_mountCtrls = new Dictionary<string, CharCtrl>();
		private Dictionary<string, FxCtrl>		_fxCtrls = new Dictionary<string, FxCtrl>();
		private Dictionary<int, AudioInfo>		_sfxCtrls = new Dictionary<int, AudioInfo>();
		/// <summary>
		/// Per-play clones of held items, mounts and sounds, destroyed by UnloadCloneAssets.
		/// </summary>
		private List<CtrlBase>					_cloneCtrls = new List<CtrlBase>();
		/// <summary>
		/// Effects scheduled by the current frames, each with its own start and end time; entries
		/// are removed once their end time passes.
		/// </summary>
		private List<FxPlayInfo>				_serveFxPlayInfo = new List<FxPlayInfo>();
		/// <summary>
		/// Pool of effect clones that finished playing, keyed by effect name, reused by FxActive
		/// before it clones a new one.
		/// </summary>
		private Dictionary<string, List<FxCtrl>> _reserveFxCtrls = new Dictionary<string, List<FxCtrl>>();
		/// <summary>
		/// Null until StartPreload; its counters drive IsPreLoadDone.
		/// </summary>
		private PreloadData						_preloadData;

		private bool				_isPlaying = false;
		/// <summary>
		/// Multiplies Time.deltaTime for frame progress and effect timers, and is pushed to
		/// animators; DoStop sets it back to 1.
		/// </summary>
		private float				_playSpeed = 1.0f;

		/// <summary>
		/// True once the per-type counters sum to NumToLoad; failed character, item, mount, effect
		/// and sound builds are counted too.
		/// </summary>
		public bool IsPreLoadDone {
			get {
				if (_preloadData == null) return false;
				return _preloadData.NumLoaded == _preloadData.NumToLoad;
			}
		}
		
		private bool IsEditorPreview {
			get { return _player == null; }
		}

		/// <summary>
		/// Guard used by Update, DoAction, DoPlayNext and DoSkip: a result must be set, scene data
		/// present and every preload counted.
		/// </summary>
		private bool Ready {
			get {
				if (MainPersonResult == ResultState.None || 
					_eduSceneData == null || 
					IsPreLoadDone == false) return false;
				return true;
			}
		}

		private ResultState MainPersonResult {
			get { return _resultState; }
		}

		/// <summary>
		/// The other persons play the opposite outcome: None stays None, Failure maps to Success,
		/// and any other result, such as Success or GreatSuccess, maps to Failure.
		/// </summary>
		private ResultState OtherPersonResult {
			get {
				if (_resultState == ResultState.None) return _resultState;
				if (_resultState == ResultState.Failure) return ResultState.Success;
				return ResultState.Failure;
			}
		}

		void Update() {
			if (Ready == false || _isPlaying == false) return;
			DoPlayUpdate();
		}

		/// <summary>
		/// On re-enable, characters and mount prototypes go back hidden to this object's origin and
		/// per-play clones are destroyed; the scene's render settings are then applied again.
		/// </summary>
		void OnEnable() {
			ResetAssets();
			SetSceneRender();
		}

		/// <summary>
		/// Destroys all loaded assets, then drops the event dispatcher and the player reference.
		/// </summary>
		void OnDestroy() {
			UnloadAssets();
			Event = null;
			Player = null;
		}

		/// <summary>
		/// Picks a preloaded controller from the scene data by base name; for "sdx" a Male gender
		/// gets sdxbAniCtrller and any other gender gets sdxAniCtrller. Unknown names or missing
		/// scene data give null, which makes CreateCharBuilder load a controller by name instead.
		/// </summary>
		private RuntimeAnimatorController GetAnimCtrller(string baseName, int gender = 1) {
			RuntimeAnimatorController animCtrller = null;
			if (_eduSceneData) {
				switch(baseName) {
				case "sdx":
					if(gender != (int)CharGender.Male) animCtrller = _eduSceneData.sdxAniCtrller;
					else animCtrller = _eduSceneData.sdxbAniCtrller;
					break;
				case "rdx":
					animCtrller = _eduSceneData.rdxAniCtrller;
					break;
				case "odx":
					animCtrller = _eduSceneData.odxAniCtrller;
					break;
				}
			}
			return animCtrller;
		}

		/// <summary>
		/// Returns an empty array rather than null, so SetAnimClips always receives an array.
		/// </summary>
		private string[] GetAnimClips(string baseName) {
			string[] animClips = null;
			if (_eduSceneData) {
				switch(baseName) {
				case "sdx":
					animClips = _eduSceneData.sdxAniClips;
					break;
				case "rdx":
					animClips = _eduSceneData.rdxAniClips;
					break;
				case "odx":
					animClips = _eduSceneData.odxAniClips;
					break;
				}
			}
			return animClips == null ? new string[0] : animClips;
		}

		/// <summary>
		/// For example "sdx" gives "sdx_controller_00".
		/// </summary>
		private string GetAnimCtrllerName(string baseName) {
			return string.Format("{0}_controller_00", baseName);
		}
		
		/// <summary>
		/// For example "rdx" gives "rdx_00000_body".
		/// </summary>
		private string GetCharBaseModel(string baseName) {
			return string.Format("{0}_00000_body", baseName);
		}

		/// <summary>
		/// Parts and gender chosen for an "sdx" character; a null or empty Body, Hair or Face is
		/// skipped by CreateCharBuilder.
		/// </summary>
		private class CharSdxData {
			public int Gender;
			public string Body;
			public string Hair;
			public string Face;
			public bool IsDefaultClothes;

			#region Override
			public override string ToString ()
			{
				return string.Format ("Gender:{0}, Body:{1}, Hair:{2}, Face:{3}, IsDefaultClothes:{4}", Gender, Body, Hair, Face, IsDefaultClothes);
			}
			#endregion
		}

		/// <summary>
		/// Resolves character and clothes IDs into parts. An unknown character ID falls back to
		/// CharacterIdDefine.Ala, and a clothes ID of 0 or one missing from the cloth table falls
		/// back to the cloth referenced by the character's avgdefaultClothes item. Needs
		/// _eduSceneData, because the scene's design row is looked up by its SceneName.
		/// </summary>
		private CharSdxData GetCharSdxData(int charID, int clothesID) {
			CharacterDesignTable	characterTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
			ClothDesignTable		clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
			EduSceneDesignTable		eduSceneTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<EduSceneDesignTable>();
			if (!characterTable.IsIDExist (charID)) charID = (int)Game.Common.CharacterIdDefine.Ala;
			CharacterDesignData	characterData = characterTable.GetDesignData(charID);
			EduSceneDesignData	eduSceneData = eduSceneTable.GetDesignData(this._eduSceneData.SceneName);
			ItemDesignTable itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
			ItemDesignData itemData = itemTable.GetDesignData (characterData.avgdefaultClothes);
			if (!clothTable.IsIDExist (clothesID) || clothesID == 0) clothesID = itemData.foreignId;
			ClothDesignData		clothData = clothTable.GetDesignData(clothesID);
			
			CharSdxData	result = new CharSdxData();
			result.Gender = characterData.gender;
			// Default clothes leave Body null so the scene's body for the gender is used below;
			// hair and face still come from the cloth row.
			result.IsDefaultClothes = (clothesID == itemData.foreignId);
			result.Body = result.IsDefaultClothes ? null : clothData.sdModel;
			result.Hair = clothData == null ? null : clothData.sdHair;
			result.Face = clothData == null ? null : clothData.sdFace;

			// if not use default `itemID`, use scene's design to get the sdModel.
			if(string.IsNullOrEmpty(result.Body) && eduSceneData != null) {
				// Female, Male and Sui pick body1, body2 and body3; any other gender leaves Body
				// empty.
				switch(result.Gender) {
					case (int)CharGender.Female:
						result.Body = eduSceneData.body1;
						break;
					case (int)CharGender.Male:
						result.Body = eduSceneData.body2;
						break;
					case (int)CharGender.Sui:
						result.Body = eduSceneData.body3;
						break;
				}
			}

			// editor preview and there is empty value
			if(IsEditorPreview && string.IsNullOrEmpty(result.Body)) result.Body = "sdx_clo01_body";
			return result;
		}

		/// <summary>
		/// Every character gets the base model part; body, hair and face are added only when named.
		/// A preloaded controller is attached later by the build callbacks, so the builder loads
		/// one by name only when none was found.
		/// </summary>
		private CharBuilder CreateCharBuilder(string baseName, string bodyName, string hairName, string faceName, RuntimeAnimatorController aniCtrller) {
			CharBuilder	charBuilder = new CharBuilder(CharType.Sdx, baseName);
			charBuilder.AddPartToBuild(CharPartType.Base, 	GetCharBaseModel(baseName));
			if(!string.IsNullOrEmpty(bodyName)) charBuilder.AddPartToBuild(CharPartType.Body, 	bodyName);
			if(!string.IsNullOrEmpty(hairName)) charBuilder.AddPartToBuild(CharPartType.Hair, 	hairName);
			if(!string.IsNullOrEmpty(faceName)) charBuilder.AddPartToBuild(CharPartType.Face, 	faceName);
			if(aniCtrller == null) charBuilder.SetAnimCtrller(GetAnimCtrllerName(baseName));
			charBuilder.SetAnimClips(GetAnimClips(baseName));
			charBuilder.SetBuilderOption(CharBuilderOption.Hiding);
			return charBuilder;
		}

		/// <summary>
		/// Pushes the settings only while this object is active and a loaded scene prefab carries a
		/// SceneRenderSettingConfig; LoadEduScene calls this again once the prefab arrives.
		/// </summary>
		private void SetSceneRender() {
			if (gameObject.activeInHierarchy && _sceneRenderConfig != null) {
				SingletonBase<SceneManager>.Instance.SetRanderSettingAndLightMap(_sceneRenderConfig);
			}
		}

		/// <summary>
		/// Runs once per scene data. PreloadData captures the name and ID lists and the total to
		/// load, and _otherPersons is sized to match so callbacks can fill slots by index. All
		/// seven load tasks then start together, and the aggregate callback tries DoAction, which
		/// plays only if SetPlay has already set a result.
		/// </summary>
		private void StartPreload() {
			if (_preloadData != null) return;
			_preloadData = new PreloadData(_eduSceneData);
			
			EduSceneData.PersonModel[] otherPersonData = _preloadData.otherPersonModels;
			_otherPersons = new PersonInfo[otherPersonData.Length];

			TaskAggregator preloadTasker = new TaskAggregator();
			preloadTasker.AddTaskToExecute (LoadEduScene, 0);
			preloadTasker.AddTaskToExecute (LoadMainPerson, 0);
			preloadTasker.AddTaskToExecute (LoadOtherPersons, 0);
			preloadTasker.AddTaskToExecute (LoadItem, 0);
			preloadTasker.AddTaskToExecute (LoadMount, 0);
			preloadTasker.AddTaskToExecute (LoadFx, 0);
			preloadTasker.AddTaskToExecute (LoadSfx, 0);
			preloadTasker.ExecuteAll (delegate (object[] args) {
				DoAction ();
			});
		}

		/// <summary>
		/// Destroys the scene instance, the characters, the prototypes and the per-play clones,
		/// then resets caches, result and scene data, which keeps Ready false until new data is
		/// loaded.
		/// </summary>
		private void UnloadAssets() {
			if (_eduScene != null) {
				Destroy (_eduScene);
				_eduScene = null;
			}
			if (_mainPerson != null && _mainPerson.Char != null) _mainPerson.Char.Destroy ();
			_mainPerson = null;
			if (_otherPersons != null) {
				for (int i = 0; i < _otherPersons.Length; i++) {
					if (_otherPersons [i] != null && _otherPersons [i].Char != null) _otherPersons [i].Char.Destroy ();
				}
				_otherPersons = null;
			}
			if (_itemCtrls.Count > 0) {
				foreach (string key in _itemCtrls.Keys) {
					_itemCtrls [key].Destroy ();
				}
			}
			_itemCtrls.Clear ();
			if (_mountCtrls.Count > 0) {
				foreach (string key in _mountCtrls.Keys) {
					_mountCtrls [key].Destroy ();
				}
			}
			_mountCtrls.Clear ();
			if (_fxCtrls.Count > 0) {
				foreach (string key in _fxCtrls.Keys) {
					_fxCtrls [key].Destroy ();
				}
			}
			_fxCtrls.Clear ();
			if (_sfxCtrls.Count > 0) {
				foreach (int key in _sfxCtrls.Keys) {
					_sfxCtrls [key].AudioCtrl.Destroy ();
				}
			}
			_sfxCtrls.Clear ();
			UnloadCloneAssets ();
			_sceneRenderConfig = null;
			_preloadData = null;
			_pointLookup.Clear ();
			_resultState = ResultState.None;
			_eduSceneData = null;
		}

		/// <summary>
		/// Destroys each clone not already being destroyed, moving it back under this object first;
		/// covers held items, mounts and sounds in _cloneCtrls, scheduled effects and pooled
		/// effects.
		/// </summary>
		private void UnloadCloneAssets() {
			if (_cloneCtrls.Count > 0) {
				for (int i = 0; i < _cloneCtrls.Count; i++) {
					if (_cloneCtrls[i].IsDestroying == false &&
					    _cloneCtrls[i].IsDestroyed == false) {
						_cloneCtrls[i].transform.parent = transform;
						_cloneCtrls[i].Destroy();
					}
				}
				_cloneCtrls.Clear();
			}

			// reset fx
			if(_serveFxPlayInfo.Count > 0) {
				for (int i = 0; i < _serveFxPlayInfo.Count; i++) {
					if(_serveFxPlayInfo[i].FxCtrl != null && 
					   _serveFxPlayInfo[i].FxCtrl.IsDestroying == false &&
					   _serveFxPlayInfo[i].FxCtrl.IsDestroyed == false) {
						_serveFxPlayInfo[i].FxCtrl.transform.parent = transform;
						_serveFxPlayInfo[i].FxCtrl.Destroy ();
					}
				}
			}

			_serveFxPlayInfo.Clear ();
			foreach (string key in _reserveFxCtrls.Keys) {
				for (int i = 0; i < _reserveFxCtrls [key].Count; i++) {
					if(_reserveFxCtrls[key][i].IsDestroying == false &&
					   _reserveFxCtrls[key][i].IsDestroyed == false) {
						_reserveFxCtrls[key][i].transform.parent = transform;
						_reserveFxCtrls[key][i].Destroy();
					}
				}
			}
			_reserveFxCtrls.Clear ();
		}

		/// <summary>
		/// Returns a character to a hidden state under this object at the origin with no rotation
		/// and unit scale, detached from any hardpoint such as a mount.
		/// </summary>
		private void ResetAssetsCharCtrl(CharCtrl charCtrl) {
			if(charCtrl == null) return;
			charCtrl.DetachFromAnyHp();
			charCtrl.transform.parent = transform;
			charCtrl.transform.position = Vector3.zero;
			charCtrl.transform.rotation = Quaternion.identity;
			charCtrl.transform.localScale = Vector3.one;
			charCtrl.gameObject.SetActive(false);
		}

		/// <summary>
		/// Keeps loaded characters and mount prototypes for reuse but hides them; only per-play
		/// clones are destroyed.
		/// </summary>
		private void ResetAssets() {
			if (_mainPerson != null && _mainPerson.Char != null) ResetAssetsCharCtrl(_mainPerson.Char);
			if (_otherPersons != null) {
				for(int i = 0; i < _otherPersons.Length; i++) {
					if (_otherPersons [i] != null && _otherPersons[i].Char != null) ResetAssetsCharCtrl(_otherPersons[i].Char);
				}
			}
			if (_mountCtrls.Count > 0) {
				foreach (string key in _mountCtrls.Keys) {
					ResetAssetsCharCtrl(_mountCtrls[key]);
				}
			}
			UnloadCloneAssets();
		}

		/// <summary>
		/// Loads the prefab named by PrefabFile, or by SceneName when PrefabFile is empty, from the
		/// EduDefine.Scene path. Only a successful load is counted and finishes the task; an asset
		/// error is only logged.
		/// </summary>
		private void LoadEduScene(TaskHandle handle, params object[] args) {
			if (_eduScene != null) {
				handle.Done();
				return;
			}
			string prefabName = _eduSceneData.SceneName;
			if(string.IsNullOrEmpty(_eduSceneData.PrefabFile) == false) prefabName = _eduSceneData.PrefabFile;
			string	path = string.Format(EduDefine.Scene, prefabName), 
			name = prefabName;
			AssetUri	assetUri = new AssetUri (path, name, TypeControl.Prefab);
			SingletonBase <AssetsManager>.Instance.GetObject(assetUri, delegate(AssetData assetData, AssetException assetException, object[] cbArgs) {
				if (assetException != null) {
					Log.Error (assetException.ToString());	
					return;
				}
				_eduScene = Instantiate(assetData.Asset) as GameObject;
				_eduScene.transform.parent = transform;
				_sceneRenderConfig = _eduScene.GetComponent<SceneRenderSettingConfig>();
				SetSceneRender();
				SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(assetData);
				SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(assetData);
				_preloadData[PreloadData.DataType.ScenePrefab]++;
				handle.Done();
			});
		}
		
		/// <summary>
		/// The main person is always built as an "sdx" character from the player's character and
		/// clothes IDs, or from 0 and 0 in editor preview.
		/// </summary>
		private void LoadMainPerson(TaskHandle handle, params object[] args) {
			CharSdxData	charInfo = GetCharSdxData(_player == null ? 0 : _player.PlayerCommonInfo.CharId, _player == null ? 0 : _player.PlayerCommonInfo.ClothesId);
			string baseName = "sdx";
			RuntimeAnimatorController aniCtrller = GetAnimCtrller(baseName, charInfo.Gender);
			CharBuilder	charBuilder = CreateCharBuilder(baseName, charInfo.Body, charInfo.Hair, charInfo.Face, aniCtrller);
			charBuilder.SetBuilderOption(CharBuilderOption.PreservePrototype);
			// The builder passes handle and aniCtrller back to CbLoadMainPerson as args[0] and
			// args[1].
			charBuilder.Build(CbLoadMainPerson, handle, aniCtrller);
		}

		/// <summary>
		/// Builds slot 0, the helper. With a player and an "sdx" model, the player's assist
		/// character and clothes drive the parts; otherwise the scene model's body, hair and face
		/// are used and Gender stays 0. Body and hair skins apply only when the outfit counts as
		/// default clothes, so an assist outfit keeps its own materials.
		/// </summary>
		private void LoadHelperPerson(TaskHandle handle, params object[] args) {
			EduSceneData.PersonModel[] otherPersonData = _preloadData.otherPersonModels;
			if(otherPersonData.Length == 0) {
				handle.Done();
				return;
			}
			EduSceneData.PersonModel modelData = otherPersonData[0];
			CharSdxData	charInfo = null;
			string bodySkin = string.Empty;
			string hairSkin = string.Empty;
			if(_player != null && modelData.baseName == "sdx") {
				charInfo = GetCharSdxData(_player.PlayerFriend.GetAssistChar(), _player.PlayerFriend.GetAssistClothes());
			}
			if(charInfo == null) {
				charInfo = new CharSdxData();
				charInfo.Body = modelData.body;
				charInfo.Hair = modelData.hair;
				charInfo.Face = modelData.face;
				charInfo.IsDefaultClothes = true;
			}
			if(charInfo.IsDefaultClothes) {
				bodySkin = modelData.bodySkin;
				hairSkin = modelData.hairSkin;
			}
			RuntimeAnimatorController aniCtrller = GetAnimCtrller(modelData.baseName, charInfo.Gender);
			CharBuilder	charBuilder = CreateCharBuilder(modelData.baseName, charInfo.Body, charInfo.Hair, charInfo.Face, aniCtrller);
			charBuilder.Build(CbLoadOtherPerson, handle, 0, bodySkin, hairSkin, aniCtrller);
		}

		/// <summary>
		/// Slot 0 goes through LoadHelperPerson and slots 1 onward use the scene's model data with
		/// the default gender of 1. All builds share one handle, which CbLoadOtherPerson finishes
		/// once the count reaches the number of models.
		/// </summary>
		private void LoadOtherPersons(TaskHandle handle, params object[] args) {
			EduSceneData.PersonModel[] otherPersonData = _preloadData.otherPersonModels;
			if(otherPersonData.Length == 0) {
				handle.Done();
				return;
			}
			LoadHelperPerson (handle, args);
			CharBuilder	charBuilder = null;
			for(int i = 1; i < otherPersonData.Length; i++) {
				EduSceneData.PersonModel modelData = otherPersonData[i];
				RuntimeAnimatorController aniCtrller = GetAnimCtrller(modelData.baseName);
				charBuilder = CreateCharBuilder(modelData.baseName, modelData.body, modelData.hair, modelData.face, aniCtrller);
				charBuilder.Build(CbLoadOtherPerson, handle, i, modelData.bodySkin, modelData.hairSkin, aniCtrller);
			}
		}
		
		/// <summary>
		/// Builds one item prototype per name; CbBuildItem finishes the task after every one has
		/// reported.
		/// </summary>
		private void LoadItem(TaskHandle handle, params object[] args) {
			string[] itemNames = _preloadData.itemNames;
			if(itemNames.Length == 0) {
				handle.Done();
				return;
			}
			ItemBuilder	itemBuilder = null;
			for(int i = 0; i < itemNames.Length; i++) {
				itemBuilder = new ItemBuilder(itemNames[i]);
				itemBuilder.SetBuilderOption(ItemBuilderOption.Hiding);
				itemBuilder.Build(CbBuildItem, handle, itemNames[i]);
			}
		}

		/// <summary>
		/// Mounts are built as "rdx" characters with the mount name as the body part, and all of
		/// them share the "rdx" controller.
		/// </summary>
		private void LoadMount(TaskHandle handle, params object[] args) {
			string[] mountNames = _preloadData.mountNames;
			if(mountNames.Length == 0) {
				handle.Done();
				return;
			}
			string baseName = "rdx";
			RuntimeAnimatorController aniCtrller = GetAnimCtrller(baseName);
			CharBuilder	charBuilder = null;
			for(int i = 0; i < mountNames.Length; i++) {
				charBuilder = CreateCharBuilder(baseName, mountNames[i], null, null, aniCtrller);
				charBuilder.SetBuilderOption(CharBuilderOption.PreservePrototype);
				charBuilder.Build(CbBuildMount, handle, mountNames[i], aniCtrller);
			}
		}

		private void LoadFx(TaskHandle handle, params object[] args) {
			string[] fxNames = _preloadData.fxNames;
			if(fxNames.Length == 0) {
				handle.Done();
				return;
			}
			FxBuilder	fxBuilder = null;
			for(int i = 0; i < fxNames.Length; i++) {
				fxBuilder = new FxBuilder(fxNames[i]);
				fxBuilder.SetBuilderOption(FxBuilderOption.Hiding);
				fxBuilder.Build(CbBuildFx, handle, fxNames[i]);
			}
		}

		/// <summary>
		/// An ID with no builder info in the sfx table is reported to CbBuildSfx at once with a
		/// null controller, so it still counts toward completion.
		/// </summary>
		private void LoadSfx(TaskHandle handle, params object[] args) {
			int[] sfxIDs = _preloadData.sfxIds;
			if(sfxIDs.Length == 0) {
				handle.Done();
				return;
			}
			SfxDesignTable	sfxTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SfxDesignTable>();
			AudioBuilder	audioBuilder = null;
			SfxDesignTable.SfxBuilderInfo sfxBuilderInfo = null;
			for(int i = 0; i < sfxIDs.Length; i++) {
				sfxBuilderInfo = sfxTable.GetBuilderInfo(sfxIDs[i]);
				if(sfxBuilderInfo == null) {
					CbBuildSfx(null, null, handle, sfxIDs[i], null);
					continue;
				}
				audioBuilder = new AudioBuilder(sfxBuilderInfo.type);
				audioBuilder.AddClipToBuild(sfxBuilderInfo.fileName);
				audioBuilder.Build(CbBuildSfx, handle, sfxIDs[i], sfxBuilderInfo.fileName);
			}
		}

		/// <summary>
		/// A failed build still counts, so the task completes; DoAction then refuses to play
		/// because _mainPerson stays null.
		/// </summary>
		private void CbLoadMainPerson(CharCtrl charCtrl, CharException charException, params object[] args) {
			RuntimeAnimatorController aniCtrller = args [1] as RuntimeAnimatorController;
			if (charCtrl == null) {
				if (charException != null) {
					Log.Error (charException.ToString());
				}
			} else {
				charCtrl.transform.parent = transform;
				// A preloaded controller is attached with clip overriding enabled; when there was
				// none, the builder already loaded one by name.
				if(aniCtrller != null) {
					charCtrl.AnimCtrllerClipsOverridability = true;
					charCtrl.AttachAnimCtrller(aniCtrller);
				}
				_mainPerson = new PersonInfo ();
				_mainPerson.Char = charCtrl;
			}
			_preloadData [PreloadData.DataType.MainPerson]++;
			if (_preloadData.IsComplete (PreloadData.DataType.MainPerson)) {
				TaskHandle	handle = args [0] as TaskHandle;
				handle.Done ();
			}
		}

		/// <summary>
		/// args hold the handle, the slot index, the body skin, the hair skin and the controller,
		/// in that order. A failed build leaves its slot null, and DoAction and playback skip null
		/// slots.
		/// </summary>
		private void CbLoadOtherPerson(CharCtrl charCtrl, CharException charException, params object[] args) {
			int personIdx = (int)args [1];
			string bodySkin = args [2].ToString ();
			string hairSkin = args [3].ToString ();
			RuntimeAnimatorController aniCtrller = args [4] as RuntimeAnimatorController;
			if (charCtrl == null) {
				if (charException != null) {
					Log.Error (charException.ToString());
				}
			} else {
				AlterSkin (charCtrl, CharPartType.Body, bodySkin);
				AlterSkin (charCtrl, CharPartType.Hair, hairSkin);
				charCtrl.transform.parent = transform;
				if(aniCtrller != null) {
					charCtrl.AnimCtrllerClipsOverridability = true;
					charCtrl.AttachAnimCtrller(aniCtrller);
				}
				_otherPersons[personIdx] = new PersonInfo();
				_otherPersons[personIdx].Char = charCtrl;
			}
			_preloadData [PreloadData.DataType.OtherPersons]++;
			if (_preloadData.IsComplete (PreloadData.DataType.OtherPersons)) {
				TaskHandle	handle = args [0] as TaskHandle;
				handle.Done ();
			}
		}
		
		/// <summary>
		/// Items are keyed by name for CombineItem and are counted whether or not the build
		/// succeeded.
		/// </summary>
		private void CbBuildItem(ItemCtrl itemCtrl, ItemException itemException, params object[] args) {
			string itemName = args[1].ToString();
			if(itemCtrl == null) {
				if(itemException != null) {
					Log.Error(itemException.ToString());
				}
			} else {
				itemCtrl.transform.parent = transform;
				_itemCtrls.Add(itemName, itemCtrl);
			}
			_preloadData[PreloadData.DataType.Item]++;
			if(_preloadData.IsComplete(PreloadData.DataType.Item)) {
				TaskHandle	handle = args[0] as TaskHandle;
				handle.Done();
			}
		}

		/// <summary>
		/// Mount prototypes are keyed by the mount name passed in args[1], which CombineItem
		/// matches against holdItems.mount.
		/// </summary>
		private void CbBuildMount(CharCtrl mountCtrl, CharException charException, params object[] args) {
			string baseName = args [1].ToString ();
			RuntimeAnimatorController aniCtrller = args [2] as RuntimeAnimatorController;
			if (mountCtrl == null) {
				if (charException != null) {
					Log.Error (charException.ToString());
				}
			} else {
				mountCtrl.transform.parent = transform;
				if(aniCtrller != null) {
					mountCtrl.AnimCtrllerClipsOverridability = true;
					mountCtrl.AttachAnimCtrller(aniCtrller);
				}
				_mountCtrls.Add(baseName, mountCtrl);
			}
			_preloadData [PreloadData.DataType.Mount]++;
			if(_preloadData.IsComplete(PreloadData.DataType.Mount)) {
				TaskHandle	handle = args[0] as TaskHandle;
				handle.Done();
			}
		}

		/// <summary>
		/// Effect prototypes are keyed by name for UpdateFx and FxActive, and are counted whether
		/// or not the build succeeded.
		/// </summary>
		private void CbBuildFx(FxCtrl fxCtrl, FxException fxException, params object[] args) {
			string fxName = args[1].ToString();
			if(fxCtrl == null) {
				if(fxException != null) {
					Log.Error(fxException.ToString());
				}
			} else {
				fxCtrl.transform.parent = transform;
				_fxCtrls.Add(fxName, fxCtrl);
			}
			_preloadData[PreloadData.DataType.Fx]++;
			if(_preloadData.IsComplete(PreloadData.DataType.Fx)) {
				TaskHandle	handle = args[0] as TaskHandle;
				handle.Done();
			}
		}

		/// <summary>
		/// Sound prototypes stay inactive and are stored by ID with their clip name, which
		/// UpdateSfx passes to Play on each clone.
		/// </summary>
		private void CbBuildSfx(AudioCtrl audioCtrl, AudioException audioException, params object[] args) {
			int sfxID = (int)args[1];
			string clipName = args[2] == null ? null : args[2].ToString();
			if(audioCtrl == null) {
				if(audioException != null) {
					Log.Error(audioException.ToString());
				}
			} else {
				audioCtrl.transform.parent = transform;
				audioCtrl.gameObject.SetActive(false);
				AudioInfo	audioInfo = new AudioInfo();
				audioInfo.ClipName = clipName;
				audioInfo.AudioCtrl = audioCtrl;
				_sfxCtrls.Add(sfxID, audioInfo);
			}
			_preloadData[PreloadData.DataType.Sfx]++;
			if(_preloadData.IsComplete(PreloadData.DataType.Sfx)) {
				TaskHandle	handle = args[0] as TaskHandle;
				handle.Done();
			}
		}

		/// <summary>
		/// Formats the point name into path, for example "CharPoint/{0}" with "A1" gives
		/// "CharPoint/A1", and searches under the scene instance. An empty name returns null
		/// without a lookup, and each result is cached, null included, so a missing point is
		/// searched only once.
		/// </summary>
		private Transform FindPoint(string path, string pointName) {
			if (string.IsNullOrEmpty (pointName)) return null;
			pointName = string.Format (path, pointName);
			if (!_pointLookup.ContainsKey (pointName)) {
				_pointLookup.Add (pointName, _eduScene.transform.Find (pointName));
			}
			return _pointLookup [pointName];
		}

		/// <summary>
		/// The material name is the part's current name, then "_", then the skin: part "hairA" with
		/// skin "02" gives "hairA_02". Nothing changes when the character has no such material.
		/// </summary>
		private void AlterSkin(CharCtrl charCtrl, CharPartType partType, string skinName) {
			if(string.IsNullOrEmpty(skinName)) return ;
			skinName = string.Format("{0}_{1}", charCtrl.GetPartName(partType), skinName);
			if(charCtrl.HasMaterialToAlter(partType, skinName)) {
				charCtrl.AlterMainMaterial(partType, skinName, true);
			}
		}

		/// <summary>
		/// Switches the face to the frame's expression once per frame, as soon as elapsed frame
		/// time reaches faceStartTime. ShowTime times aniTime turns progress back into time:
		/// ShowTime 0.5 with aniTime 4 gives 2, so a faceStartTime of 1.5 triggers it.
		/// </summary>
		private void AlterFaceSkin(PersonInfo personInfo) {
			if (personInfo.AlterFace) return ;
			if (string.IsNullOrEmpty (personInfo.Frame.expression))
				return;
			float normalizedTime = personInfo.ShowTime * personInfo.Frame.aniTime;
			if (normalizedTime < personInfo.Frame.faceStartTime) {
				return ;
			}
			AlterSkin (personInfo.Char, CharPartType.Face, personInfo.Frame.expression);
			personInfo.AlterFace = true;
		}

		/// <summary>
		/// Plays the named state on the character's Animator, if it has one.
		/// </summary>
		private void PlayPersonAni(CharCtrl charCtrl, string aniName) {
			Animator anim = charCtrl.Animator;
			if(anim != null) {
				anim.Play(aniName);
			}
		}
		
		/// <summary>
		/// Applies the speed to whichever animation system the control uses: an Animator first,
		/// otherwise every legacy Animation state, otherwise, only for an exact FxCtrl, the
		/// playback speed of all child particle systems including inactive ones.
		/// </summary>
		private void UpdateAnmatorSpeed(CtrlBase baseCtrl, float speed) {
			if (baseCtrl == null) return ;
			Animator	animator = baseCtrl.GetComponent<Animator>();
			if(animator != null) {
				animator.speed = speed;
			} else if (baseCtrl.animation != null) {
				foreach (AnimationState state in baseCtrl.animation) {
					state.speed = speed;
				}
			} else if (baseCtrl.GetType () == typeof(FxCtrl)) {
				ParticleSystem[] particles = baseCtrl.gameObject.GetComponentsInChildren<ParticleSystem> (true);
				for (int i  =0; i < particles.Length; i++) {
					particles[i].playbackSpeed = speed;
				}
			}
		}

		/// <summary>
		/// Starts the frame's animation on the person and its mount, resets the face switch and
		/// brings every attached part to the current play speed. The face is checked at once, so a
		/// faceStartTime of zero applies immediately.
		/// </summary>
		private void UpdateAniFace(PersonInfo personInfo, EduSceneData.PersonFrame frame) {
			if ((personInfo != null && personInfo.Char == null) || frame == null) return ;
			PlayPersonAni (personInfo.Char, frame.animation);
			if(personInfo.Mount != null) PlayPersonAni (personInfo.Mount, frame.animation);
			personInfo.AlterFace = false;
			UpdateAnmatorSpeed (personInfo.Char, _playSpeed);			UpdateAnmatorSpeed (personInfo.HandR, _playSpeed);
			UpdateAnmatorSpeed (personInfo.HandL, _playSpeed);			UpdateAnmatorSpeed (personInfo.Mount, _playSpeed);
			AlterFaceSkin(personInfo);
		}

		/// <summary>
		/// Schedules the frame's effects: each entry with a preloaded prefab becomes an FxPlayInfo
		/// active from startTime to startTime plus lifetime after scheduling, so startTime 0.5 with
		/// lifetime 1 runs from 0.5 to 1.5. It is attached to a hardpoint on the person, a held
		/// item, the mount or a scene point, and entries with no hardpoint found are dropped.
		/// Effects from earlier frames keep their own timers.
		/// </summary>
		private void UpdateFx(PersonInfo personInfo, List<EduSceneData.Fx> fxs) {
			if (fxs == null) return ;
			EduSceneData.Fx	fxData = null;
			FxPlayInfo		fxPlayInfo = null;
			for(int i = 0; i < fxs.Count; i++) {
				fxData = fxs[i];
				if(string.IsNullOrEmpty(fxData.prefabName) || !_fxCtrls.ContainsKey(fxData.prefabName)) continue;
				fxPlayInfo = new FxPlayInfo();
				fxPlayInfo.FxName = fxData.prefabName;
				fxPlayInfo.StartTime = fxData.startTime;
				fxPlayInfo.EndTime = fxData.startTime + fxData.lifetime;
				Hardpoint targetHp = null;
				switch(fxData.fxPosition) {
				case FxPosition.Person:
					targetHp = personInfo.Char.HasHp(fxData.hpName) ? personInfo.Char.GetHp(fxData.hpName) : null;
					break;
				case FxPosition.RightHand:
					if(personInfo.HandR != null) {
						targetHp = personInfo.HandR.HasHp(fxData.hpName) ? personInfo.HandR.GetHp(fxData.hpName) : null;
					}
					break;
				case FxPosition.LeftHand:
					if(personInfo.HandL != null) {
						targetHp = personInfo.HandL.HasHp(fxData.hpName) ? personInfo.HandL.GetHp(fxData.hpName) : null;
					}
					break;
				case FxPosition.Mount:
					if(personInfo.Mount != null) {
						targetHp = personInfo.Mount.HasHp(fxData.hpName) ? personInfo.Mount.GetHp(fxData.hpName) : null;
					}
					break;
				case FxPosition.Scene:
					// Scene points are searched from the scene root, not under CharPoint.
					Transform pointTrs = FindPoint("{0}", fxData.hpName);
					if(pointTrs != null) targetHp = new Hardpoint(pointTrs);
					break;
				}
				fxPlayInfo.Hp = targetHp;
				if(targetHp != null) _serveFxPlayInfo.Add(fxPlayInfo);
			}
		}

		/// <summary>
		/// Each new frame stops the person's current sound and plays a fresh clone of the frame's
		/// sound if one was preloaded; the clone is kept in _cloneCtrls for later destruction. With
		/// no preloaded sound, the previous one is still stopped.
		/// </summary>
		private void UpdateSfx(PersonInfo personInfo) {
			int sfxID = personInfo.Frame.audio;
			AudioCtrl audioCtrl = null;
			if(_sfxCtrls.ContainsKey(sfxID)) {
				audioCtrl = CtrlBase.Clone(_sfxCtrls[sfxID].AudioCtrl) as AudioCtrl;
			}
			if(personInfo.CurSfx != null) {
				personInfo.CurSfx.Stop();
			}
			if(audioCtrl != null) {
				personInfo.CurSfx = audioCtrl;
				personInfo.CurSfx.Play(_sfxCtrls[sfxID].ClipName);
				_cloneCtrls.Add(audioCtrl);
			}
		}

		/// <summary>
		/// On first use it takes a pooled clone with the same effect name, or clones the prototype,
		/// and attaches it to the stored hardpoint; later calls only toggle it. A deactivated
		/// effect is set back to speed 1.
		/// </summary>
		private void FxActive(FxPlayInfo fxPlayInfo, bool active) {
			if (fxPlayInfo == null) return ;
			if (fxPlayInfo.FxCtrl == null) {
				FxCtrl fxCtrl = null;
				if(_reserveFxCtrls.ContainsKey(fxPlayInfo.FxName) && _reserveFxCtrls[fxPlayInfo.FxName].Count > 0) {
					fxCtrl = _reserveFxCtrls[fxPlayInfo.FxName][0];
					_reserveFxCtrls[fxPlayInfo.FxName].RemoveAt(0);
				}
				if(fxCtrl == null) {
					fxCtrl = CtrlBase.Clone(_fxCtrls[fxPlayInfo.FxName]) as FxCtrl;
				}
				if(fxPlayInfo.Hp != null) fxCtrl.AttachToHp(fxPlayInfo.Hp);
				fxPlayInfo.FxCtrl = fxCtrl;
			}
			if (fxPlayInfo.FxCtrl == null) return ;
			fxPlayInfo.FxCtrl.gameObject.SetActive (active);
			UpdateAnmatorSpeed (fxPlayInfo.FxCtrl, active ? _playSpeed : 1f);
		}

		/// <summary>
		/// Removal by index, used by DoPlayUpdate's backward loop so entries not yet visited do not
		/// shift.
		/// </summary>
		private void FxUnActive(int serveIdx) {
			if (_serveFxPlayInfo.Count <= serveIdx) return ;
			FxPlayInfo fxPlayInfo = _serveFxPlayInfo [serveIdx];
			_serveFxPlayInfo.RemoveAt (serveIdx);
			FxUnActive (fxPlayInfo);
		}

		/// <summary>
		/// Deactivates the effect, detaches it and returns its controller to the pool under its
		/// FxName. Going through FxActive creates FxCtrl first, even for an effect that never
		/// reached its start time.
		/// </summary>
		private void FxUnActive(FxPlayInfo fxPlayInfo) {
			if (fxPlayInfo == null) return ;
			FxActive (fxPlayInfo, false);
			fxPlayInfo.FxCtrl.DetachFromAnyHp ();
			fxPlayInfo.FxCtrl.transform.parent = transform;
			fxPlayInfo.StartTime = 0;
			fxPlayInfo.EndTime = 0;
			fxPlayInfo.CurTime = 0;
			string fxName = fxPlayInfo.FxCtrl.FxName;
			if (!_reserveFxCtrls.ContainsKey (fxName)) {
				_reserveFxCtrls.Add (fxName, new List<FxCtrl>());
			}
			_reserveFxCtrls [fxName].Add (fxPlayInfo.FxCtrl);
		}

		/// <summary>
		/// Gives the person clones of the right-hand item, the left-hand item and the mount, each
		/// only when that slot is empty, so repeated calls never stack clones. The mount clone
		/// copies the prototype's controller and overridability.
		/// </summary>
		private void CombineItem(PersonInfo personInfo, EduSceneData.HoldItems holdItems) {
			if (personInfo.Char == null) return ;
			if (!string.IsNullOrEmpty(holdItems.rightHand) && _itemCtrls.ContainsKey(holdItems.rightHand) && personInfo.HandR == null) {
				ItemCtrl itemCtrl = CtrlBase.Clone(_itemCtrls[holdItems.rightHand]) as ItemCtrl;
				itemCtrl.AttachToHp(personInfo.Char.HpHandR);
				personInfo.HandR = itemCtrl;
				_cloneCtrls.Add(itemCtrl);
			}
			if(!string.IsNullOrEmpty(holdItems.leftHand) && _itemCtrls.ContainsKey(holdItems.leftHand) && personInfo.HandL == null) {
				ItemCtrl itemCtrl = CtrlBase.Clone(_itemCtrls[holdItems.leftHand]) as ItemCtrl;
				itemCtrl.AttachToHp(personInfo.Char.HpHandL);
				personInfo.HandL = itemCtrl;
				_cloneCtrls.Add(itemCtrl);
			}
			if(!string.IsNullOrEmpty(holdItems.mount) && _mountCtrls.ContainsKey(holdItems.mount) && personInfo.Mount == null) {
				CharCtrl charCtrl = CtrlBase.Clone(_mountCtrls[holdItems.mount]) as CharCtrl;
				charCtrl.transform.parent = transform;
				charCtrl.AnimCtrllerClipsOverridability = _mountCtrls[holdItems.mount].AnimCtrllerClipsOverridability;
				charCtrl.AttachAnimCtrller(_mountCtrls[holdItems.mount].Animator.runtimeAnimatorController);
				personInfo.Char.Animator.applyRootMotion = false; // must first.
				personInfo.Char.AttachToHp(charCtrl.HpMount); // then
				personInfo.Mount = charCtrl;
				_cloneCtrls.Add(charCtrl);
			}
		}

		/// <summary>
		/// Runs on a person's last frame. Nothing is hidden for a None result, for a success result
		/// unless hide is set, or for Failure unless hideFail is set. Hidden items and mounts are
		/// deactivated and dropped from the person but stay in _cloneCtrls for UnloadCloneAssets.
		/// The rider is put down at the mount's position with root motion back on.
		/// </summary>
		private void HideItem(PersonInfo personInfo, EduSceneData.HoldItems holdItems, ResultState result) {
			if (result == ResultState.None || (((result == ResultState.Success || result == ResultState.GreatSuccess) && !holdItems.hide) || (result == ResultState.Failure && !holdItems.hideFail))) return;
			if(personInfo.HandR != null) {
				personInfo.HandR.DetachFromHp(personInfo.Char.HpHandR);
				personInfo.HandR.gameObject.SetActive(false);
				personInfo.HandR.transform.parent = transform;
				personInfo.HandR = null;
			}
			if(personInfo.HandL != null) {
				personInfo.HandL.DetachFromHp(personInfo.Char.HpHandL);
				personInfo.HandL.gameObject.SetActive(false);
				personInfo.HandL.transform.parent = transform;
				personInfo.HandL = null;
			}
			if(personInfo.Mount != null) {
				personInfo.Char.DetachFromHp(personInfo.Mount.HpMount); // FIRST.
				personInfo.Char.transform.parent = transform; // next
				personInfo.Char.transform.position = personInfo.Mount.transform.position;
				personInfo.Char.Animator.applyRootMotion = true;
				personInfo.Mount.gameObject.SetActive(false);
				personInfo.Mount = null;
			}
		}

		/// <summary>
		/// Prepares a person for the first frame. It resets scale, attaches items, then places the
		/// mount if there is one, else the person, at the frame's start point with that point's
		/// rotation and scale. It then shows the mount or person, along with any rider and held
		/// items. Without a frame or a start point nothing is placed or shown.
		/// </summary>
		private void SetupAction(PersonInfo personInfo, EduSceneData.HoldItems holdItems) {
			personInfo.Char.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			CombineItem(personInfo, holdItems);
			if (personInfo.Frame == null) return ;
			Transform targetPointTrs = FindPoint("CharPoint/{0}", personInfo.Frame.startPosition);
			if (targetPointTrs == null) return ;
			CharCtrl	targetCtrl = personInfo.Char;
			if(personInfo.Mount != null) targetCtrl = personInfo.Mount;
			targetCtrl.transform.position = targetPointTrs.position;
			targetCtrl.transform.rotation = targetPointTrs.rotation;
			targetCtrl.transform.localScale = targetPointTrs.localScale;
			targetCtrl.gameObject.SetActive(true);
			if(personInfo.Mount != null) {
				personInfo.Char.transform.localScale = targetPointTrs.localScale;
				personInfo.Char.gameObject.SetActive(true);
			}
			if(personInfo.HandR != null) {
				personInfo.HandR.gameObject.SetActive(true);
			}
			if(personInfo.HandL != null) {
				personInfo.HandL.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Begins playback once; needs Ready, no play running and a built main person. Frame 1 is
		/// fetched first only so SetupAction can place each person; DoPlayNext then moves
		/// CurFrameIdx from 0 to 1 and starts that frame, so indices are 1-based and 0 means not
		/// started.
		/// </summary>
		private void DoAction() {
			if (Ready == false || _isPlaying == true || _mainPerson == null) return ;
			_isPlaying = true;
			ResultState mainPersonResult = MainPersonResult;
			ResultState otherPersnResult = OtherPersonResult;
			_mainPerson.Frame = _eduSceneData.GetMainPersonFrameData(mainPersonResult, 1);
			SetupAction(_mainPerson, _eduSceneData.GetMainPersonHoldItems());
			DoPlayNext();
			for(int i = 0; i < _otherPersons.Length; i++) {
				if (_otherPersons[i] == null) continue;
				_otherPersons[i].Frame = _eduSceneData.GetOtherPersonFrameData(i, otherPersnResult, 1);
				SetupAction(_otherPersons[i], _eduSceneData.GetOtherPersonHoldItems(i));
				DoPlayNext(i);
			}
		}

		/// <summary>
		/// Advances the main person one frame and sets up that frame's effects, animation, face and
		/// sound. With 3 frames, the call that sets CurFrameIdx to 3 hides items and sends
		/// PLAY_PRECOMPLETE; the next call finds no frame 4 and stops through DoStop.
		/// </summary>
		private void DoPlayNext() {
			if (Ready == false) return ;
			int curFrameIdx = _mainPerson.CurFrameIdx + 1;
			ResultState	result = MainPersonResult;
			_mainPerson.CurFrameIdx = curFrameIdx;
			_mainPerson.Frame = _eduSceneData.GetMainPersonFrameData(result, curFrameIdx);
			_mainPerson.NextFrame = _eduSceneData.GetMainPersonFrameData(result, curFrameIdx + 1);
			if (_mainPerson.Frame == null) {
				DoStop ();
				return ;
			}
			_mainPerson.ShowTime = 0;
			_mainPerson.ShowRate = 1 / _mainPerson.Frame.aniTime;
			// The last frame hides props, and it reports PLAY_PRECOMPLETE as it starts, not when it ends.
			bool done = curFrameIdx == _eduSceneData.GetMainPersonFrameCount (result);
			if (done)
				HideItem (_mainPerson, _eduSceneData.GetMainPersonHoldItems(), result);
			UpdateFx (_mainPerson, _mainPerson.Frame.fx);
			UpdateAniFace (_mainPerson, _mainPerson.Frame);
			UpdateSfx (_mainPerson);
			// DoSkip clears _isPlaying while jumping, so a skip does not send PLAY_PRECOMPLETE.
			if (done && _isPlaying) {
				Event.Dispatch(EduScriptEvent.PLAY_PRECOMPLETE, new EduScriptEvent(_eduSceneData.SceneName, _mainPerson.Frame.aniTime));
			}
		}

		/// <summary>
		/// Same steps with the other persons' result. Running out of frames only leaves Frame null,
		/// so DoPlayUpdate skips that person while the main person plays on.
		/// </summary>
		private void DoPlayNext(int otherPersonIdx) {
			if (Ready == false) return ;
			int curFrameIdx = _otherPersons [otherPersonIdx].CurFrameIdx + 1;
			ResultState	result = OtherPersonResult;
			_otherPersons [otherPersonIdx].CurFrameIdx = curFrameIdx;
			_otherPersons [otherPersonIdx].Frame = _eduSceneData.GetOtherPersonFrameData (otherPersonIdx, result, curFrameIdx);
			_otherPersons [otherPersonIdx].NextFrame = _eduSceneData.GetOtherPersonFrameData (otherPersonIdx, result, curFrameIdx + 1);
			if (this._otherPersons [otherPersonIdx].Frame == null) {
				return ;
			}
			_otherPersons [otherPersonIdx].ShowTime = 0;
			_otherPersons [otherPersonIdx].ShowRate = 1 / _otherPersons [otherPersonIdx].Frame.aniTime;
			bool done = curFrameIdx == _eduSceneData.GetOtherPersonFrameCount (otherPersonIdx, result);
			if (done)
				HideItem (_otherPersons [otherPersonIdx], _eduSceneData.GetOtherPersonHoldItems (otherPersonIdx), result);
			UpdateFx (_otherPersons[otherPersonIdx], _otherPersons [otherPersonIdx].Frame.fx);
			UpdateAniFace (_otherPersons [otherPersonIdx], _otherPersons [otherPersonIdx].Frame);
			UpdateSfx (_otherPersons [otherPersonIdx]);
		}

		/// <summary>
		/// Each person with a frame adds ShowRate times scaled delta time to ShowTime, updates face
		/// and position, and moves to its next frame once ShowTime reaches 1. Each effect's timer
		/// runs alongside; the effect is active between its start and end time and then goes back
		/// to the pool.
		/// </summary>
		private void DoPlayUpdate() {
			if (Ready == false || _isPlaying == false) return ;
			if (_mainPerson != null && _mainPerson.Frame != null) {
				if (_mainPerson.ShowTime < 1) { // ING.
					_mainPerson.ShowTime += _mainPerson.ShowRate * Time.deltaTime * _playSpeed;
					AlterFaceSkin (_mainPerson);
					DoMove (_mainPerson);
				} else { // NEXT.
					DoPlayNext ();
				}
			}
			if (_otherPersons != null) {
				for (int i = 0; i < _otherPersons.Length; i++) {
					if (_otherPersons [i] != null && _otherPersons [i].Frame != null) {
						if (_otherPersons [i].ShowTime < 1) { // ING.
							_otherPersons [i].ShowTime += _otherPersons [i].ShowRate * Time.deltaTime * _playSpeed;
							AlterFaceSkin (_otherPersons [i]);
							DoMove (_otherPersons [i]);
						} else { // NEXT.
							DoPlayNext (i);
						}
					}
				}
			}
			FxPlayInfo fxPlayInfo = null;
			// Walks backwards because FxUnActive removes the current entry.
			for (int i = _serveFxPlayInfo.Count - 1; i >= 0; i--) {
				fxPlayInfo = _serveFxPlayInfo[i];
				fxPlayInfo.CurTime += Time.deltaTime * _playSpeed;
				if (fxPlayInfo.CurTime >= fxPlayInfo.StartTime && fxPlayInfo.CurTime < fxPlayInfo.EndTime) {
					FxActive(fxPlayInfo, true);
				}
				if (fxPlayInfo.CurTime >= fxPlayInfo.EndTime) {
					FxUnActive(i);
				}
			}
		}

		/// <summary>
		/// Moves the mount, or the person when not mounted, from the frame's start point to its end
		/// point by ShowTime. A missing point is replaced by the current transform, so a frame with
		/// neither point leaves it in place. Lerp and Slerp clamp ShowTime to 0..1, so a step past
		/// 1 lands on the end point.
		/// </summary>
		private void DoMove(PersonInfo personInfo) {
			CharCtrl	targetCtrl = personInfo.Char;
			if(personInfo.Mount != null) targetCtrl = personInfo.Mount;
			float	showTime = personInfo.ShowTime;
			EduSceneData.PersonFrame	frame = personInfo.Frame;
			Transform	startPointTrs = FindPoint ("CharPoint/{0}", frame.startPosition);
			Transform 	endPointTrs = FindPoint ("CharPoint/{0}", frame.endPosition);
			Transform	ctrlTrs = targetCtrl.transform;
			if (startPointTrs != null && endPointTrs == null) endPointTrs = ctrlTrs;
			else if (startPointTrs == null && endPointTrs != null) startPointTrs = ctrlTrs;
			else if (startPointTrs == null && endPointTrs == null) startPointTrs = endPointTrs = ctrlTrs;
			// do move.
			targetCtrl.transform.position = Vector3.Lerp (startPointTrs.position, endPointTrs.position, showTime);
			targetCtrl.transform.localScale = Vector3.Lerp (startPointTrs.localScale, endPointTrs.localScale, showTime);
			Quaternion lerpingRotation = Quaternion.Euler (startPointTrs.rotation.eulerAngles);
			// When the rounded-up yaw difference is 180 degrees or more, the turn starts from
			// Euler of minus three times the start angles: start yaw 270 with end yaw 10 differs
			// by 260, so it starts from Euler(0, -810, 0).
			if (Mathf.Abs (Mathf.Ceil((startPointTrs.rotation.eulerAngles - endPointTrs.rotation.eulerAngles).y)) >= 180) {
				lerpingRotation = Quaternion.Euler (-3 * startPointTrs.rotation.eulerAngles);
			}
			targetCtrl.transform.rotation = Quaternion.Slerp (lerpingRotation, endPointTrs.rotation, showTime);
		}

		/// <summary>
		/// Speed goes back to 1 first, since SetSpeed does nothing once _isPlaying is false.
		/// Clearing the result makes Ready false, and each person's play state is cleared while its
		/// character is kept. PLAY_COMPLETE goes out only while scene data is present.
		/// </summary>
		public void DoStop() {
			if (_isPlaying == false) return ;
			SetSpeed (1.0f);
			_resultState = ResultState.None;
			_mainPerson.Clear ();
			for(int i = 0; i < _otherPersons.Length; i++) {
				if(_otherPersons[i] != null) _otherPersons[i].Clear ();
			}
			_isPlaying = false;
			if(_eduSceneData != null) {
				Event.Dispatch(EduScriptEvent.PLAY_COMPLETE, new EduScriptEvent(_eduSceneData.SceneName));
			}
		}

		/// <summary>
		/// Jumps each person to its last frame: CurFrameIdx is set to one below the frame count and
		/// DoPlayNext plays the last frame, hiding items as usual. ShowTime then starts at 1 minus
		/// ShowRate instead of 0. For 5 frames while on frame 2, CurFrameIdx becomes 4 and frame 5
		/// plays; a person already on frame 5 is left alone.
		/// </summary>
		public void DoSkip() {
			if (Ready == false || _isPlaying == false) return ;
			_isPlaying = false;
			int lastFrameIdx = 0;
			lastFrameIdx = _eduSceneData.GetMainPersonFrameCount (MainPersonResult) - 1;
			if (_mainPerson != null && _mainPerson.Frame != null && _mainPerson.CurFrameIdx <= lastFrameIdx) {
				_mainPerson.CurFrameIdx = lastFrameIdx;
				DoPlayNext();
				_mainPerson.ShowTime = 1 - _mainPerson.ShowRate;
			}
			if (_otherPersons == null)
				return ;
			for (int i = 0; i < _otherPersons.Length; i++) {
				lastFrameIdx = _eduSceneData.GetOtherPersonFrameCount (i, OtherPersonResult) - 1;
				if (_otherPersons [i] != null && _otherPersons [i].Frame != null && _otherPersons [i].CurFrameIdx <= lastFrameIdx) {
					_otherPersons [i].CurFrameIdx = lastFrameIdx;
					DoPlayNext (i);
					_otherPersons [i].ShowTime = 1 - _otherPersons [i].ShowRate;
				}
			}
			_isPlaying = true;
		}

		/// <summary>
		/// Stops any current play, destroys per-play clones and stores the new result. Playback
		/// starts now if the preload is done; otherwise the preload's completion starts it.
		/// </summary>
		public void SetPlay(ResultState result) {
			DoStop ();
			UnloadCloneAssets ();
			_resultState = result;
			DoAction();
		}

		/// <summary>
		/// Works only during playback. It stores the speed for the timers and pushes it to each
		/// person's character, held items and mount, and to every scheduled effect that has a
		/// controller.
		/// </summary>
		public void SetSpeed(float speed) {
			if (_isPlaying == false) return ;
			_playSpeed = speed;
			if (_mainPerson != null && _mainPerson.Char != null) {
				UpdateAnmatorSpeed (_mainPerson.Char, speed);
				UpdateAnmatorSpeed (_mainPerson.HandR, speed);
				UpdateAnmatorSpeed (_mainPerson.HandL, speed);
				UpdateAnmatorSpeed (_mainPerson.Mount, speed);
			}
			if (_otherPersons != null) {
				for (int i = 0; i < _otherPersons.Length; i++) {
					if (_otherPersons [i] != null && _otherPersons [i].Char != null) {
						UpdateAnmatorSpeed (_otherPersons [i].Char, speed);
						UpdateAnmatorSpeed (_otherPersons [i].HandR, speed);
						UpdateAnmatorSpeed (_otherPersons [i].HandL, speed);
						UpdateAnmatorSpeed (_otherPersons [i].Mount, speed);
					}
				}
			}
			for (int i = _serveFxPlayInfo.Count - 1; i >= 0; i--) {
				UpdateAnmatorSpeed(_serveFxPlayInfo[i].FxCtrl, speed);
			}
		}

		/// <summary>
		/// Always stops and unloads everything, the chosen result included, so SetPlay must come
		/// after this call; null data leaves the script empty.
		/// </summary>
		public void SetEduSceneData(EduSceneData eduSceneData) {
			DoStop ();
			UnloadAssets ();
			_eduSceneData = eduSceneData;
			if (_eduSceneData != null) {
				StartPreload();
			}
		}

		#region Service
		private Camera	_cam;
		/// <summary>
		/// Screen position of the helper's HP_Body hardpoint through the first child camera, which
		/// is cached once found; returns Vector3.zero when the camera, helper or hardpoint is
		/// missing.
		/// </summary>
		public Vector3	GetHelperScreenPoint() {
			if(_cam == null) _cam = gameObject.GetComponentInChildren<Camera>();
			if(_otherPersons.Length == 0 || _otherPersons[0] == null || _otherPersons[0].Char == null || _cam == null) return Vector3.zero;
			if (!_otherPersons[0].Char.HasHp("HP_Body")) {
				return Vector3.zero;
			}
			return _cam.WorldToScreenPoint(_otherPersons[0].Char.GetHp("HP_Body").Hp.position);
		}

		public string GetSceneName() {
			return _eduSceneData.SceneName;
		}
		#endregion
		#region inner class
		/// <summary>
		/// Play state for one character. Clear keeps Char so the same character can play again;
		/// Mount and held items are only forgotten here, and UnloadCloneAssets destroys them.
		/// </summary>
		private class PersonInfo {
			public CharCtrl		Char;
			public CharCtrl		Mount;
			
			/// <summary>
			/// Frame is the frame being played, with CurFrameIdx as its 1-based index; NextFrame is
			/// fetched alongside it.
			/// </summary>
			public EduSceneData.PersonFrame	Frame;
			public EduSceneData.PersonFrame NextFrame;
			public int			CurFrameIdx;
			
			public ItemCtrl		HandR;
			public ItemCtrl		HandL;
			
			public AudioCtrl	CurSfx;
			
			/// <summary>
			/// ShowTime is progress through Frame from 0 to 1, and ShowRate is the progress added
			/// per second of scaled time.
			/// </summary>
			public float		ShowTime;
			public float		ShowRate;
			/// <summary>
			/// Set once the frame's expression has been applied; cleared at each new frame.
			/// </summary>
			public bool			AlterFace;
			
			public void Clear() {
				Mount = null;
				Frame = NextFrame = null;
				CurFrameIdx = 0;
				HandR = HandL = null;
				CurSfx = null;
				ShowTime = ShowRate = 0;
				AlterFace = false;
			}
		}

		/// <summary>
		/// Times are seconds of scaled play time since the effect was scheduled; FxCtrl stays null
		/// until FxActive first runs.
		/// </summary>
		private class FxPlayInfo {
			public FxCtrl		FxCtrl;
			public string		FxName;
			public Hardpoint 	Hp;
			public float		StartTime;
			public float		EndTime;
			public float		CurTime;
		}

		private class AudioInfo {
			public string ClipName;
			public AudioCtrl AudioCtrl;
		}

		/// <summary>
		/// Load counts for one scene data, raised only through the indexer by the build callbacks.
		/// </summary>
		private class PreloadData {
			public enum DataType:int {
				ScenePrefab = 0,
				MainPerson = 1,
				OtherPersons = 2,
				Item = 3,
				Mount = 4,
				Fx = 5,
				Sfx = 6
			}

			public EduSceneData.PersonModel[] otherPersonModels;
			public string[] itemNames;
			public string[] mountNames;
			public string[] fxNames;
			public int[] sfxIds;

			private Dictionary <DataType, int>	_numLoadedOfDataType = new Dictionary<DataType, int>();
			public int this[DataType type] {
				// A type not counted yet reads as 0.
				get { return _numLoadedOfDataType.ContainsKey(type) ? _numLoadedOfDataType[type] : 0; }
				set {
					int frontValue = 0;
					if ( _numLoadedOfDataType.ContainsKey(type)) frontValue = _numLoadedOfDataType[type];
					if (frontValue == value) return ;
					_numLoadedOfDataType[type] = value;
				}
			}

			/// <summary>
			/// Total of all expected loads; the extra 2 are the scene prefab and the main person.
			/// </summary>
			public int NumToLoad { get;private set; }
			public int NumLoaded {
				get {
					int numLoaded = 0;
					foreach (int value in _numLoadedOfDataType.Values) {
						numLoaded += value;
					}
					return numLoaded;
				}
			}

			/// <summary>
			/// Expected load count of one type; the scene prefab and the main person count one
			/// each.
			/// </summary>
			private int GetCount(DataType type) {
				int count = 0;
				switch(type) {
				case DataType.ScenePrefab:
				case DataType.MainPerson:
					count = 1;
					break;
				case DataType.OtherPersons:
					count = otherPersonModels.Length;
					break;
				case DataType.Item:
					count = itemNames.Length;
					break;
				case DataType.Mount:
					count = mountNames.Length;
					break;
				case DataType.Fx:
					count = fxNames.Length;
					break;
				case DataType.Sfx:
					count = sfxIds.Length;
					break;
				}
				return count;
			}

			public bool IsComplete(DataType type) {
				return this [type] >= GetCount (type);
			}

			public PreloadData(EduSceneData eduSceneData) {
				otherPersonModels = eduSceneData.GetOtherPersonModelData();
				itemNames = eduSceneData.GetAllItemNames();
				mountNames = eduSceneData.GetAllMountNames();
				fxNames = eduSceneData.GetAllFxNames();
				sfxIds = eduSceneData.GetAllSfxIDs();
				// With 2 other persons, 3 items, no mounts, 1 effect and 2 sounds, NumToLoad is 2
				// + 2 + 3 + 0 + 1 + 2 = 10.
				NumToLoad = 2 + otherPersonModels.Length + itemNames.Length + mountNames.Length + fxNames.Length + sfxIds.Length;
			}
		}
		#endregion
	}
}
