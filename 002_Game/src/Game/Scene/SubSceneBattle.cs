/*
 * Runs the battle scene. When the scene is enabled it registers battle-model listeners and sends a
 * clothes request followed by a status-verify request. The SET_INFO_COMPLETE event then starts a
 * TaskAggregator that loads both panels, the direction prefab, the field scene, effect and skill
 * data, music, and each side's knight, mount and weapon before wiring them into a BattleScript.
 * Once every task reports done, the scene is enabled and the assist page is shown after the script
 * is ready and the scene transition has ended. Each START_PERFORM event builds a clip list from
 * storyboard groups, the skill and the round result, plays it, and polls the playing clip to drop
 * a black curtain near the end of the last clip. Afterwards either the result page with a victory
 * or loss clip follows, or the assist page returns; disabling the scene removes listeners, stops
 * coroutines and destroys everything loaded.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using TitanUtil;

using Game.Backpack.Stash;

using Game.Battle;

using Game.Core.Asset;

using Game.Core.Audio;

using Game.Core.Common;

using Game.Core.Extension;

using Game.Core.Form;

using Game.Core.Gui.Panel;

using Game.Core.Model.Character;

using Game.Core.Model.Item;

using Game.Core.Scene;

using Game.Gui.Panel;

using Game.Form.Table;

using Game.Play;
using Game.Play.Battle;
using Game.Play.Clothes;

using Game.Scene.SubScene;

namespace Game.Scene
{
	// Scene for battle
	public sealed class SubSceneBattle : SceneBase
	{

		//==========================================================================
		#region Constant, Enum, Const Field

		// Constant definition

		private const int _RENDER_QUEUE = 2502;

		/// <summary>
		/// Storyboard group whose clips for the current round open every performance;
		/// GetPerformClip reads this group before any skill clips.
		/// </summary>
		private const int _DEFAULT_CLIP_GROUP_BASE = 100;

		/// <summary>
		/// Storyboard group used for the skill section when no SkillInfo was preloaded for the
		/// performed skill, for example when the skill ID is 0 or its table row has no storyboard.
		/// </summary>
		private const int _DEFAULT_CLIP_GROUP_SKILL = 101;

		/// <summary>
		/// Seconds before the end of the black-curtain camera clip at which ShowBlackCurtain shows
		/// the curtain; with a 3.0 s clip the curtain appears once the clip time reaches 2.5 s.
		/// </summary>
		private const float _BLACK_CURTAIN_ADVANCE = 0.5f;

		/// <summary>
		/// Seconds that ShowBattleEndTutorial waits after the victory clip starts before running
		/// the BattleEnd tutorial step.
		/// </summary>
		private const float _TUTORIAL_DELAY_WIN = 4.0f;

		/// <summary>
		/// Same wait after the loss clip starts, shorter than the victory one.
		/// </summary>
		private const float _TUTORIAL_DELAY_LOSS = 1.5f;

		// Enum definition

		// Following are enums used by TaskAggregator
		private enum ModelType
		{
			/// <summary>
			/// Values are boxed into task and builder argument arrays and read back with
			/// (ModelType)((int)args[n]); in LoadCharModel, Knight selects the bat-prefixed base,
			/// default body and controller, and any other value selects the rid-prefixed ones.
			/// </summary>
			Knight,
			Mount,
			Weapon
		}

		#endregion Constant, Enum, Const Field



		//==========================================================================
		#region Variable

		// Cache Gameobject

		[SerializeField]
		private GameObject _panelAnchorBattle;

		/// <summary>
		/// Parent transforms for panel_battle and panel_skill, passed as args[1] to LoadPanelData.
		/// </summary>
		[SerializeField]
		private GameObject _panelAnchorSkill;

		// Cache Component

		[SerializeField]
		private Camera _uiCamera;

		// Reference Script

		private PanelBattle _panelBattle;

		/// <summary>
		/// Both panel references are assigned only in PanelPreloaded, so any code that runs before
		/// the panel tasks finish sees null; most callers check for it.
		/// </summary>
		private PanelSkill _panelSkill;

		/// <summary>
		/// Instantiated direction prefab; DoInitBattleScript attaches the BattleScript to it, so
		/// when it failed to load no performance runs.
		/// </summary>
		private GameObject _directionData;

		/// <summary>
		/// Instantiated field scene whose SceneRenderSettingConfig component sets the render
		/// settings and lightmaps.
		/// </summary>
		private GameObject _fieldModelData;

		/// <summary>
		/// Set in DoInitBattleScript and cleared in StopPerform; DoShowAssistPage and
		/// CheckPlayingClip skip their waiting loops when it is null.
		/// </summary>
		private BattleScript _battleScript;

		/// <summary>
		/// Passed with the headshot and skill data to BattleScript.SetEffectInfo.
		/// </summary>
		private FieldEffectInfo _fieldEffectData;

		private HeadshotInfo _headshotData;

		/// <summary>
		/// Keyed by perform (storyboard) index from GetPerformIndex, not by skill ID; its Count is
		/// also how OnSkillDataLoaded tells that every requested skill asset has arrived.
		/// </summary>
		private Dictionary<int, SkillInfo> _skillData = new Dictionary<int, SkillInfo>();

		// BGM, Voice

		private AudioCtrl _bgm;

		/// <summary>
		/// Random battle track chosen in LoadBgmData and first played by DoShowAssistPage.
		/// </summary>
		private string _rndBgmName;

		/// <summary>
		/// Voice controller rebuilt on each LoadVoiceData call and parented under the audio
		/// listener.
		/// </summary>
		private AudioCtrl _voice;

		/// <summary>
		/// Name of the clip whose start makes CheckPlayingClip launch ShowBlackCurtain; normally
		/// the last clip of the current performance list.
		/// </summary>
		private string _blackCurtainClip;

		// Model

		private CharCtrl[] _knights = new CharCtrl[2]; // 0: player; 1: enemy

		/// <summary>
		/// Indexed like _knights: 0 for the player, 1 for the enemy.
		/// </summary>
		private CharCtrl[] _mounts = new CharCtrl[2];

		/// <summary>
		/// Indexed like _knights; filled by GetWeaponModel.
		/// </summary>
		private ItemCtrl[] _weapons = new ItemCtrl[2];

		/// <summary>
		/// True from the start of LoadVoiceData until GetVoice runs or an early exit clears it;
		/// StartPerform waits on it before showing the dialogue.
		/// </summary>
		private bool _isLoadingVoice;

		/// <summary>
		/// Reset in Init and set by OnSceneSwitched; DoShowAssistPage will not show the assist page
		/// until it is true.
		/// </summary>
		private bool _isSceneSwitched;

		/// <summary>
		/// True while the attribute tooltip is open, so that skill-bar clicks do not replace or
		/// close it.
		/// </summary>
		private bool _isAttrToolTipDisplaying;

		#endregion Variable



		//==========================================================================
		#region MonoBehaviour Messages

		public SubSceneBattle() : base() {}

		// OnSceneAwake() is called when the scene is being loaded.
		protected override void OnSceneAwake()
		{
			SceneName = "battle";
		}

		// OnSceneStart() is called before the first frame update on which the script is enabled.
		protected override void OnSceneStart() {}

		// OnSceneUpdate() is called once per frame.
		protected override void OnSceneUpdate() {}

		// OnSceneEnabled() is called when the scene becomes enabled or active.
		protected override void OnSceneEnabled()
		{
			// init scene
			Init();

			// Init runs first so the battle-model listeners are attached before these requests can
			// get replies.
			StartCoroutine(SendRpcRequest());
		}

		// OnSceneDisabled() is called when the scene becomes disabled or inactive.
		protected override void OnSceneDisabled()
		{
			// uninit scene
			UnInit();

			// Runs after UnInit has detached listeners; StopPerform stops the coroutines and
			// destroys all loaded objects.
			StopPerform();
		}

		// OnSceneDestroy() is called when the scene or the game ends.
		protected override void OnSceneDestroy()
		{
			// During game shutdown the method returns without touching the panel fields.
			if (GameRuntime.IsShuttingDown)
				return;

			_panelBattle = null;
			_panelSkill = null;
		}

		// OnScenePreload is only called by loading scene thread
		protected override void OnScenePreload() {}

		// OnSceneSwitched() is called after scene transition
		protected override void OnSceneSwitched()
		{
			// Releases the wait in DoShowAssistPage.
			_isSceneSwitched = true;
		}

		#endregion MonoBehaviour Messages



		//==========================================================================
		#region Logic

		private void PreloadBattleData()
		{
			// Get usable skill list
			List<int> usableSkillList = SingletonBase<Player>.Instance.PlayerBattle.BaseInfo.usableSkill;
			// Collects distinct nonzero perform indexes; a skill without a storyboard gives 0 and
			// is left out, so LoadSkillData never requests an asset named "0". For example, usable
			// skills mapping to indexes 4, 4 and 0 give the list [4].
			List<int> performIndexList = new List<int>();

			for (int i = 0; i < usableSkillList.Count; i++)
			{
				int performIndex = GetPerformIndex(usableSkillList[i]);

				if (!performIndexList.Contains(performIndex) && performIndex != 0)
					performIndexList.Add(performIndex);
			}

			// Prepare model info
			ModelInfo playerModelInfo = GetPlayerModelInfo();
			// Model names are read now, before any task runs; empty names are replaced by default
			// models inside the loaders.
			ModelInfo enemyModelInfo = GetEnemyModelInfo();

			// Preload data
			TaskAggregator preloadBattleData = new TaskAggregator();

			// Each task receives its TaskHandle followed by the extra arguments given here.
			// InitBattleScript, numbered 3, reads _directionData, the effect and skill data and
			// the six models stored by the tasks numbered 1 and 2, so it has to stay after them.
			preloadBattleData.AddTaskToExecute(LoadPanelData, 0, "panel_battle", _panelAnchorBattle.transform);
			preloadBattleData.AddTaskToExecute(LoadPanelData, 0, "panel_skill", _panelAnchorSkill.transform);

			preloadBattleData.AddTaskToExecute(LoadDirectionData, 1);
			preloadBattleData.AddTaskToExecute(LoadFieldModelData, 1);
			preloadBattleData.AddTaskToExecute(LoadFieldEffectData, 1);
			preloadBattleData.AddTaskToExecute(LoadHeadshotEffectData, 1);
			preloadBattleData.AddTaskToExecute(LoadSkillData, 1, performIndexList);
			preloadBattleData.AddTaskToExecute(LoadBgmData, 1);

			// The third argument is the side: 0 for the player and 1 for the enemy. It indexes
			// _knights, _mounts and _weapons.
			preloadBattleData.AddTaskToExecute(LoadCharModel, 2, 0, ModelType.Knight, playerModelInfo.KnightModel, playerModelInfo.KnightMaterial);
			preloadBattleData.AddTaskToExecute(LoadCharModel, 2, 0, ModelType.Mount, playerModelInfo.HorseModel, playerModelInfo.HorseMaterial);
			preloadBattleData.AddTaskToExecute(LoadWeaponModel, 2, 0, playerModelInfo.WeaponModel, playerModelInfo.WeaponMaterial);
			preloadBattleData.AddTaskToExecute(LoadCharModel, 2, 1, ModelType.Knight, enemyModelInfo.KnightModel, enemyModelInfo.KnightMaterial);
			preloadBattleData.AddTaskToExecute(LoadCharModel, 2, 1, ModelType.Mount, enemyModelInfo.HorseModel, enemyModelInfo.HorseMaterial);
			preloadBattleData.AddTaskToExecute(LoadWeaponModel, 2, 1, enemyModelInfo.WeaponModel, enemyModelInfo.WeaponMaterial);

			preloadBattleData.AddTaskToExecute(InitBattleScript, 3);

			// PreLoadDone runs once every task has passed its handle to SetTaskDone; a task that
			// never marks its handle done keeps the scene from being enabled.
			preloadBattleData.ExecuteAll(PreLoadDone);
		}

		/// <summary>
		/// Every loader finishes through this method with the handle it received, and the scene's
		/// Progress is copied from that handle after each completion.
		/// </summary>
		private void SetTaskDone(TaskHandle handle)
		{
			handle.Done();
			Progress = handle.Progress;
		}

		/// <summary>
		/// PreLoadDone() is called after all tasks are done
		/// </summary>
		/// <param name="args"></param>
		private void PreLoadDone(params object[] args)
		{
			// The scene is enabled first; the assist page then waits for the scene transition in
			// DoShowAssistPage.
			SingletonBase<SceneManager>.Instance.EnableScene();

			StartCoroutine(DoShowAssistPage());
		}

		/// <summary>
		/// Puts the script into assist selection and waits one frame at a time until the script is
		/// ready and the scene transition has ended. Without a BattleScript, the wait is skipped
		/// and only the music and page are shown.
		/// </summary>
		private IEnumerator DoShowAssistPage()
		{
			if (_battleScript != null)
			{
				_battleScript.SetToAssistSelection();

				while (!_battleScript.IsReadyForAssist || !_isSceneSwitched)
				{
					yield return null;
				}
			}

			// PlayBgm does not restart a track that is already playing, so later rounds keep the
			// same music running.
			PlayBgm(_rndBgmName);

			ShowAssistPage();
		}

		/// <summary>
		/// Fills the skill panel from the current BaseInfo, hides the faster button while the
		/// player chooses, and runs round-specific tutorial steps.
		/// </summary>
		private void ShowAssistPage()
		{
			BattleBaseInfo info = SingletonBase<Player>.Instance.PlayerBattle.BaseInfo;

			// Show Assist Page
			if (_panelSkill != null)
			{
				_panelSkill.SetInfo(info);
				_panelSkill.DoShowAssistPage();
			}

			if (_panelBattle != null)
				_panelBattle.ActiveFasterButton(false);

			// With no points recorded the round is 1, and the BattleStart tutorial step runs; with
			// one point it is 2, and the second-round step runs.
			int round = info.point.Count + 1; // the current round number

			// Do tutorial when battle starts
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial() && round == 1)
				SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.BattleStart);
			
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial() && round == 2)
				SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.BattleSecnondRoundStart);
		}

		/// <summary>
		/// Runs on START_PERFORM. In normal mode it plays the first-round dialogue, then builds and
		/// starts the clip list. In skip mode it either jumps to the result when the battle is
		/// finished or returns to the assist page after a second.
		/// </summary>
		private IEnumerator StartPerform()
		{
			int knightID = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;

			BattleBaseInfo baseInfo = SingletonBase<Player>.Instance.PlayerBattle.BaseInfo;
			BattlePerformInfo performInfo = SingletonBase<Player>.Instance.PlayerBattle.PerformInfo;

			_panelBattle.SetInfo(performInfo);

			if (!SingletonBase<Player>.Instance.PlayerBattle.SkipPerform)
			{
				// No 1 is added here, unlike in ShowAssistPage; the dialogue and voice play only
				// when this value is 1.
				int round = baseInfo.point.Count; // current round
				int assistID = performInfo.assist;

				// Show dialogue
				if (round == 1)
				{
					// LoadVoiceData sets _isLoadingVoice, and the loop below waits until GetVoice
					// or an early exit clears it.
					LoadVoiceData(knightID, assistID);

					while (_isLoadingVoice)
					{
						yield return null;
					}

					_panelBattle.DoShowDialoguePage();
					PlayVoice();

					while (_panelBattle.IsShowingDialogue)
					{
						yield return null;
					}
				}

				_panelBattle.ActiveFasterButton(true);

				int skillID = performInfo.skill;
				int performSkillID = GetPerformIndex(skillID);
				// Null when no skill data was preloaded for this index, which makes GetPerformClip
				// use the default skill group.
				SkillInfo skillInfo = (_skillData.ContainsKey(performSkillID)) ? _skillData[performSkillID] : null;

				int result = performInfo.result;
				// WinRound counts as a win with neither fall nor headshot; WinFall counts as both
				// a win and a fall.
				bool isWin = IsWin((BattleResult)result);
				bool isFall = IsFall((BattleResult)result);
				bool isHeadshot = IsHeadshot((BattleResult)result);

				// Battle perform
				List<string> performClip = GetPerformClip(round, result, skillInfo);
				// The last clip becomes the black-curtain trigger that CheckPlayingClip watches
				// for.
				SetBlackCurtainClip(performClip);

				if (_battleScript != null)
				{
					// Fall and headshot animation events are set before the clips start.
					_battleScript.SetAnimationEvent(isFall, isHeadshot);
					_battleScript.StartPerform(performClip, isWin, knightID, performSkillID);

					_panelBattle.DoShowPlayerCutInPage();
				}
			}
			else
			{
				// if current state is 'result', skip battle immediately
				if (SingletonBase<Player>.Instance.PlayerBattle.IsBattleFinished)
				{
					// Skip mode with a finished battle: an empty clip list is started and the
					// curtain is tied to "appear_1", and then CheckPlayingClip moves on to the
					// result.
					List<string> performClip = new List<string>();

					_battleScript.StartPerform(performClip, true, knightID, 0);
					_blackCurtainClip = "appear_1";
				}
				else
				{
					// Wait some time to avoid that SkipPerform is controlled by some exceptional operation
					yield return new WaitForSeconds(1.0f);

					// Not finished yet: after the one-second wait the assist page is shown again,
					// and CheckPlayingClip is never started.
					ShowAssistPage();
					yield break;
				}
			}

			// Reached only when a performance was started above.
			StartCoroutine(CheckPlayingClip());
		}
		
        /// <summary>
        /// Polls the playing clip every frame while the script performs and starts at most one
        /// ShowBlackCurtain. Afterwards it shows the result if the battle is finished, or else the
        /// assist page for the next round. With no BattleScript it goes straight to that choice.
        /// </summary>
        private IEnumerator CheckPlayingClip()
		{
			string playingClip = string.Empty;
			bool isShownBlackCurtain = false;

			if (_battleScript != null)
			{
				while (_battleScript.IsPerforming)
				{
					playingClip = _battleScript.PlayingClipName;
					
					if (!isShownBlackCurtain && (playingClip == _blackCurtainClip))
					{
						StartCoroutine(ShowBlackCurtain(playingClip));
						isShownBlackCurtain = true;
					}

					yield return null;
				}
			}

			bool isFinished = SingletonBase<Player>.Instance.PlayerBattle.IsBattleFinished;

			if (isFinished)
				DoShowResult();
			else
				StartCoroutine(DoShowAssistPage()); // Show assist page if battle does not finish
        }

		/// <summary>
		/// Waits on the camera Animation until the named clip is within 0.5 s of its end, then
		/// shows the curtain and hides the faster button. A clip shorter than 0.5 s gives a
		/// negative target, for example 0.4 − 0.5 = −0.1, so the curtain shows at once. A missing
		/// camera or clip is logged, and no curtain is shown.
		/// </summary>
		private IEnumerator ShowBlackCurtain(string clip)
		{
			Animation camera = null;

			if (null != _battleScript)
				camera = _battleScript.CameraAnimation;
			
			if (null == camera)
			{
				Log.Error ("No camera data");
				yield break;
			}
			
			if (null == camera [clip])
			{
				Log.Error ("Invalid camera clip : {0}", clip);
				yield break;
			}
			
			while ((camera [clip].time) < (camera [clip].length - _BLACK_CURTAIN_ADVANCE))
			{
				yield return null;
			}

			if (_panelBattle != null)
			{
				_panelBattle.DoShowBlackCurtain();
				_panelBattle.ActiveFasterButton(false);
			}
		}

		/// <summary>
		/// Shows the result page, then plays a victory or loss clip with matching music and a
		/// delayed end tutorial.
		/// </summary>
		private void DoShowResult()
		{
			// Show result page
			BattleResultInfo resultInfo = SingletonBase<Player>.Instance.PlayerBattle.ResultInfo;

			if (_panelBattle != null)
			{
				_panelBattle.DoShowResultPage(resultInfo);
				_panelBattle.ActiveFasterButton(false);
			}

			// Show victory performance if player win
			if (_battleScript != null)
			{
				int knightID = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;

				List<string> performClip = new List<string>();

				// Any rank other than 1 takes the victory branch, and rank 1 takes the loss
				// branch. Both bgm029 and bgm025 are always added in LoadBgmData, so PlayBgm finds
				// them.
				if (resultInfo.rank != 1)
				{
					performClip.Add("victory");
					_battleScript.StartPerform(performClip, true, knightID, 0);

					PlayBgm("bgm029");

					// Do tutorial when battle ends
					StartCoroutine(ShowBattleEndTutorial(_TUTORIAL_DELAY_WIN));
				}
				else
				{
					performClip.Add("loss");
					_battleScript.StartPerform(performClip, false, knightID, 0);

					PlayBgm("bgm025");

					// Do tutorial when battle ends
					StartCoroutine(ShowBattleEndTutorial(_TUTORIAL_DELAY_LOSS));
				}
			}
		}

		/// <summary>
		/// Does nothing outside the tutorial; the delay is counted from the moment the coroutine
		/// starts.
		/// </summary>
		private IEnumerator ShowBattleEndTutorial(float delay)
		{
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
			{
				yield return new WaitForSeconds(delay);

				SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.BattleEnd);
			}
		}

		/// <summary>
		/// Runs the two requests in sequence, each polled per frame. On a timeout or error it shows
		/// a message, returns to the initial scene and stops, so the status-verify request is never
		/// sent after a failed clothes request.
		/// </summary>
		private IEnumerator SendRpcRequest()
		{
			ClothesRpcReq clothesReq = SingletonBase<Player>.Instance.PlayerClothes.SendClothesReq();

			while (!clothesReq.IsDone)
			{
				yield return null;
			}

			if (clothesReq.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}

			if (clothesReq.Error != null)
			{
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
				yield break;
			}

			BattleRpcReq battleReq = SingletonBase<Player>.Instance.PlayerBattle.SendStatusVerifyReq();

			while (!battleReq.IsDone)
			{
				yield return null;
			}

			if (battleReq.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}

			if (battleReq.Error != null)
			{
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
				yield break;
			}
		}

		/// <summary>
		/// Sends the chosen strategy and assist; failures show a message and return to the initial
		/// scene, and success needs no further handling here.
		/// </summary>
		private IEnumerator SendAssistDecidedReq(int strategy, int assistID, int assistType)
		{
			BattleRpcReq req = SingletonBase<Player>.Instance.PlayerBattle.SendAssistSelectedReq(strategy, assistID, assistType);

			while (!req.IsDone)
			{
				yield return null;
			}

			if (req.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}

			if (req.Error != null)
			{
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
			}
		}

		#endregion Logic



		//==========================================================================
		#region Event Handler

		private void OnSetInfoComplete(BattleEvent evt)
		{
			PreloadBattleData();
		}

		/// <summary>
		/// Starts the performance, then closes the strategy tutorial and any tooltip, and clears
		/// the tooltip flag so skill-bar clicks work again.
		/// </summary>
		private void OnStartPerform(BattleEvent evt)
		{
			StartCoroutine(StartPerform());

			// Close 'Strategy' tutorial
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
				SingletonBase<SceneGlobal>.Instance.CloseTutorial();
		
			// Close attribute tooltip
			SingletonBase<SceneGlobal>.Instance.CloseToolTip();
			_isAttrToolTipDisplaying = false;
		}

		/// <summary>
		/// The event argument is not read, which is why OnResultFinished can pass null.
		/// </summary>
		private void OnSetIsDone(BattleEvent evt)
		{
			IsDone = true;

			// Close tutorial
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
				SingletonBase<SceneGlobal>.Instance.CloseTutorial();
		}

		#endregion Event Handler



		//==========================================================================
		#region Preload Data

		private void LoadPanelData(TaskHandle handle, params object[] args)
		{
			// Argument order matches the AddTaskToExecute calls in PreloadBattleData: panel name,
			// then anchor.
			string panelName = (string)args[0];
			Transform panelAnchor = (Transform)args[1];

			// The handle travels as the callback argument and comes back as args[0] in
			// PanelPreloaded.
			SingletonBase<PanelManager>.Instance.LoadPanelAndActive(panelName, panelAnchor, PanelPreloaded, handle);
		}

		/// <summary>
		/// Stores and initialises the panel by name, activates it and marks the task done; on a
		/// load exception it only logs and returns before SetTaskDone.
		/// </summary>
		private void PanelPreloaded(string panelName, GameObject panelGo, PanelException exception, object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (exception != null)
			{
				Log.Error(exception.ToString());
				return;
			}

			switch (panelName)
			{
				case "panel_battle":
					_panelBattle = panelGo.GetComponent<PanelBattle>();
					InitPanelBattle();
					break;
				case "panel_skill":
					_panelSkill = panelGo.GetComponent<PanelSkill>();
					InitPanelSkill();
					break;
				default:
					Log.Error("Unexpected panel name: {0}", panelName);
					break;
			}

			// The panel is activated only after its listeners and tables are set.
			panelGo.SetActive(true);
			SetTaskDone(handle);
		}

		/// <summary>
		/// The HasListener checks keep a single registration even if this runs more than once on
		/// the same panel.
		/// </summary>
		private void InitPanelBattle()
		{
			if (_panelBattle != null)
			{
				if (!_panelBattle.Event.HasListener(PanelBattleEventType.FASTER_ON_PRESS, OnFasterButtonClicked))
					_panelBattle.Event.AddListener(PanelBattleEventType.FASTER_ON_PRESS, OnFasterButtonClicked);

				if (!_panelBattle.Event.HasListener(PanelBattleEventType.RESULT_ON_FINISHED, OnResultFinished))
					_panelBattle.Event.AddListener(PanelBattleEventType.RESULT_ON_FINISHED, OnResultFinished);
			
				// The battle panel receives the tables it reads for dialogue, characters, enemies,
				// items, skills and values.
				_panelBattle.SetDesignTable
				(
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<AssistDialogueDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<DialogueDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<EnemyDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<SkillDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>()
				);
			}
		}

		/// <summary>
		/// Registers the strategy, tooltip and skill-bar handlers once, hands over the tables, and
		/// gives the panel the UI camera.
		/// </summary>
		private void InitPanelSkill()
		{
			if (_panelSkill != null)
			{
				if (!_panelSkill.Event.HasListener(PanelSkillEventType.STRATEGY_ON_CLICK, OnStrategySelected))
					_panelSkill.Event.AddListener(PanelSkillEventType.STRATEGY_ON_CLICK, OnStrategySelected);

				if (!_panelSkill.Event.HasListener(PanelSkillEventType.OPEN_TOOL_TIP_ON_CLICK, OnOpenToolTip))
					_panelSkill.Event.AddListener(PanelSkillEventType.OPEN_TOOL_TIP_ON_CLICK, OnOpenToolTip);

				if (!_panelSkill.Event.HasListener(PanelSkillEventType.SKILL_BAR_ON_CLICK, OnClickSkillBar))
					_panelSkill.Event.AddListener(PanelSkillEventType.SKILL_BAR_ON_CLICK, OnClickSkillBar);

				_panelSkill.SetDesignTable
				(
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<AttupDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<EnemyDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemBattleAidDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<SkillDesignTable>()
				);

				_panelSkill.SetUICamera(_uiCamera);
			}
		}

		/// <summary>
		/// Copies only the non-null carried battle aids as slot key to item id; it returns an empty
		/// dictionary when none are carried.
		/// </summary>
		private Dictionary<int, int> GetEquippedAssist()
		{
			Dictionary<int, int> assistIDList = new Dictionary<int, int>();

			Dictionary<int, VrItem> battleAidList = SingletonBase<Player>.Instance.PlayerBackpack.GetBattleAidCarries();

			foreach (int key in battleAidList.Keys)
			{
				if (battleAidList[key] != null)
					assistIDList.Add(key, battleAidList[key].id);
			}

			return assistIDList;
		}

		/// <summary>
		/// evt.Value must be a boxed bool; it switches the script's faster mode on or off.
		/// </summary>
		private void OnFasterButtonClicked(PanelBattleEvent evt)
		{
			bool isActive = (bool)evt.Value;

			_battleScript.OnFasterMode(isActive);
		}

		/// <summary>
		/// Ends the scene only when the victory or loss clip has finished; if the result panel
		/// finishes while the script still performs, nothing happens.
		/// </summary>
		private void OnResultFinished(PanelBattleEvent evt)
		{
			if ((_battleScript == null) || _battleScript.IsPerforming)
				return;

			OnSetIsDone(null);
		}

		/// <summary>
		/// The panel sends strategy, assist ID and assist type as boxed ints in Value1 to Value3.
		/// </summary>
		private void OnStrategySelected(PanelSkillEvent evt)
		{
			int strategy = (int)evt.Value1;
			int assistID = (int)evt.Value2;
			int assistType = (int)evt.Value3;
			StartCoroutine(SendAssistDecidedReq(strategy, assistID, assistType));

			// Close 'Strategy' tutorial
			if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
				SingletonBase<SceneGlobal>.Instance.CloseTutorial();
		}

		/// <summary>
		/// On show, the flag is set before the message ID is checked, so even an unknown ID blocks
		/// skill-bar tooltips until the panel sends a hide.
		/// </summary>
		private void OnOpenToolTip(PanelSkillEvent evt)
		{
			bool visible = (bool)evt.Value1;

			if (visible)
			{
				_isAttrToolTipDisplaying = true;

				int sysMsgID = (int)evt.Value2;
				
				SysMsgDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();

				if ((designTable == null) || !designTable.IsIDExist(sysMsgID))
					return;

				SingletonBase<SceneGlobal>.Instance.ShowToolTip(designTable.GetDesignData(sysMsgID).text);
			}
			else
			{
				_isAttrToolTipDisplaying = false;
				SingletonBase<SceneGlobal>.Instance.CloseToolTip();
			}
		}

		/// <summary>
		/// Value1 says show or hide, and on show Value2 carries the tooltip text.
		/// </summary>
		private void OnClickSkillBar(PanelSkillEvent evt)
		{
			// If attribute tooltip is displaying, ignore clicking on skill bar
			if (_isAttrToolTipDisplaying)
				return;

			bool visible = (bool)evt.Value1;

			if (visible)
			{
				string skillTooltip = (string)evt.Value2;
				SingletonBase<SceneGlobal>.Instance.ShowToolTip(skillTooltip);
			}
			else
			{
				SingletonBase<SceneGlobal>.Instance.CloseToolTip();
			}
		}

		/// <summary>
		/// Called by BattleScript as each clip starts. "appear_2" shows the enemy cut-in, and
		/// otherwise a swap clip shows the damage page. Independently of both, the current skill's
		/// first clip shows the skill name.
		/// </summary>
		private void OnClipStartToPlay(BattleScriptEvent evt)
		{
			if (_panelBattle == null)
				return;

			BattleExpressionDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BattleExpressionDesignTable>();
			string clip = (string)evt.Value;

			if (clip == "appear_2")
				_panelBattle.DoShowEnemyCutInPage();
			else if ((designTable != null) && (designTable.IsSwapClip(clip)))
				_panelBattle.DoShowDamagePage();

			if (IsSkillFirstClip(clip))
				_panelBattle.DoShowSkillname();
		}

		/// <summary>
		/// Flashes the damage effect on each wound event from the script.
		/// </summary>
		private void OnWoundTriggered(BattleScriptEvent evt)
		{
			if (_panelBattle == null)
				return;

			_panelBattle.DoShowDamageShining();
		}

		#endregion Event Handler



		//==========================================================================
		#region Preload Data

		private void LoadFieldEffectData(TaskHandle handle, params object[] args)
		{
			// Loads the field effect ScriptableObject with the handle as the callback argument.
			System.Type assetType = TypeControl.ScriptableObject;
			AssetUri uri = new AssetUri("data/batscene_data/fieldeffect_info", "fieldeffect_info", assetType);

			SingletonBase<AssetsManager>.Instance.GetObject(uri, OnFieldEffectDataLoaded, handle);
		}

		/// <summary>
		/// On failure the field stays as it was, but the task is still marked done so preloading
		/// carries on.
		/// </summary>
		private void OnFieldEffectDataLoaded(AssetData assetData, AssetException assetException, object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (assetException != null)
			{
				Log.Error(assetException.ToString());
			}
			else
			{
				_fieldEffectData = assetData.Asset as FieldEffectInfo;
			}

			SetTaskDone(handle);
		}

		/// <summary>
		/// Loads the headshot ScriptableObject the same way as the field effect data.
		/// </summary>
		private void LoadHeadshotEffectData(TaskHandle handle, params object[] args)
		{
			System.Type assetType = TypeControl.ScriptableObject;
			AssetUri uri = new AssetUri("data/batscene_data/headshot_info", "headshot_info", assetType);

			SingletonBase<AssetsManager>.Instance.GetObject(uri, OnHeadshotEffectDataLoaded, handle);
		}

		/// <summary>
		/// Like the field effect callback, this marks the task done whether or not the load
		/// succeeded.
		/// </summary>
		private void OnHeadshotEffectDataLoaded(AssetData assetData, AssetException assetException, object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (assetException != null)
			{
				Log.Error(assetException.ToString());
			}
			else
			{
				_headshotData = assetData.Asset as HeadshotInfo;
			}

			SetTaskDone(handle);
		}

		/// <summary>
		/// Loads the direction prefab that later hosts the BattleScript.
		/// </summary>
		private void LoadDirectionData(TaskHandle handle, params object[] args)
		{
			System.Type assetType = TypeControl.Prefab;
			AssetUri uri = new AssetUri("art/battle_info", "_battle", assetType);

			SingletonBase<AssetsManager>.Instance.GetObject(uri, OnDirectionDataLoaded, handle);
		}

		/// <summary>
		/// The prefab is instantiated and parented under this scene, and StopPerform destroys the
		/// copy explicitly.
		/// </summary>
		private void OnDirectionDataLoaded(AssetData assetData, AssetException assetException, object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (assetException != null)
			{
				Log.Error(assetException.ToString());
			}
			else
			{
				_directionData = Object.Instantiate(assetData.Asset) as GameObject;
				_directionData.transform.parent = this.transform;
			}

			SetTaskDone(handle);
		}

		private void LoadFieldModelData(TaskHandle handle, params object[] args)
		{
			// PreloadBattleData passes no name, so GetFieldName decides; an empty result falls
			// back to "scene_b01".
			string fieldName = (args.Length == 0) ? GetFieldName() : (string)args[0];

			if (string.IsNullOrEmpty(fieldName))
				fieldName = "scene_b01";

			// For example, "scene_b01" gives the directory art/scene/scene_b01 and the asset name
			// scene_b01.
			string assetDirectory = string.Format("art/scene/{0}", fieldName);
	
			System.Type assetType = TypeControl.Prefab;
			AssetUri uri = new AssetUri(assetDirectory, fieldName, assetType);

			SingletonBase<AssetsManager>.Instance.GetObject(uri, OnFieldModelDataLoaded, handle);
		}

		private void OnFieldModelDataLoaded(AssetData assetData, AssetException assetException, object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (assetException != null)
			{
				Log.Error(assetException.ToString());
			}
			else
			{
				// After instantiation, the field's SceneRenderSettingConfig is applied through the
				// scene manager.
				_fieldModelData = Object.Instantiate(assetData.Asset) as GameObject;
				_fieldModelData.transform.parent = this.transform;

				SceneRenderSettingConfig sceneRenderSetting = _fieldModelData.GetComponent<SceneRenderSettingConfig>();
				SingletonBase<SceneManager>.Instance.SetRanderSettingAndLightMap(sceneRenderSetting);
			}

			SetTaskDone(handle);
		}

		/// <summary>
		/// Sends one request per perform index, all sharing the same handle, and passes the list
		/// size so the callbacks can tell when all have arrived. An empty list marks the task done
		/// at once.
		/// </summary>
		private void LoadSkillData(TaskHandle handle, params object[] args)
		{
			List<int> skillIDList = (List<int>)args[0];

			if (skillIDList.Count != 0)
			{
				for (int i = 0; i < skillIDList.Count; i++)
				{
					int skillID = skillIDList[i];
					int skillIDCount = skillIDList.Count;

					string assetDirectory = "data/batscene_data/skill_info";
					string assetName = skillIDList[i].ToString();
					System.Type assetType = TypeControl.ScriptableObject;

					AssetUri uri = new AssetUri(assetDirectory, assetName, assetType);

					SingletonBase<AssetsManager>.Instance.GetObject(uri, OnSkillDataLoaded, handle, skillID, skillIDCount);
				}
			}
			else
			{
				SetTaskDone(handle);
			}
		}

		/// <summary>
		/// Marks the task done when _skillData.Count equals the expected count. For [4, 9], the
		/// first callback gives 1 against 2 and the second gives 2 against 2, so the task
		/// completes. A duplicate ID lowers the expected count by one. This relies on _skillData
		/// being empty at the start, which StopPerform ensures.
		/// </summary>
		private void OnSkillDataLoaded(AssetData assetData, AssetException assetException, object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (assetException != null)
			{
				Log.Error(assetException.ToString());
			}

			int skillID = (int)args[1];
			int skillIDCount = (int)args[2];

			SkillInfo info = assetData.Asset as SkillInfo;

			if (!_skillData.ContainsKey(skillID))
			{
				_skillData.Add(skillID, info);
			}
			else
			{
				// Same skill ID will only be preloaded once
				skillIDCount--;
			}

			if (skillIDCount == _skillData.Count)
				SetTaskDone(handle);
		}

		/// <summary>
		/// Builds a knight or mount: an empty model name falls back to the default body, and the
		/// type picks the bat or rid base, prefix and animation controller.
		/// </summary>
		private void LoadCharModel(TaskHandle handle, params object[] args)
		{
			int modelSide = (int)args[0];
			ModelType type = (ModelType)((int)args[1]);
			string modelName = (string)args[2];
			string materialName = (string)args[3];

			if (string.IsNullOrEmpty(modelName))
				modelName = (type == ModelType.Knight) ? "bat_mio01_body" : "rid_00000_body"; // default body is 'bat_mio01_body or 'rid_00000_body'
		
			string charType = (type == ModelType.Knight) ? "bat" : "rid";
		
			string charBase = (type == ModelType.Knight) ? "bat_00000_body" : "rid_00000_body";

			string charAnimCtrl = (type == ModelType.Knight) ? "bat_controller_00" : "rid_controller_00";
		
			// The base part is added before the body, and Build calls GetCharModel with the
			// handle, side, type and material name.
			CharBuilder builder = new CharBuilder(CharType.Bat, charType);
			builder.AddPartToBuild(CharPartType.Base, charBase);
			builder.AddPartToBuild(CharPartType.Body, modelName);
			builder.SetAnimCtrller(charAnimCtrl);

			builder.Build(GetCharModel, handle, modelSide, type, materialName);
		}

		private void LoadWeaponModel(TaskHandle handle, params object[] args)
		{
			int modelSide = (int)args[0];
			string modelName = (string)args[1];
			string materialName = (string)args[2];

			if (string.IsNullOrEmpty(modelName))
				modelName = "weapon_01";

			ItemBuilder builder = new ItemBuilder(modelName);
			builder.Build(GetWeaponModel, handle, modelSide, materialName);
		}

		/// <summary>
		/// On failure it retries LoadCharModel with the default body and no material, keeping the
		/// same handle, so the task completes only when a model is stored. On success it stores the
		/// model by side and type, swaps the body material when one is named and available, and
		/// sets the body render queue to 2502.
		/// </summary>
		private void GetCharModel(CharCtrl charCtrller, CharException charException, params object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];
			int modelSide = (int)args[1];
			ModelType type = (ModelType)((int)args[2]);
			string materialName = (string)args[3];

			if (charException != null)
			{
				// Create character model failed, use default model
				Log.Error(charException.ToString());

				if (type == ModelType.Knight)
					LoadCharModel(handle, modelSide, type, "bat_mio01_body", string.Empty); // default body is 'bat_mio01_body'
				else
					LoadCharModel(handle, modelSide, type, "rid_00000_body", string.Empty); // modify used model if added
			}
			else
			{
				Log.Info("{0}", charCtrller);

				if (type == ModelType.Knight)
					_knights[modelSide] = charCtrller;
				else
					_mounts[modelSide] = charCtrller;

				// Alter main material
				if (!string.IsNullOrEmpty(materialName))
				{
					if (charCtrller.HasMaterialToAlter(CharPartType.Body, materialName))
						charCtrller.AlterMainMaterial(CharPartType.Body, materialName, true);
					else
						Log.Error("Wrong material name: {0}", materialName);
				}

				// Reset RenderQueue
				charCtrller.OverrideMaterialRenderQueue(CharPartType.Body, _RENDER_QUEUE);

				SetTaskDone(handle);
			}
		}

		/// <summary>
		/// Same flow as GetCharModel for weapons: a failure retries with weapon_01, and success
		/// stores the weapon, swaps the material if possible and sets the render queue to 2502.
		/// </summary>
		private void GetWeaponModel(ItemCtrl itemCtrller, Game.Core.Model.Item.ItemException itemException, params object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];
			int modelSide = (int)args[1];
			string materialName = (string)args[2];

			if (itemException != null)
			{
				// Create model failed, use default model
				Log.Error(itemException.ToString());
				LoadWeaponModel(handle, modelSide, "weapon_01", string.Empty); // modify used model if added
			}
			else
			{
				Log.Info("{0}", itemCtrller);

				_weapons[modelSide] = itemCtrller;

				// Alter main material
				if (!string.IsNullOrEmpty(materialName))
				{
					if (itemCtrller.HasMaterialToAlter(materialName))
						itemCtrller.AlterMainMaterial(materialName, true);
					else
						Log.Error("Wrong material name: {0}", materialName);
				}

				// Reset RenderQueue
				itemCtrller.OverrideMaterialRenderQueue(_RENDER_QUEUE);

				SetTaskDone(handle);
			}
		}

		/// <summary>
		/// Runs as a coroutine so the task can wait for effect loading before being marked done.
		/// </summary>
		private void InitBattleScript(TaskHandle handle, params object[] args)
		{
			StartCoroutine(DoInitBattleScript(handle));

		}

		/// <summary>
		/// With no direction data the task is still marked done, and _battleScript stays null,
		/// which later steps check for.
		/// </summary>
		private IEnumerator DoInitBattleScript(TaskHandle handle)
		{
			if (_directionData != null)
			{
				_battleScript = _directionData.GetAddComponent<BattleScript>();

				_battleScript.SetEffectInfo(_fieldEffectData, _headshotData, _skillData);

				_battleScript.SetDesignTable
				(
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<BattleExpressionDesignTable>(),
					SingletonBase<DesignTableManager>.Instance.GetDesignTable<BattleVictoryDesignTable>()
				);

				// Player models (index 0) come first, then the enemy's (index 1).
				_battleScript.SetModel(_knights[0], _mounts[0], _weapons[0], _knights[1], _mounts[1], _weapons[1]);

				if (!_battleScript.Event.HasListener(BattleScriptEvent.ClipStartToPlay, OnClipStartToPlay))
					_battleScript.Event.AddListener(BattleScriptEvent.ClipStartToPlay, OnClipStartToPlay);
			
				if (!_battleScript.Event.HasListener(BattleScriptEvent.WoundTriggered, OnWoundTriggered))
					_battleScript.Event.AddListener(BattleScriptEvent.WoundTriggered, OnWoundTriggered);

				// The task completes only after the script's effects have loaded, so PreLoadDone
				// cannot enable the scene early.
				while (_battleScript.IsEffectLoading)
				{
					yield return null;
				}
			}

			SetTaskDone(handle);
		}

		/// <summary>
		/// Destroys any previous controller and picks a random track unless a name is passed. One
		/// controller holds the victory, loss and random clips, and PlayBgm later switches between
		/// them by name.
		/// </summary>
		private void LoadBgmData(TaskHandle handle, params object[] args)
		{
			if (_bgm != null)
			{
				_bgm.Destroy();
			}

			_rndBgmName = (args.Length == 0) ? GetRndBattleBgm() : (string)args[0];
		
			// Load bgm
			AudioBuilder builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);
			builder.AddClipToBuild("bgm029");
			builder.AddClipToBuild("bgm025");
		
			if (!string.IsNullOrEmpty(_rndBgmName))
				builder.AddClipToBuild(_rndBgmName);
		
			builder.Build(GetBgm, handle);
		}
	
		/// <summary>
		/// On success the controller loops and is parented under this scene; the task is marked
		/// done in either case.
		/// </summary>
		private void GetBgm(AudioCtrl audioCtrller, AudioException audioException, params object[] args)
		{
			TaskHandle handle = (TaskHandle)args[0];

			if (audioException != null)
			{
				Log.Error(audioException.ToString());
			}
			else
			{
				_bgm = audioCtrller;
				audioCtrller.transform.parent = this.transform;
				audioCtrller.Loop = true;
			}
		
			SetTaskDone(handle);
		}

		/// <summary>
		/// An empty name is ignored; a clip that is already playing is not restarted, and clips
		/// that were never loaded are logged.
		/// </summary>
		private void PlayBgm(string bgmName)
		{
			if (string.IsNullOrEmpty(bgmName))
				return;
			
			if (_bgm == null)
			{
				Log.Error("No bgm data");
				return;
			}

			if (_bgm.HasClip(bgmName))
			{
				if (_bgm.GetPlayingClipName() != bgmName)
					_bgm.Play(bgmName);
			}
			else
			{
				Log.Error("Bgm {0} is not loaded", bgmName);
			}
		}

		/// <summary>
		/// Resolves the voice ID from the character and assist, and builds a voice controller.
		/// Every early exit clears _isLoadingVoice so StartPerform does not wait forever.
		/// </summary>
		private void LoadVoiceData(int charID, int assistID)
		{
			_isLoadingVoice = true;

			if (_voice != null)
			{
				_voice.Destroy();
			}

			// Get voice file name
			AssistDialogueDesignTable assistDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AssistDialogueDesignTable>();
			VoiceDesignTable voiceDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<VoiceDesignTable>();

			if (assistDesignTable == null)
			{
				Log.Error("Assist dialogue design table missing");
				_isLoadingVoice = false;
				return;
			}

			if (voiceDesignTable == null)
			{
				Log.Error("Voice design table missing");
				_isLoadingVoice = false;
				return;
			}

			// Load voice
			AudioBuilder builder = new AudioBuilder(Game.Core.Audio.AudioType.Voice);
			// If the voice table has no row for this ID, the builder is built with no clip.
			int voiceID = assistDesignTable.GetVoiceId(charID, assistID);

			if (voiceDesignTable.GetDesignData(voiceID) != null)
			{
				string voiceName = voiceDesignTable.GetDesignData(voiceID).voice;

				if (string.IsNullOrEmpty(voiceName))
				{
					Log.Error("Get null or empty voice name by voice ID {0}", voiceID);
					_isLoadingVoice = false;
					return;
				}

				builder.AddClipToBuild(voiceName);
			}

			builder.Build(GetVoice);
		}

		/// <summary>
		/// Places the voice under the audio listener at its local origin, without looping, and
		/// clears the loading flag whether or not the build failed.
		/// </summary>
		private void GetVoice(AudioCtrl audioCtrller, AudioException audioException, params object[] args)
		{
			if (audioException != null)
			{
				Log.Error(audioException.ToString());
			}
			else
			{
				_voice = audioCtrller;

				GameObject listener = AudioCtrl.GetListener();
				audioCtrller.transform.parent = listener.transform;
				audioCtrller.transform.localPosition = Vector3.zero;

				audioCtrller.Loop = false;
			}

			_isLoadingVoice = false;
		}

		/// <summary>
		/// Logs instead of playing when no voice controller was built.
		/// </summary>
		private void PlayVoice()
		{
			if (_voice == null)
			{
				Log.Error("No voice data");
				return;
			}

			_voice.Play();
		}

		#endregion Preload Data



		//==========================================================================
		#region Other Method

		private void Init()
		{
			// Reset so DoShowAssistPage waits for the next scene transition.
			_isSceneSwitched = false;

			// Each battle-model listener is added only if absent, so enabling the scene again does
			// not register it twice.
			if (!SingletonBase<Player>.Instance.PlayerBattle.Event.HasListener(BattleEventType.SET_INFO_COMPLETE, OnSetInfoComplete))
				SingletonBase<Player>.Instance.PlayerBattle.Event.AddListener(BattleEventType.SET_INFO_COMPLETE, OnSetInfoComplete);

			if (!SingletonBase<Player>.Instance.PlayerBattle.Event.HasListener(BattleEventType.START_PERFORM, OnStartPerform))
				SingletonBase<Player>.Instance.PlayerBattle.Event.AddListener(BattleEventType.START_PERFORM, OnStartPerform);

			if (!SingletonBase<Player>.Instance.PlayerBattle.Event.HasListener(BattleEventType.SET_IS_DONE, OnSetIsDone))
				SingletonBase<Player>.Instance.PlayerBattle.Event.AddListener(BattleEventType.SET_IS_DONE, OnSetIsDone);
		}

		/// <summary>
		/// Detaches every listener this class added, hides both panels, and moves the audio
		/// listener back to the root at the origin.
		/// </summary>
		private void UnInit()
		{
			SingletonBase<Player>.Instance.PlayerBattle.Event.RemoveListener(BattleEventType.SET_INFO_COMPLETE, OnSetInfoComplete);
			SingletonBase<Player>.Instance.PlayerBattle.Event.RemoveListener(BattleEventType.START_PERFORM, OnStartPerform);
			SingletonBase<Player>.Instance.PlayerBattle.Event.RemoveListener(BattleEventType.SET_IS_DONE, OnSetIsDone);

			if (_panelBattle != null)
			{
				_panelBattle.Event.RemoveListener(PanelBattleEventType.FASTER_ON_PRESS, OnFasterButtonClicked);
				_panelBattle.Event.RemoveListener(PanelBattleEventType.RESULT_ON_FINISHED, OnResultFinished);
				_panelBattle.SetActive(false);
			}
			if (_panelSkill != null)
			{
				_panelSkill.Event.RemoveListener(PanelSkillEventType.STRATEGY_ON_CLICK, OnStrategySelected);
				_panelSkill.Event.RemoveListener(PanelSkillEventType.OPEN_TOOL_TIP_ON_CLICK, OnOpenToolTip);
				_panelSkill.Event.RemoveListener(PanelSkillEventType.SKILL_BAR_ON_CLICK, OnClickSkillBar);

				_panelSkill.SetActive(false);
			}

			if ((_battleScript != null) && (_battleScript.Event != null))
			{
				_battleScript.Event.RemoveListener(BattleScriptEvent.ClipStartToPlay, OnClipStartToPlay);
				_battleScript.Event.RemoveListener(BattleScriptEvent.WoundTriggered, OnWoundTriggered);
			}

			// GetVoice parents voice objects under this listener, which is why the listener is
			// moved back to the root and to the origin here.
			GameObject listener = AudioCtrl.GetListener();

			if (listener != null)
			{
				listener.transform.parent = null;
				listener.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// StopAllCoroutines runs first, so no waiting coroutine continues with objects destroyed
		/// below.
		/// </summary>
		private void StopPerform()
		{
			StopAllCoroutines();

			if (_bgm != null) { _bgm.Destroy(); }
			if (_voice != null) { _voice.Destroy(); }
			if (_battleScript != null) { _battleScript = null; }
			if (_directionData != null) { Destroy(_directionData); _directionData = null; }
			if (_fieldModelData != null) { Destroy(_fieldModelData); _fieldModelData = null; }

			for (int i = 0; i < _weapons.Length; i++)
			{
				if (_weapons[i] != null)
				{
					Destroy(_weapons[i].gameObject);
					_weapons[i] = null;
				}
			}

			for (int i = 0; i < _knights.Length; i++)
			{
				if (_knights[i] != null)
				{
					Destroy(_knights[i].gameObject);
					_knights[i] = null;
				}
			}

			for (int i = 0; i < _mounts.Length; i++)
			{
				if (_mounts[i] != null)
				{
					Destroy(_mounts[i].gameObject);
					_mounts[i] = null;
				}
			}

			// Clearing is required because OnSkillDataLoaded compares entry counts on the next
			// preload.
			_skillData.Clear();
			_fieldEffectData = null;
		}

		/// <summary>
		/// Looks up the enemy's scene index and today's month and day, and asks the combat scene
		/// table for a name. It returns an empty string when the enemy or date data is missing.
		/// </summary>
		private string GetFieldName()
		{
			string fieldName = string.Empty;
			
			EnemyDesignTable enemyDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<EnemyDesignTable>();
			int enemyID = SingletonBase<Player>.Instance.PlayerBattle.BaseInfo.enemy;

			if ((enemyDesignTable == null) || (enemyDesignTable.GetDesignData(enemyID) == null))
				return fieldName;
			
			DateDesignTable dateDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<DateDesignTable>();
			int dayID = SingletonBase<Player>.Instance.PlayerSchedule.Day;

			if ((dateDesignTable == null) || (dateDesignTable.GetDesignData(dayID) == null))
				return fieldName;

			int sceneIndex = enemyDesignTable.GetDesignData(enemyID).scene;
			int month = dateDesignTable.GetDesignData(dayID).month;
			int day = dateDesignTable.GetDesignData(dayID).day;

			CombatSceneDesignTable combatSceneDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CombatSceneDesignTable>();

			if (combatSceneDesignTable != null)
				fieldName = combatSceneDesignTable.GetSceneName(sceneIndex, month, day);

			return fieldName;
		}

		/// <summary>
		/// The knight body comes from the character table, and the mount and weapon from the item
		/// table. KnightMaterial is not set here, so the player's knight keeps its material.
		/// </summary>
		private ModelInfo GetPlayerModelInfo()
		{
			ModelInfo info = new ModelInfo();

			// Character info
			CharacterDesignTable charDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();

			if (charDesignTable != null)
			{
				int charID = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;

				if (charDesignTable.GetDesignData(charID) != null)
				{
					info.KnightModel = charDesignTable.GetDesignData(charID).batBody;
				}
			}
			else
			{
				Log.Error("Character design table missing");
			}

			// Item info
			ItemDesignTable itemDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();

			if (itemDesignTable != null)
			{
				int mountID = GetEquippedMountID();

				if ((mountID != 0) && (itemDesignTable.GetDesignData(mountID) != null))
				{
					info.HorseModel = itemDesignTable.GetDesignData(mountID).model;
					info.HorseMaterial = itemDesignTable.GetDesignData(mountID).material;
				}

				int weaponID = GetEquippedWeaponID();

				if ((weaponID != 0) && (itemDesignTable.GetDesignData(weaponID) != null))
				{
					info.WeaponModel = itemDesignTable.GetDesignData(weaponID).model;
					info.WeaponMaterial = itemDesignTable.GetDesignData(weaponID).material;
				}
			}
			else
			{
				Log.Error("Item design table missing");
			}

			return info;
		}

		/// <summary>
		/// All six names come from the enemy's row; a missing table or row leaves the ModelInfo as
		/// it was constructed.
		/// </summary>
		private ModelInfo GetEnemyModelInfo()
		{
			ModelInfo info = new ModelInfo();

			EnemyDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<EnemyDesignTable>();
			
			if (designTable != null)
			{
				int enemyID = SingletonBase<Player>.Instance.PlayerBattle.BaseInfo.enemy;

				if (designTable.GetDesignData(enemyID) != null)
				{
					info.KnightModel = designTable.GetDesignData(enemyID).k_model;
					info.KnightMaterial = designTable.GetDesignData(enemyID).k_material;

					info.HorseModel = designTable.GetDesignData(enemyID).h_model;
					info.HorseMaterial = designTable.GetDesignData(enemyID).h_material;

					info.WeaponModel = designTable.GetDesignData(enemyID).w_model;
					info.WeaponMaterial = designTable.GetDesignData(enemyID).w_material;
				}
			}
			else
			{
				Log.Error("Enemy design table missing");
			}

			return info;
		}

		/// <summary>
		/// Unity's int Random.Range excludes the upper bound, so with three tracks the index is 0,
		/// 1 or 2.
		/// </summary>
		private string GetRndBattleBgm()
		{
			int rnd = Random.Range(0, BattleBgm.RandomBgm.Length);
			string result = BattleBgm.RandomBgm[rnd];

			return result;
		}

		/// <summary>
		/// Reads slot key 8 of the carried equipment; 0 means nothing is equipped, and
		/// GetPlayerModelInfo treats 0 as no item.
		/// </summary>
		private int GetEquippedMountID()
		{
			Dictionary<int, VrItem> equipmentList = SingletonBase<Player>.Instance.PlayerBackpack.GetEquipmentCarries();
			const int weaponID = 8; // 角色 : "8 馬"

			if (equipmentList.ContainsKey(weaponID) && (equipmentList[weaponID] != null))
				return equipmentList[weaponID].id;
			else
				return 0;
		}

		/// <summary>
		/// Reads slot key 5 of the carried equipment in the same way.
		/// </summary>
		private int GetEquippedWeaponID()
		{
			Dictionary<int, VrItem> equipmentList = SingletonBase<Player>.Instance.PlayerBackpack.GetEquipmentCarries();
			const int weaponID = 5; // 角色 : "5 武器"

			if (equipmentList.ContainsKey(weaponID) && (equipmentList[weaponID] != null))
				return equipmentList[weaponID].id;
			else
				return 0;
		}

		/// <summary>
		/// Returns the skill's storyboard value; 0 for skill 0, a missing row or a missing table.
		/// </summary>
		private int GetPerformIndex(int skillID)
		{
			int index = 0; // (int) 分鏡編號; 0 = default

			if (skillID == 0)
				return index;

			SkillDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SkillDesignTable>();

			if (designTable != null)
			{
				if (designTable.GetDesignData(skillID) != null)
					index = designTable.GetDesignData(skillID).storyboard;
			}
			else
			{
				Log.Error("Skill design table missing");
			}

			return index;
		}

		/// <summary>
		/// True for the four Win results.
		/// </summary>
		private bool IsWin(BattleResult result)
		{
			if ((result == BattleResult.WinRound) ||
				(result == BattleResult.WinNormal) ||
				(result == BattleResult.WinFall) ||
				(result == BattleResult.WinHeadShot))
				return true;

			return false;
		}

		/// <summary>
		/// True for WinFall and LossFall.
		/// </summary>
		private bool IsFall(BattleResult result)
		{
			if ((result == BattleResult.WinFall) ||
				(result == BattleResult.LossFall))
				return true;

			return false;
		}

		/// <summary>
		/// True for WinHeadShot and LossHeadShot.
		/// </summary>
		private bool IsHeadshot(BattleResult result)
		{
			if ((result == BattleResult.WinHeadShot) ||
				(result == BattleResult.LossHeadShot))
				return true;

			return false;
		}

		/// <summary>
		/// Concatenates the base clips for the round, then the skill clips, then the result clips.
		/// For example, base [a, b], skill [c, d] and result [e] give [a, b, c, d, e]. The first
		/// "run_2" is then removed if the skill's first clip is a charge clip.
		/// </summary>
		private List<string> GetPerformClip(int round, int result, SkillInfo skillInfo)
		{
			List<string> performClip = new List<string>();
			StoryboardDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<StoryboardDesignTable>();

			if (designTable != null)
			{
				performClip = designTable.GetGroupClips(_DEFAULT_CLIP_GROUP_BASE, round);

				if (skillInfo != null)
				{
					for (int i = 0; i < skillInfo.clip.Length; i++)
						performClip.Add(skillInfo.clip [i].clipName);
				}
				else
				{
					List<string> defaultSkillPerformClip = designTable.GetGroupClips(_DEFAULT_CLIP_GROUP_SKILL, round);
					performClip = AddClipList(performClip, defaultSkillPerformClip);
				}


				// The result value itself is used as the storyboard group ID for the finishing
				// clips.
				List<string> finishClip = designTable.GetGroupClips(result, round);
				performClip = AddClipList(performClip, finishClip);
			}

			// Remove run_2, if skill has charge clip, e.g. model charge by itself
			if (SkillHasChargeClip(skillInfo) && (performClip.IndexOf("run_2") != -1))
				performClip.Remove("run_2");

			return performClip;
		}

		/// <summary>
		/// Checks only the first skill clip; it returns false when there is no SkillInfo, no clip
		/// or no table.
		/// </summary>
		private bool SkillHasChargeClip(SkillInfo skillInfo)
		{
			bool hasChargeClip = false;
			
			if (skillInfo == null)
				return hasChargeClip;
			
			BattleExpressionDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BattleExpressionDesignTable>();

			if (designTable != null)
			{
				if (skillInfo.clip.Length > 0)
				{
					string clipName = skillInfo.clip [0].clipName; // Only check for first clip
					hasChargeClip = designTable.IsChargeClip(clipName);
				}
			}
			else
			{
				Log.Error("Battle expression design table missing");
			}

			return hasChargeClip;
		}

		/// <summary>
		/// Either list may be null, in which case the other is returned; otherwise extraList is
		/// appended into originalList in place and that same list is returned.
		/// </summary>
		private List<string> AddClipList(List<string> originalList, List<string> extraList)
		{
			if ((originalList == null) && (extraList == null))
				return null;
		
			if (originalList == null)
				return extraList;
		
			if (extraList == null)
				return originalList;

			for (int i = 0; i < extraList.Count; i++)
				originalList.Add(extraList [i]);

			return originalList;
		}
	
		/// <summary>
		/// An empty or null list leaves the previous curtain clip unchanged.
		/// </summary>
		private void SetBlackCurtainClip(List<string> performClip)
		{
			if ((performClip == null) || (performClip.Count == 0))
				return;

			_blackCurtainClip = performClip [performClip.Count - 1];
		}

		/// <summary>
		/// True only when the clip equals the first clip of the current skill's preloaded
		/// SkillInfo; false when the perform index is 0 or below, or the skill was not preloaded.
		/// </summary>
		private bool IsSkillFirstClip(string clipName)
		{
			int skillID = SingletonBase<Player>.Instance.PlayerBattle.PerformInfo.skill;
			int performSkillID = GetPerformIndex(skillID);

			if (performSkillID <= 0)
				return false;

			SkillInfo skillInfo = (_skillData.ContainsKey(performSkillID)) ? _skillData[performSkillID] : null;

			if (skillInfo == null)
				return false;

			string firstClipName = (skillInfo.clip.Length > 0) ? skillInfo.clip [0].clipName : string.Empty;

			if (string.IsNullOrEmpty(firstClipName))
				return false;

			if (firstClipName == clipName)
				return true;

			return false;
		}

		#endregion Other Method
	}
}
