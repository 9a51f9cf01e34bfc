/*
 * Runs the first-time character selection scene. When the player has no character yet, it fetches
 * ownership data, builds an SD and an AVG model for every selection row, loads the scene music,
 * then opens the selection panel and waits for a confirmed character. The stages are chained
 * through callbacks: PreDoWhenEnable starts the builds, the build callbacks count completions in
 * preLoadCount and call LoadSceneBgm when all are in, CbLoadBgmFin opens the panel, and the panel
 * setup fills it from the design tables. Progress sums to 1.0 across these stages: 0.75 for
 * models, 0.1 for music and 0.15 for the panel. Confirming an owned character sends it to the
 * server, and SetCharIdComplete then sets IsDone; a locked character goes through the buy prompt,
 * currency check and purchase request first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TitanUtil;
using UnityEngine;

namespace Game.Scene.SubScene
{
	using Common;
	using Core.Audio;
	using Core.Common;
	using Core.Event;
	using Core.Form;
	using Core.Gui.Panel;
	using Core.Model.Character;
	using Core.Scene;
	using Form.Row;
	using Form.Table;
	using Gui.Panel;
	using Play;
	using Play.CommonInfo;
	using Play.Currency;
	using Play.Ownership;

	/// <summary>
	/// 场景-prologue。
	/// </summary>
	public class SubScenePrologue : SceneBase
	{
		/// <summary>
		/// Background id passed to the selection panel's SetBgAtlas each time the panel is set up.
		/// </summary>
		private const int selectCharBgID = 125;

		/// <summary>
		/// Parent transform for the selection panel when it has to be loaded rather than switched
		/// to; assigned in the Unity inspector.
		/// </summary>
		[SerializeField]
		private UIAnchor _panelCenterAnchor;

		/// <summary>
		/// SD models keyed by "hair_face_model" built from the cloth row; created on first build
		/// and destroyed in OnSceneDestroy.
		/// </summary>
		private Dictionary<string, GameObject> _cacheSdModels;
		/// <summary>
		/// AVG models keyed by "hair_face_modelName" built from the character row; the cloth model
		/// used for the body part is not part of the key.
		/// </summary>
		private Dictionary<string, GameObject> _cacheAvgModels;
		/// <summary>
		/// Looping scene music, null until CbLoadBgmFin receives a built controller, which is why
		/// every Play and Stop is null-checked.
		/// </summary>
		private AudioCtrl _bgm;
		/// <summary>
		/// Count of model build callbacks received, failures included; reset only in OnSceneAwake,
		/// so on a later enable it already equals the total and PreDoWhenEnable skips preloading.
		/// </summary>
		private int preLoadCount = 0;

		/// <summary>
		/// Keeps OnSceneEnabled inert until OnSceneStart, which then calls it itself, so the first
		/// activation starts loading once.
		/// </summary>
		private bool _started;

		#region Public Part

		/// <summary>
		/// 已选角色ID。
		/// </summary>
		public int SelectedCharID { get; private set; }

		/// <summary>
		/// Gets the event.
		/// </summary>
		/// <value>The event.</value>
		public EventDispatcher<SubScenePrologueEvent> Event { get; private set; }

		#endregion

		#region Protected Part

		protected override void OnScenePreload()
		{
		}

		/// <summary>
		/// Resumes the music if it was loaded, then lists any characters in the ownership queue as
		/// an account error tooltip.
		/// </summary>
		protected override void OnSceneSwitched()
		{
			if (_bgm != null)
			{
				_bgm.Play();
			}

			List<int> charQueue = Player.Instance.PlayerOwnership.GetCharactersQueue();

			//弹错误提示框表示账号异常：比如账号有私自有解锁角色的情况，是非法的
			if (charQueue.Count > 0)
			{
				string strCharName = string.Empty;
				CharacterDesignTable dictChar = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable>();
				SysMsgDesignTable sysMsgColl = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();
				SysMsgDesignData errorMsgRow = sysMsgColl.GetDesignData((int)SysMsgID.InvalidAccount);

				// One InvalidAccount template is formatted per queued character with its short
				// name, joined by newlines; a queue of two ids gives "msg1\nmsg2".
				for(int i=0; i<charQueue.Count; i++){
					int itemCharID = charQueue[i];
					CharacterDesignData charDesignData = dictChar.GetDesignData (itemCharID);
					string itemStr = string.Format (errorMsgRow.text, charDesignData.shortName);
					strCharName = string.IsNullOrEmpty (strCharName) ? itemStr : string.Format ("{0}\n{1}", strCharName, itemStr);
				}
				SceneGlobal.Instance.ShowToolTip (strCharName);
				// Closes the tooltip after 2 seconds; SetCharIdComplete cancels this pending call
				// and closes the tooltip at once if the player confirms first.
				Invoke ("CloseTips", 2);
			}

		}

		/// <summary>
		/// Creates the dispatcher before any enable can dispatch on it; SceneName is the key
		/// LoadSceneBgm uses in the scene music table.
		/// </summary>
		protected override void OnSceneAwake()
		{
			Event = new EventDispatcher<SubScenePrologueEvent>();
			SceneName = "prologue";
			preLoadCount = 0;
		}

		/// <summary>
		/// Enables that arrived before Start were ignored, so the enable logic is run here
		/// explicitly.
		/// </summary>
		protected override void OnSceneStart()
		{
			_started = true;
			OnSceneEnabled();

		}

		protected override void OnSceneUpdate()
		{
		}

		protected override void OnSceneEnabled()
		{
			if(!_started)
			{
				return;
			}

			// A player who already has a character skips the prologue: the scene reports done
			// without loading models, music or the panel, and no activation event is sent.
			if (Player.Instance.PlayerCommonInfo.HasCharacter())
			{
				IsDone = true;
				return;
			}
			else
			{
				StartCoroutine(PreDoWhenEnable());
			}

			// Sent after the loading coroutine is started; the event carries no value.
			Event.Dispatch(SubScenePrologueEventType.SUB_SCENE_ACTIVE, new SubScenePrologueEvent());
		}

		/// <summary>
		/// Detaches the panel button handlers added in SetSelectCharPanelDefaultCharShowData, so
		/// later clicks no longer reach this scene, and stops the music.
		/// </summary>
		protected override void OnSceneDisabled()
		{
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel("panel_charselect_new") as PanelCharSelect;
			if (panelCharSelect != null)
			{
				panelCharSelect.Event.RemoveListener (PanelCharSelectEventType.CLICK_SELECT_BUTTON, OnClickPanelCharSelectBtn);
				panelCharSelect.Event.RemoveListener (PanelCharSelectEventType.CLICK_CONFIRM_BUTTON,OnClickPanelCharConfirmBtn);
			}

			if (_bgm != null)
			{
				_bgm.Stop();
			}
		}

		/// <summary>
		/// Destroys the cached model objects, which this scene created, and empties both caches.
		/// </summary>
		protected override void OnSceneDestroy()
		{
			if (_cacheSdModels != null)
			{
				foreach( GameObject go in _cacheSdModels.Values ){
					GameObject.Destroy (go);
				}
				_cacheSdModels.Clear ();
			}
			if (_cacheAvgModels != null)
			{
				foreach( GameObject go in _cacheAvgModels.Values ){
					GameObject.Destroy (go);
				}
				_cacheAvgModels.Clear ();
			}

		}

		/// <summary>
		/// Called through Invoke by name, so renaming it would break the two-second close scheduled
		/// in OnSceneSwitched.
		/// </summary>
		private void CloseTips()
		{

			SceneGlobal.Instance.CloseToolTip ();

		}

		/// <summary>
		/// Last load stage: switches to the panel if it is already loaded, otherwise loads it under
		/// the center anchor with PanelLoadFinish as the callback.
		/// </summary>
		private void OpenPanelCharSelect()
		{
			string panelName = "panel_charselect_new";
			PanelManager panelManager=SingletonBase<PanelManager>.Instance;
			if (panelManager.PanelIsExist(panelName))
			{
				panelManager.SwitchPanel(panelName);
				this.SetSelectCharPanelDefaultCharShowData ();
				// Adds the panel stage's share, 0.1 + 0.05 = 0.15; with 0.75 for models and 0.1
				// for music, this brings Progress to 1.0.
				Progress += (1.0f / 10.0f)+ (1.0f / 20.0f);
			}
			else
			{
				panelManager.LoadPanelAndSwitch(panelName, _panelCenterAnchor.transform, PanelLoadFinish);
			}
		}

		/// <summary>
		/// Builds the SD model for one selection row, or takes it from the cache, and gives it to
		/// the panel. The parts come from a lookup chain: selection row to character, then its
		/// default cloth item, then that item's foreignId in the cloth table.
		/// </summary>
		private void BuildPanelCharSelectSdModel( int selectCharID )
		{
			CharSelectDesignTable charSelectTable= DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
			CharSelectDesignData selectRow = charSelectTable.GetDesignData(selectCharID);
			int charID = selectRow.charID;

			CharacterDesignTable charDictTable = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable> ();
			CharacterDesignData charRow = charDictTable.GetDesignData (charID);
			int defaultClothID = charRow.avgdefaultClothes;
			ItemDesignTable itemTable = DesignTableManager.Instance.GetDesignTable<ItemDesignTable>();
			ItemDesignData itemBlueprintData = itemTable.GetDesignData (defaultClothID);
			ClothDesignTable clothTable= DesignTableManager.Instance.GetDesignTable<ClothDesignTable>();
			ClothDesignData clothData = clothTable.GetDesignData (itemBlueprintData.foreignId);

			string SdModelName = clothData.sdModel;
			string SdFace = clothData.sdFace;
			string SdHairParent = clothData.sdHair;


			if (_cacheSdModels == null)
			{
				_cacheSdModels = new Dictionary<string, GameObject>();
			}

			string modelCode = string.Format ("{0}_{1}_{2}", SdHairParent, SdFace, SdModelName);
			// A cache hit sets the panel model directly and returns without a build callback, so
			// it advances neither preLoadCount nor Progress.
			if (_cacheSdModels.ContainsKey (modelCode))
			{
				PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
				panelCharSelect.SetSdModel (_cacheSdModels [modelCode]);
				return;
			}
				
			// Every SD model uses the "sdx" type and the base part "sdx_00000_body"; only hair,
			// face and body vary per character.
			CharBuilder charBuilder = new CharBuilder (CharType.Sdx, "sdx");
			//add base
			charBuilder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", "sdx"));
			//add hair
			charBuilder.AddPartToBuild(CharPartType.Hair, SdHairParent);
			//add face
			charBuilder.AddPartToBuild(CharPartType.Face, SdFace);
			//add body
			charBuilder.AddPartToBuild(CharPartType.Body, SdModelName);
			//controller
			charBuilder.SetAnimCtrller("sdx_controller_selchar");
			charBuilder.SetBuilderOption(CharBuilderOption.NoShadow);
			// The model code is passed through to CbBuildSdChar as args[0], where it becomes the
			// cache key.
			charBuilder.Build(CbBuildSdChar, modelCode);
		}




		/// <summary>
		/// Uses the same lookup chain as the SD build, but hair, face and model name come from the
		/// character row; only the body part comes from the cloth row.
		/// </summary>
		private void BuildSelectPanelAvgModel( int selectCharID )
		{
			if (_cacheAvgModels == null)
			{
				_cacheAvgModels=new Dictionary<string, GameObject>();
			}


			CharSelectDesignTable charSelectTable= DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
			CharSelectDesignData selectRow = charSelectTable.GetDesignData(selectCharID);
			int charID = selectRow.charID;

			CharacterDesignTable charDictTable = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable> ();
			CharacterDesignData charRow = charDictTable.GetDesignData (charID);
			int defaultClothID = charRow.avgdefaultClothes;
			ItemDesignTable itemTable = DesignTableManager.Instance.GetDesignTable<ItemDesignTable>();
			ItemDesignData itemBlueprintData = itemTable.GetDesignData (defaultClothID);
			ClothDesignTable clothTable= DesignTableManager.Instance.GetDesignTable<ClothDesignTable>();
			ClothDesignData clothData = clothTable.GetDesignData (itemBlueprintData.foreignId);

			string avgModelName = charRow.avgModelName;
			string avgFace = charRow.avgFace;
			string avgHairParent = charRow.avgHair;

			string modelCode = string.Format ("{0}_{1}_{2}", avgHairParent, avgFace, avgModelName);
			if (_cacheAvgModels.ContainsKey (modelCode))
			{
				PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
				panelCharSelect.SetAvgModel (_cacheAvgModels [modelCode]);
				return;
			}

			// Part names derive from the model name: for "m01", the base part is "m01_00000_body"
			// and the controller is "m01_controller_00".
			CharBuilder charBuilder = new CharBuilder (CharType.Avg, avgModelName);
			//add base
			charBuilder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", avgModelName));
			//add hair
			charBuilder.AddPartToBuild(CharPartType.Hair, avgHairParent);
			//add face
			charBuilder.AddPartToBuild(CharPartType.Face, avgFace);
			//add body
			charBuilder.AddPartToBuild(CharPartType.Body, clothData.model);
			//controller
			charBuilder.SetAnimCtrller(string.Format("{0}_controller_00", avgModelName));
			// Completion goes to CbBuildAvgChar with the model code as args[0].
			charBuilder.Build(CbBuildAvgChar, modelCode);
		}
			

		/// <summary>
		/// Prepares the panel for its first showing: background, button handlers, a lock state per
		/// selection row, then the first row's models and texts. The selection table must have at
		/// least one row, since index 0 is read.
		/// </summary>
		private void SetSelectCharPanelDefaultCharShowData()
		{
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel("panel_charselect_new") as PanelCharSelect;
			panelCharSelect.SetBgAtlas (selectCharBgID);
			panelCharSelect.Event.AddListener(PanelCharSelectEventType.CLICK_SELECT_BUTTON, OnClickPanelCharSelectBtn);
			panelCharSelect.Event.AddListener(PanelCharSelectEventType.CLICK_CONFIRM_BUTTON, OnClickPanelCharConfirmBtn);
			List<int> myChars =  Player.Instance.PlayerOwnership.GetCharacters();


			CharSelectDesignTable charSelectTable = DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
			int[] charSelectId = charSelectTable.GetAllID();
			panelCharSelect.DefaultDataAndCloseAllKnightUI (charSelectId[0]);
			for (int i = 0; i < charSelectId.Length; i++)
			{
				int itemCharSelectId = charSelectId [i];
				CharSelectDesignData selectRow = charSelectTable.GetDesignData(itemCharSelectId);
				// A row is locked when its character id is not in the owned list.
				panelCharSelect.SetSelectKnightUILock ( itemCharSelectId , !myChars.Contains(selectRow.charID) );

				// 预载入数据
				BuildPanelCharSelectSdModel (itemCharSelectId);
				BuildSelectPanelAvgModel (itemCharSelectId);
			}
			// The loop leaves the panel showing the last row's models, because each cached build
			// replaces them; building row 0 again restores the models that match the default
			// selection.
			this.BuildPanelCharSelectSdModel (charSelectId[0]);
			this.BuildSelectPanelAvgModel (charSelectId[0]);
			this.SetSelectCharPanelShowData (charSelectId[0]);
		}

		/// <summary>
		/// Fills the panel with one row's texts and sets the lock state and start button label from
		/// ownership.
		/// </summary>
		private void SetSelectCharPanelShowData( int selectCharID )
		{
			CharSelectDesignTable charSelectTable= DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
			CharSelectDesignData selectRow = charSelectTable.GetDesignData(selectCharID);
			int charID = selectRow.charID;

			CharacterDesignTable charDictTable = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable> ();
			CharacterDesignData charRow = charDictTable.GetDesignData (charID);

			DialogueDesignTable dialogueTable = DesignTableManager.Instance.GetDesignTable<DialogueDesignTable>();
			// Thirteen strings in fixed order: the full name, then the dialogue texts for the
			// row's unlock, seiyu, height, measurements, birthday, jrank, horse, interest,
			// favorite, place, attr and info ids. The order of the Add calls decides which array
			// slot each text lands in.
			List<string> allTextList= new List<string>();
			allTextList.Add(charRow.fullName);
			DialogueDesignData itemDataRow = dialogueTable.GetDesignData (selectRow.unlockStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.seiyuStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.heightStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.measurementsStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.birthdayStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.jrankStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.horseStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.interestStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.favoriteStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.placeStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.attrStrID);
			allTextList.Add( itemDataRow.dialogue );
			itemDataRow = dialogueTable.GetDesignData (selectRow.infoStrID);
			allTextList.Add( itemDataRow.dialogue );

			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel("panel_charselect_new") as PanelCharSelect;
			List<int> myChars =  Player.Instance.PlayerOwnership.GetCharacters();
			panelCharSelect.SetAllShowDataAndIsLock ( allTextList.ToArray(), !myChars.Contains(charID) );

			SysMsgDesignTable sysMsgColl = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();
			// Owned characters get the start-game label; locked ones get the unlock label.
			SysMsgDesignData btnSelectText = myChars.Contains (charID) ? sysMsgColl.GetDesignData ((int)SysMsgID.StartGame) : sysMsgColl.GetDesignData ((int)SysMsgID.UnlockCharacter);
			panelCharSelect.SetStartGameBtnText ( btnSelectText.text );
		}


		/// <summary>
		/// Starts one SD and one AVG build per selection row, which are the 2 × rows callbacks that
		/// GetPreLoadBuildModelCount expects.
		/// </summary>
		private void PreLoadAllModel()
		{
			CharSelectDesignTable charSelectTable= DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
			int[] charSelectId = charSelectTable.GetAllID();
			foreach( int itemCharSelectId in charSelectId )
			{
				BuildPanelCharSelectSdModel (itemCharSelectId);
				BuildSelectPanelAvgModel (itemCharSelectId);
			}
		}


		/// <summary>
		/// 载入背景音乐文件。
		/// </summary>
		private void LoadSceneBgm()
		{
			// Finds this scene's music by SceneName, looks up its clip in the music table and
			// builds a Bgm controller; CbLoadBgmFin continues the chain.
			SceneBgmDesignTable sceneBgmColl= DesignTableManager.Instance.GetDesignTable<SceneBgmDesignTable>();
			SceneBgmDesignData sceneBgmRow = sceneBgmColl[SceneName];

			BgmDesignTable bgmColl= DesignTableManager.Instance.GetDesignTable<BgmDesignTable>();
			BgmDesignData bgmData = bgmColl.GetDesignData (sceneBgmRow.bgmId);

			AudioBuilder builder = new AudioBuilder(AudioType.Bgm);
			builder.AddClipToBuild(bgmData.bgm);
			builder.Build(CbLoadBgmFin);
		}
			

		/// <summary>
		/// Switching rows reuses cached models where possible and refreshes the texts and button
		/// for the panel's SelectCharID.
		/// </summary>
		private void OnClickPanelCharSelectBtn(PanelCharSelectEvent evt)
		{
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel("panel_charselect_new") as PanelCharSelect;
			this.BuildPanelCharSelectSdModel (panelCharSelect.SelectCharID);
			this.BuildSelectPanelAvgModel (panelCharSelect.SelectCharID);
			this.SetSelectCharPanelShowData (panelCharSelect.SelectCharID);
		}

		private void OnClickPanelCharConfirmBtn ( PanelCharSelectEvent evt )
		{
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			CharSelectDesignTable charSelectTable = DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable> ();
			CharSelectDesignData selectRow = charSelectTable.GetDesignData (panelCharSelect.SelectCharID);
			int charID = selectRow.charID;
			// An unowned character goes through the buy prompt; an owned one is sent to the server
			// as the chosen character.
			bool checkIsOwned = Player.Instance.PlayerOwnership.CheckCharacterValidity ( charID );
			if (!checkIsOwned)
			{
				this.AskBuyCharacter ();
			}
			else
			{
				StartCoroutine (SendNewCharacterRequest (charID));
			}
		}


		/// <summary>
		/// 开始玩游戏之前，询问用户是否购买角色
		/// </summary>
		private void AskBuyCharacter()
		{
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			CharSelectDesignTable charSelectTable = DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable> ();
			CharSelectDesignData selectRow = charSelectTable.GetDesignData (panelCharSelect.SelectCharID);
			int charID = selectRow.charID;

			CharacterDesignTable charDictTable = DesignTableManager.Instance.GetDesignTable<CharacterDesignTable> ();
			CharacterDesignData itemNameRow = charDictTable.GetDesignData (charID);

			// Confirming runs DoBuyCharacter and cancelling has no action; the message is
			// formatted with the short name, the unlock price and the current gem balance.
			SceneGlobal.Instance.ShowNoticeMsg
			(
				SysMsgID.AskUnlockCharacter, delegate() {DoBuyCharacter();}, null,
				new object[] {itemNameRow.shortName, selectRow.unlockPrice, Player.Instance.PlayerCurrency.Balance(CurrencyType.Gem)}
			);
		}


		/// <summary>
		/// 发送新角色消息到服务端
		/// </summary>
		/// <returns>The new character request.</returns>
		/// <param name="charID">Char ID.</param>
		private IEnumerator SendNewCharacterRequest( int charID )
		{
			// Shows the connecting indicator until SetCharIdComplete or the timeout branch hides
			// it.
			SceneGlobal.Instance.ConnectingWordActive (true);
			CommonInfoRpcReq request = Player.Instance.PlayerCommonInfo.SendSetNewCharacterReq(charID);
			// The reply is handled by this SET_CHAR_ID_COMPLETE listener; the coroutine itself
			// only watches for a timeout.
			Player.Instance.PlayerCommonInfo.Event.AddListener (CommonInfoEvent.SET_CHAR_ID_COMPLETE, SetCharIdComplete);

			while(!request.IsDone)
			{
				yield return null;
			}
			if (request.TimeOut)
			{
				SceneGlobal.Instance.ConnectingWordActive (false);
				SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}
		}



		/// <summary>
		/// A failed music load is only logged; _bgm stays null and loading still continues to the
		/// panel.
		/// </summary>
		private void CbLoadBgmFin(AudioCtrl audioCtrl, AudioException audioException, params object[] args)
		{
			if (audioException != null)
			{
				Log.Warn(audioException.Message);
			}
			if (audioCtrl != null)
			{
				_bgm = audioCtrl;
				_bgm.Loop = true;
			}

			Progress += (1.0f / 10.0f);
			OpenPanelCharSelect ();
		}

		/// <summary>
		/// On a load error nothing further runs, so the panel defaults are not set and Progress
		/// stays short of the panel's 0.15.
		/// </summary>
		private void PanelLoadFinish(string panelName, GameObject panelGo, PanelException exception, object[] args)
		{
			if (exception != null)
			{
				Log.Warn(exception.Message);
				return;
			}
			if( (panelGo != null) && (panelName == "panel_charselect_new")  )
			{
				this.SetSelectCharPanelDefaultCharShowData ();
				Progress += (1.0f / 10.0f)+ (1.0f / 20.0f);
			}
		}

		/// <summary>
		/// Shared by every SD build. A failed build is logged but still counted, so a failure does
		/// not hold back the count.
		/// </summary>
		private void CbBuildSdChar(CharCtrl charCtrl, CharException charException, params object[] args)
		{
			if (charException != null)
			{
				Log.Warn(charException.Message);
			}
			string modelCode = args [0] as string;
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			if (panelCharSelect != null && charCtrl != null)
			{
				panelCharSelect.SetSdModel (charCtrl.gameObject);
			}
			// Sets the shader "_Power" vector to (0.1, 0, 0, 0) on each material of the first
			// skinned mesh found; Renderer.materials yields this renderer's own material
			// instances.
			SkinnedMeshRenderer skinnedMeshRenderer = charCtrl != null ? charCtrl.gameObject.GetComponentInChildren<SkinnedMeshRenderer> () : null;
			if (skinnedMeshRenderer != null)
			{
				for (int index = 0; index < skinnedMeshRenderer.materials.Length; index++)
				{
					skinnedMeshRenderer.materials[index].SetVector ("_Power", new Vector4 (0.1f, 0f, 0f, 0f));
				}
			}
			if (charCtrl != null)
			{
				// Assigns through the indexer, so a repeat build with the same code replaces the
				// cached entry instead of throwing.
				_cacheSdModels [modelCode] = charCtrl.gameObject;
			}
			preLoadCount ++;
			int totalCount = GetPreLoadBuildModelCount ();
			// Each of the 2 × rows builds adds 0.75 / total; with 4 rows, the total is 8, each
			// build adds 0.09375, and the last one reaches 0.75.
			Progress += 0.75f / totalCount;
			// The equality test starts music loading once, when the count first reaches the total.
			if (preLoadCount == totalCount)
			{
				this.LoadSceneBgm ();
			}
		}

		/// <summary>
		/// Same as CbBuildSdChar without the material change, storing into the AVG cache.
		/// </summary>
		private void CbBuildAvgChar(CharCtrl charCtrl, CharException charException, params object[] args)
		{
			if (charException != null)
			{
				Log.Warn(charException.Message);
			}
			string modelCode = args [0] as string;
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			if (panelCharSelect != null && charCtrl != null)
			{
				panelCharSelect.SetAvgModel (charCtrl.gameObject);
			}

			if (charCtrl != null)
			{
				_cacheAvgModels[modelCode]= charCtrl.gameObject;
			}
			preLoadCount ++;
			int totalCount = GetPreLoadBuildModelCount ();
			Progress += 0.75f / totalCount;
			if (preLoadCount == totalCount)
			{
				this.LoadSceneBgm ();
			}
		}

		/// <summary>
		/// Two models, SD and AVG, per selection row; used as the callback target and by
		/// PreDoWhenEnable to detect a preload finished on an earlier visit.
		/// </summary>
		private int GetPreLoadBuildModelCount()
		{
			CharSelectDesignTable charSelectTable= DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable>();
			int[] charSelectId = charSelectTable.GetAllID();
			return charSelectId.Length * 2;
		}


		/// <summary>
		/// 购买角色（可能为付费或着时间点解锁）
		/// </summary>
		private void DoBuyCharacter()
		{
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			CharSelectDesignTable charSelectTable = DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable> ();
			CharSelectDesignData selectRow = charSelectTable.GetDesignData (panelCharSelect.SelectCharID);

			// If gems are short, EnsureBalance is asked to cover the price; on success the prompt
			// is shown again with the new balance, otherwise the failure message appears.
			if( Player.Instance.PlayerCurrency.Balance(CurrencyType.Gem) < selectRow.unlockPrice )
			{
				Action<bool, object[]> enoughGemOperation = ( bool enough , object[] args )=>
				{
					if( !enough )
					{
						SceneGlobal.Instance.ShowInfoMsg(SysMsgID.BuyCharacterFailure);
						return;
					}
					else
					{
						AskBuyCharacter();
					}
				};

				SceneGlobal.Instance.Currency.EnsureBalance(CurrencyType.Gem, selectRow.unlockPrice , enoughGemOperation );
				return;
			}

			// 发送到服务端
			OwnershipRpcRequest request = Player.Instance.PlayerOwnership.BuyCharacter(panelCharSelect.SelectCharID);
			// The request takes the selection row id; this coroutine only handles a timeout, and
			// the result arrives through the two ownership events registered next.
			StartCoroutine(WaitOwnershipRpcReq(request));
			// Each result handler removes both listeners, so one pair is registered per purchase
			// attempt.
			Player.Instance.PlayerOwnership.Event.AddListener(OwnershipEventType.BUY_CHARACTER, BuyCharacterFin);
			Player.Instance.PlayerOwnership.Event.AddListener(OwnershipEventType.BUY_CHARACTER_ERROR, BuyCharacterFinError);
		}


		/// <summary>
		/// Preloads all models only while the player's CharId is 0, then removes itself from
		/// GET_OWNERSHIP_DATA so it runs once per registration.
		/// </summary>
		private void StartPrologue(OwnershipEvent evt)
		{
			if (Player.Instance.PlayerCommonInfo.CharId == 0)
			{
				PreLoadAllModel ();
			}
			Player.Instance.PlayerOwnership.Event.RemoveListener(OwnershipEventType.GET_OWNERSHIP_DATA, StartPrologue);
		}

		/// <summary>
		/// 购买角色-成功购买回调
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void BuyCharacterFin(OwnershipEvent evt)
		{
			// Refreshing the shown data switches the button label and lock overlay now that the
			// character is owned.
			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			this.SetSelectCharPanelShowData (panelCharSelect.SelectCharID);

			CharSelectDesignTable charSelectTable = DesignTableManager.Instance.GetDesignTable<CharSelectDesignTable> ();
			int[] charSelectId = charSelectTable.GetAllID();
			List<int> myChars =  Player.Instance.PlayerOwnership.GetCharacters();

			// Only the selected row's ownership can have changed, so only its lock state is
			// updated.
			for( int i=0; i<charSelectId.Length; i++ )
			{
				int itemCharSelectId = charSelectId [i];
				if(itemCharSelectId==panelCharSelect.SelectCharID)
				{
					CharSelectDesignData selectRow = charSelectTable.GetDesignData(itemCharSelectId);
					panelCharSelect.SetSelectKnightUILock ( itemCharSelectId , !myChars.Contains(selectRow.charID) );
					break;
				}
			}
			Player.Instance.PlayerOwnership.Event.RemoveListener(OwnershipEventType.BUY_CHARACTER, BuyCharacterFin);
			Player.Instance.PlayerOwnership.Event.RemoveListener(OwnershipEventType.BUY_CHARACTER_ERROR, BuyCharacterFinError);
		}

		/// <summary>
		/// 角色购买失败
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void BuyCharacterFinError(OwnershipEvent evt)
		{
			SceneGlobal.Instance.ShowInfoMsg(SysMsgID.BuyCharacterFailure);
			Log.Error(evt.Exception.ToString());
			Player.Instance.PlayerOwnership.Event.RemoveListener(OwnershipEventType.BUY_CHARACTER, BuyCharacterFin);
			Player.Instance.PlayerOwnership.Event.RemoveListener(OwnershipEventType.BUY_CHARACTER_ERROR, BuyCharacterFinError);
		}

		/// <summary>
		/// Handles completion of the chosen-character request: hides the indicator, records the
		/// choice in SelectedCharID and finishes the scene.
		/// </summary>
		private void SetCharIdComplete( CommonInfoEvent evt )
		{
			SceneGlobal.Instance.ConnectingWordActive (false);
			Player.Instance.PlayerCommonInfo.Event.RemoveListener (CommonInfoEvent.SET_CHAR_ID_COMPLETE, SetCharIdComplete);

			PanelCharSelect panelCharSelect = SingletonBase<PanelManager>.Instance.GetPanel ("panel_charselect_new") as PanelCharSelect;
			this.SelectedCharID = panelCharSelect.SelectCharID;

			// Drops the pending two-second CloseTips and closes any tooltip now, before the scene
			// reports done.
			this.CancelInvoke ();
			this.CloseTips ();
			IsDone = true;
		}

		/// <summary>
		/// Loading entry for players without a character: ownership data and time-point unlock
		/// state are fetched in sequence before any model is built, so lock states are current.
		/// Either timeout returns to the initial screen.
		/// </summary>
		private IEnumerator PreDoWhenEnable()
		{
			// (1) 获取拥有角色
			GetOwnershipRpcRequest request = Player.Instance.PlayerOwnership.SendGetOwnershipData();
			while(!request.IsDone)
			{
				yield return null;
			}
			if (request.TimeOut)
			{
				SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}
			// (2) 获取解禁状态
			PollOwnershipRpcRequest requestTimePointUnlock = Player.Instance.PlayerOwnership.PollOwnershipRequest();
			while(!requestTimePointUnlock.IsDone)
			{
				yield return null;
			}
			if (requestTimePointUnlock.TimeOut)
			{
				SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit ();
				yield break;
			}
			if (preLoadCount >= GetPreLoadBuildModelCount ())
			{
				// The models are cached from an earlier visit, so their share of the progress is
				// added at once.
				Progress += 0.75f;
				this.LoadSceneBgm ();
			}
			else
			{
				this.PreLoadAllModel ();
			}
		}

		/// <summary>
		/// A null request ends at once; otherwise it waits and reacts only to a timeout.
		/// </summary>
		private IEnumerator WaitOwnershipRpcReq(OwnershipRpcRequest req)
		{
			if (req == null) { yield break; }
			while (!req.IsDone) { yield return null; }
			if (req.TimeOut) { SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit(); yield break; }
		}


		#endregion
	}

	/// <summary>
	/// Payload for the scene's dispatcher with an optional value; the scene sends it without a
	/// value on activation.
	/// </summary>
	public sealed class SubScenePrologueEvent : EventBase
	{
		private object _value;

		public object Value
		{
			get
			{
				return _value;
			}
		}

		public SubScenePrologueEvent()
		{
		}

		public SubScenePrologueEvent(object value)
		{
			_value = value;
		}
	}

}
