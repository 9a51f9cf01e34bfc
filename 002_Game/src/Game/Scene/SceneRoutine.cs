/*
 * Runs the daily routine scene: it picks which sub-scene (education, avg, battle, map, store,
 * interaction or competition) to show from the player's progress phase and schedule, and picks the
 * next one each time a sub-scene reports it is done. OnSceneStart looks up the sub-scenes by name
 * and calls SwitchSceneByProgressPhase, which chooses the first sub-scene and sets Progress.
 * OnSubSceneIsDone then tries a chain of checks in order: GM mode, the avg outcome, an interaction
 * follow-up avg, competition routing, and finally a server poll that ends in DoToday or ToNextDay.
 * Most transitions go through SwitchSubSceneAndUnLoad, which chooses a loading panel and may
 * unload the current sub-scene. Player event listeners are added for a single reply and remove
 * themselves when it arrives.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Game.Core.Async;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Battle;
using Game.Play.Competition;
using Game.Play.Edu;
using Game.Play.Map;
using Game.Play.Mission;
using Game.Play.Progress;
using Game.Play.Schedule;
using Game.Scene.SubScene;
using Game.ShareInfo;
using Game.Shop;
using Game.Chatroom;

namespace Game.Scene
{
	public class SceneRoutine : SceneBase
	{
		/// <summary>
		/// Minimum real time in seconds between two UnloadUnusedAssets calls made from
		/// OnSubSceneSwitched.
		/// </summary>
		private const float UnloadTime = 23;

		[SerializeField]
		private UISprite _backgroundSprite;

		private SubSceneEdu _subSceneEdu;

		private SubSceneAvg _subSceneAvg;

		private SubSceneBattle _subSceneBattle;

		private SubSceneMap _subSceneMap;

		private SubSceneStore _subSceneStore;

		private SubSceneInteraction _subSceneInteraction;

		/// <summary>
		/// Set from the previous scene's arguments; it picks which branch
		/// SwitchSceneByProgressPhase takes.
		/// </summary>
		private bool _startFromHome;

		/// <summary>
		/// Recorded at the start of OnSubSceneIsDone. SwitchSubSceneByLastSubScene reads it to use
		/// a different loading panel after a battle.
		/// </summary>
		private string _lastSubSceneName;

		/// <summary>
		/// Realtime timestamp of the last asset unload, or of the last time the scene was enabled.
		/// </summary>
		private float _recordTime;

		/// <summary>
		/// Priority and text of the pending event transition. It is filled when a polled avg
		/// request carries an event, and eventPrio is reset to 0 once the avg sub-scene is shown,
		/// so the special panel is used only once.
		/// </summary>
		private EventTransitionData _eventData;

		private ShareInfoCtrl _shareinfoCtrl;
		/// <summary>
		/// Creates the controller on first use under an inactive child GameObject anchored at the
		/// center, then returns the cached instance on later calls. The shop getter below follows
		/// the same pattern.
		/// </summary>
		public ShareInfoCtrl GetShareInfoCtrl()
		{
			if (_shareinfoCtrl == null)
			{
				GameObject gameObject = new GameObject("shareinfoCtrl");
				gameObject.transform.parent = this.transform;
				gameObject.SetActive(false);

				_shareinfoCtrl = gameObject.GetAddComponent<ShareInfoCtrl>();
				_shareinfoCtrl.SetAnchor(FindUIAnchor(UIAnchor.Side.Center));
			}

			return _shareinfoCtrl;
		}

		private ShopCtrl _shopCtrl;
		public ShopCtrl GetShopCtrl()
		{
			if (_shopCtrl == null)
			{
				GameObject gameObject = new GameObject("shopCtrl");
				gameObject.transform.parent = this.transform;
				gameObject.SetActive(false);

				_shopCtrl = gameObject.GetAddComponent<ShopCtrl>();
				_shopCtrl.SetAnchor(FindUIAnchor(UIAnchor.Side.Center));
			}

			return _shopCtrl;
		}

		private ChatroomCtrl _chatroomCtrl;
		/// <summary>
		/// Same lazy pattern as the other getters, but no anchor is assigned.
		/// </summary>
		public ChatroomCtrl GetChatroomCtrl()
		{
			if (_chatroomCtrl == null)
			{
				GameObject gameObject = new GameObject("chatroomCtrl");
				gameObject.transform.parent = this.transform;
				gameObject.SetActive(false);

				_chatroomCtrl = gameObject.GetAddComponent<ChatroomCtrl>();
			}

			return _chatroomCtrl;
		}

		protected override void OnScenePreload()
		{
		}

		protected override void OnSceneSwitched()
		{
		}

		protected override void OnSceneAwake()
		{
			// Any scene type other than Home becomes Main, so a Home value passed in is kept.
			if (SceneType != SceneType.Home)
			{
				SceneType = SceneType.Main;
			}

			// Starts with eventPrio 0, so the first avg switch uses the ordinary transition panel.
			_eventData = new EventTransitionData();
		}

		protected override void OnSceneStart()
		{
			// Each cast yields null if the named sub-scene has a different type. "competition" is
			// not cached; it is only ever switched to by name.
			_subSceneEdu = GetSubScene("education") as SubSceneEdu;
			_subSceneAvg = GetSubScene("avg") as SubSceneAvg;
			_subSceneBattle = GetSubScene("battle") as SubSceneBattle;
			_subSceneMap = GetSubScene("map") as SubSceneMap;
			_subSceneStore = GetSubScene("store") as SubSceneStore;
			_subSceneInteraction = GetSubScene("interaction") as SubSceneInteraction;

			// Registered before the first switch so avg results are handled from the first
			// sub-scene onward.
			_subSceneAvg.RegisterEventResultHandler();

			SwitchSceneByProgressPhase();
		}

		protected override void OnSceneUpdate()
		{
		}

		protected override void OnSceneEnabled()
		{
			// Resets the unload timer, so assets are not unloaded on the first sub-scene switch
			// after the scene is enabled.
			_recordTime = Time.realtimeSinceStartup;
		}

		protected override void OnSceneDisabled()
		{
		}

		protected override void OnSceneDestroy()
		{
		}

		protected override void OnSubSceneEnabled(string subSceneName)
		{
			// Education, map, battle and interaction hide the shared background sprite; avg,
			// store, competition and any other name show it.
			switch (subSceneName)
			{
				case "education":
				case "map":
				case "battle":
				case "interaction":
					SetBackgroundActive(false);
					break;

				default:
					SetBackgroundActive(true);
					break;
			}
		}

		protected override void OnSubSceneIsDone(string subSceneName)
		{
			// Stored before any branch runs, so transitions started below already see the
			// sub-scene that just finished.
			_lastSubSceneName = subSceneName;

			// GM mode is set from the arguments passed by the home scene. A single sub-scene run
			// then returns to home, and the flag is cleared so the next entry is normal.
			if (SingletonBase<Player>.Instance.PlayerBattle.IsGmMode)
			{
				SingletonBase<Player>.Instance.PlayerBattle.IsGmMode = false;
				SingletonBase<SceneManager>.Instance.SwitchScene("home");
				return;
			}

			if (SingletonBase<Player>.Instance.PlayerInteraction.IsGmMode)
			{
				SingletonBase<Player>.Instance.PlayerInteraction.IsGmMode = false;
				SingletonBase<SceneManager>.Instance.SwitchScene("home");
				return;
			}

			// Avg outcomes are tried in priority order: battle, then interaction (skipped when
			// DisableSomeThing is set), then StopNext (go to the next day), then IsContinue (play
			// another avg). If none of them match, control falls through to the checks below.
			if (_subSceneAvg.SceneName == subSceneName && _subSceneAvg.IsActive && _subSceneAvg.IsDone)
			{

				if (_subSceneAvg.HasBattle)
				{
					SwitchSubSceneAndUnLoad("battle");
					return;
				}

				if (_subSceneAvg.HasInteraction && GameRuntime.DisableSomeThing == false)
				{
					SwitchSubSceneAndUnLoad("interaction");
					return;
				}

				if (_subSceneAvg.StopNext)
				{
					ToNextDay();
					return;
				}

				if (_subSceneAvg.IsContinue)
				{
					SwitchSubSceneAndUnLoad("avg");
					return;
				}
			}
			// Returns true when a finished interaction has a follow-up avg, which has then already
			// been started.
			bool OnNext = CheckHasInteractionAvg(subSceneName);
			if ( OnNext )
			return;
		
			// False while today's competition is still running; in that case
			// CheckIsCompetitionFinished has already routed to the next sub-scene.
			bool isComplete = CheckIsCompetitionFinished(subSceneName);
			if ( !isComplete )
			return;
			
			// Both requests are sent at once and the coroutine waits for both; its result decides
			// between an event avg, DoToday and ToNextDay.
			if (curSubScene.SceneName == subSceneName && curSubScene.IsActive && curSubScene.IsDone)
			{
				SubSceneAvgRequest req = _subSceneAvg.PollNextTriggeringEvent();
				MissionRpcReq missionReq = SingletonBase<Player>.Instance.PlayerMission.SendJobCheckReq();
				StartCoroutine(WaitAvgRequestAndHandleNext(req, missionReq));
			}
	
		}

		protected override void OnSubSceneSwitched(string subSceneName)
		{
			// Clears the priority consumed by the transition into avg.
			if (subSceneName == "avg" && _eventData.eventPrio != 0)
			{
				_eventData.eventPrio = 0;
			}

			SingletonBase<SceneGlobal>.Instance.ShowAchievementHint();
			// Example: _recordTime is 10 and a switch happens at 40; 30 > 23, so assets are
			// unloaded and _recordTime becomes 40. A switch at 50 gives 10, so nothing is
			// unloaded.
			if (Time.realtimeSinceStartup - _recordTime > UnloadTime)
			{
				SingletonBase<AssetsManager>.Instance.UnloadUnusedAssets(false);
				_recordTime = Time.realtimeSinceStartup;
			}
		}

		protected override void OnSceneTakeArgsFromLastScene(object[] args)
		{
			// args[0] is the previous scene name and the optional args[1] names a sub-scene to
			// start in GM mode. Both GM flags are assigned, so at most one of them ends up true. A
			// non-string argument makes the cast throw.
			if (args.Length > 0)
			{
				string sceneName = (string)args[0];
				_startFromHome = sceneName == "home" ? true : false;
				if (args.Length > 1)
				{
					string subSceneName = (string)args[1];
					SingletonBase<Player>.Instance.PlayerBattle.IsGmMode = subSceneName == "battle" ? true : false;
					SingletonBase<Player>.Instance.PlayerInteraction.IsGmMode = subSceneName == "interaction" ? true : false;
				}
			}

			else
			{
				_startFromHome = false;
			}
		}

		/// <summary>
		/// Returns true when it has handled routing for the current day, or when the day is the
		/// schedule's last day. False tells the caller to move on to the next day. For an outdoor
		/// day it tries, in order, a pending shop visit, then a map not yet entered, then the
		/// current map's event avg.
		/// </summary>
		private bool DoToday()
		{
			int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
			ScheduleIdDefine id = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[day];
			if (id == ScheduleIdDefine.Outdoor)
			{
				if (SingletonBase<Player>.Instance.PlayerMap.IsEnteredShop)
				{
					SwitchSubSceneAndUnLoad("store");
					// The shop flag is cleared after the switch is requested, so the store opens
					// only once per entry.
					SingletonBase<Player>.Instance.PlayerMap.IsEnteredShop = false;
					return true;
				}

				if ( !SingletonBase<Player>.Instance.PlayerMap.IsEntered )
				{
					SwitchSubSceneAndUnLoad("map");
					return true;
				}

				if (_subSceneMap.IsActive)
				{
					int mapID = SingletonBase<Player>.Instance.PlayerMap.GetMapId(SingletonBase<Player>.Instance.PlayerSchedule.Day);
					MapDesignTable _mapTable         = SingletonBase<DesignTableManager>.Instance.GetDesignTable<MapDesignTable>();
					MapDesignData  _mapTableData = _mapTable.GetDesignData(mapID);
					if ( _mapTableData.mapEvent != 0 )
					{
						_subSceneAvg.TriggerAvg(_mapTableData.mapEvent);
						SwitchSubSceneAndUnLoad("avg");
					}
					// Returns true even when mapEvent is 0, so nothing switches and the next day
					// is not started.
					return true;
				}
			}
			else if (id == ScheduleIdDefine.MatialCompetition)
			{
				CompetitionPhase cPhase = SingletonBase<Player>.Instance.PlayerCompetition.Phase; 
				// The competition sub-scene is used only while the competition is between NotCompetition
				// and Ending.
				if (cPhase != CompetitionPhase.Ending && cPhase != CompetitionPhase.NotCompetition)
				{
					SwitchSubSceneAndUnLoad("competition");					
                    return true;
				}
			}
			else
			{
				// On any other day, a completed job that has a nonzero avgEnd in the mission table
				// plays that ending avg first.
				JobAvg jobAvg = SingletonBase<Player>.Instance.PlayerMission.jobAvg;
				if(jobAvg.complete && jobAvg.id != 0)
				{
					MissionDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<MissionDesignTable>();
					if(table != null && table.IsIDExist(jobAvg.id))
					{
						int avgId = table.GetDesignData(jobAvg.id).avgEnd;
						if(avgId != 0)
						{
							_subSceneAvg.TriggerAvg(avgId);
							SwitchSubSceneAndUnLoad("avg");
							return true;
						}
					}
				}
			}

			// On the last day, entering the map, finishing today's education, a finished battle or
			// a finished store ends the schedule: an end request is sent and the game returns
			// home, passing this scene's name. The method returns true on the last day either way,
			// so ToNextDay is never reached from it.
			bool isFinishToday = false;
			if (day == SingletonBase<Player>.Instance.PlayerSchedule.LastDay)
			{
				if (id == ScheduleIdDefine.Outdoor && SingletonBase<Player>.Instance.PlayerMap.IsEntered)
				{
					isFinishToday = true;                                                                    
				}
				else if (SingletonBase<Player>.Instance.PlayerEdu.TodayIsShowOver())
				{
					isFinishToday = true;
				}
				else if (_subSceneBattle.IsDone)
				{
					isFinishToday = true;
				}
				else if (_subSceneStore.IsDone)
				{
					isFinishToday = true;
				}

				if (isFinishToday)
				{
                    AsyncOpBase req = SingletonBase<Player>.Instance.PlayerSchedule.SendScheduleEndReq();
					StartCoroutine(WaitRpcReq(req));
                    SingletonBase<SceneManager>.Instance.SwitchScene("home", SceneName);
				}
				return true;
			}

			return false;
		}

		private void ToNextDay()
		{
			// Reads the schedule entry for Day + 1 and sends an outdoor day to the map, a
			// competition day to competition and every other day to education.
			int nextDay = SingletonBase<Player>.Instance.PlayerSchedule.Day + 1;
			ScheduleIdDefine id = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[nextDay];
			if (id == ScheduleIdDefine.Outdoor)
			{
				SwitchSubSceneAndUnLoad("map");
			}
			else if (id == ScheduleIdDefine.MatialCompetition)
			{
				SwitchSubSceneAndUnLoad("competition");
			}
			else
			{
				SwitchSubSceneAndUnLoad("education");
			}
		}

		private void SetBackgroundActive(bool active)
		{
			// Skips redundant SetActive calls; a missing sprite is ignored.
			if (_backgroundSprite != null && _backgroundSprite.gameObject.activeInHierarchy != active)
			{
				_backgroundSprite.gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// Handles the case where today is outdoor but the saved phase is not Map. It sends an
		/// entry verify request and waits for map event 3, whose handler raises Progress to 1.
		/// Returning true makes the caller report Progress 0.5 until then.
		/// </summary>
		private bool CheckTodayOutdoorButPhaseIsNotMap()
		{
			int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
			ScheduleIdDefine id = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[day];
			if (id == ScheduleIdDefine.Outdoor && SingletonBase<Player>.Instance.PlayerProgress.Phase != ProgressPhase.Map)
			{
				AsyncOpBase req = SingletonBase<Player>.Instance.PlayerMap.SendEntryVerifyReq();
				StartCoroutine(WaitRpcReq(req));
				SingletonBase<Player>.Instance.PlayerMap.Event.AddListener(3, new System.Action<MapEvent>(WaitMapEntryEvent));
				return true;
			}

			return false;
		}

		private void WaitMapEntryEvent(MapEvent e)
		{
			Progress = 1;
			// The new delegate targets the same method on the same instance, so it compares equal
			// to the one that was added and the listener is removed.
			SingletonBase<Player>.Instance.PlayerMap.Event.RemoveListener(3, new System.Action<MapEvent>(WaitMapEntryEvent));
		}

		/// <summary>
		/// Same as the outdoor check, but for a competition day whose phase is not Competition; it
		/// waits for competition event 4.
		/// </summary>
		private bool CheckTodayCompetitionButPhaseIsNotCompetition()
		{
			int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
			ScheduleIdDefine id = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[day];
			if (id == ScheduleIdDefine.MatialCompetition && SingletonBase<Player>.Instance.PlayerProgress.Phase != ProgressPhase.Competition)
			{
				AsyncOpBase req = SingletonBase<Player>.Instance.PlayerCompetition.SendGetStatusReq();
				StartCoroutine(WaitRpcReq(req));
				SingletonBase<Player>.Instance.PlayerCompetition.Event.AddListener(4, new System.Action<CompetitionEvent>(WaitCompetitionEvent));
				return true;
			}

			return false;
		}

		private void WaitCompetitionEvent(CompetitionEvent e)
		{
			Progress = 1;
			SingletonBase<Player>.Instance.PlayerCompetition.Event.RemoveListener(4, new System.Action<CompetitionEvent>(WaitCompetitionEvent));
		}

		/// <summary>
		/// For education and avg, a sub-scene that is already current and active (and, for avg, set
		/// to continue) is switched without a loading panel or unload. Other cases load through a
		/// transition panel and unload the current sub-scene. Battle is switched directly with true
		/// and never unloads. The education listener is added on every call and removes itself
		/// after one reply.
		/// </summary>
		private void SwitchSubSceneAndUnLoad(string subSceneName)
		{
			bool unloadCurSubScene = false;
			bool needSwitch = false;
			if (subSceneName == "education")
			{
				if (curSubScene != null && curSubScene == _subSceneEdu && curSubScene.IsActive)
				{
					needSwitch = false;
				}
				else
				{
					unloadCurSubScene = true;
					needSwitch = true;
				}

				SingletonBase<Player>.Instance.PlayerEdu.Event.AddListener(6, new System.Action<EduEvent>(CbEduEventHandle));
				if (needSwitch)
				{
					SwitchSubSceneByLastSubScene(subSceneName);
				}
				else
				{
					SwitchSubScene(subSceneName, false);
				}
			}
			else if (subSceneName == "avg")
			{
                if (curSubScene != null && curSubScene == _subSceneAvg && _subSceneAvg.IsActive && _subSceneAvg.IsContinue)
				{
					needSwitch = false;
				}
				else
				{
					unloadCurSubScene = true;
					needSwitch = true;
				}

				if (needSwitch)
				{
                    // IsDefined checks that the integer priority is a declared
                    // PanelTransitions3.Type value. For example, priority 0 or an undeclared
                    // number uses the ordinary transition instead.
                    if (System.Enum.IsDefined(typeof(PanelTransitions3.Type), _eventData.eventPrio) && _eventData.eventPrio != 0)
					{
						SwitchSubSceneAndShowLoading(subSceneName, SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanel3(_eventData.eventPrio, _eventData.content), true);
					}
					else
					{
						SwitchSubSceneByLastSubScene(subSceneName);
					}
				}
				else
				{
					SwitchSubScene(subSceneName, false);
				}
			}
			else if (subSceneName == "map")
			{
				// Entering the map through a transition clears IsLogin; only resuming from the
				// saved Map phase sets it to true.
				SingletonBase<Player>.Instance.PlayerMap.IsLogin = false;
				unloadCurSubScene = true;
                SwitchSubSceneByLastSubScene(subSceneName);
			}
			else if (subSceneName == "battle")
			{
				SwitchSubScene(subSceneName, true);
			}
			else
			{
				unloadCurSubScene = true;
                SwitchSubSceneByLastSubScene(subSceneName);
			}

            // The sub-scene is released only when the branch above asked for it.
            if (unloadCurSubScene && curSubScene != null)
            {
                curSubScene.Unload();
            }
		}

		/// <summary>
		/// After a battle, ShowTransitionsPanel is used; after any other sub-scene,
		/// ShowTransitionsPanel2 is used.
		/// </summary>
		private void SwitchSubSceneByLastSubScene(string subSceneName)
		{
            if(_lastSubSceneName != "battle")
            {
                SwitchSubSceneAndShowLoading(subSceneName, SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanel2(), true);
            }
            else
            {
                SwitchSubSceneAndShowLoading(subSceneName, SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanel(), true);
            }
		}

		/// <summary>
		/// When not arriving from home, the game resumes the saved progress phase. The Home phase
		/// means the previous day is over, so the next day's activity is chosen. When arriving from
		/// home, the GM flags are checked first and then the next day's activity is chosen. These
		/// first switches use SwitchSubScene directly, without unloading.
		/// </summary>
		private void SwitchSceneByProgressPhase()
		{
			SetBackgroundActive(true);
			float value = 0;
			if (!_startFromHome)
			{
				switch (SingletonBase<Player>.Instance.PlayerProgress.Phase)
				{
					case ProgressPhase.Home:
						int nextDay = SingletonBase<Player>.Instance.PlayerSchedule.Day + 1;
						ScheduleIdDefine nextId = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[nextDay];
						SetBackgroundActive(false);
						if (nextId == ScheduleIdDefine.Outdoor)
						{
							SingletonBase<Player>.Instance.PlayerMap.IsLogin = false;
							SwitchSubScene("map", false);
						}
						else if (nextId == ScheduleIdDefine.MatialCompetition)
						{
							SwitchSubScene("competition", false);
						}
						else
						{
							SingletonBase<Player>.Instance.PlayerEdu.Event.AddListener(6, new System.Action<EduEvent>(CbEduEventHandle));
							SwitchSubScene("education", false);
						}
						break;

					case ProgressPhase.Edu:
						SetBackgroundActive(false);
						SingletonBase<Player>.Instance.PlayerEdu.Event.AddListener(6, new System.Action<EduEvent>(CbEduEventHandle));
						SwitchSubScene("education", false);
						break;

					case ProgressPhase.Avg:
						SwitchSubScene("avg", false);
						break;

					case ProgressPhase.Battle:
						SetBackgroundActive(false);
						SwitchSubScene("battle", false);
						SingletonBase<Player>.Instance.PlayerBattle.Event.AddListener(4, new System.Action<BattleEvent>(CbBattleEventHandle));
						break;

					case ProgressPhase.Map:
						SetBackgroundActive(false);
						SingletonBase<Player>.Instance.PlayerMap.IsLogin = true;
						SwitchSubScene("map", false);
						SingletonBase<Player>.Instance.PlayerMap.Event.AddListener(4, new System.Action<MapEvent>(CbMapEventHandle));
						break;

					case ProgressPhase.Interaction:
						SetBackgroundActive(false);
						SwitchSubScene("interaction", true);
						break;

					case ProgressPhase.Competition:
						SetBackgroundActive(false);
						SwitchSubScene("competition", false);
						break;

					case ProgressPhase.Store:
						SetBackgroundActive(true);
						SwitchSubScene("store", false);
						break;
				}

				// The outdoor check runs first; the competition check runs only if the outdoor
				// check returns false, since each one sends a request and adds a listener.
				// Progress 0.5 stays until that listener sets it to 1.
				if (SingletonBase<Player>.Instance.PlayerProgress.Phase != ProgressPhase.Home &&
					SingletonBase<Player>.Instance.PlayerProgress.Phase != ProgressPhase.Map && 
					CheckTodayOutdoorButPhaseIsNotMap())
				{
					value = 0.5f;
				}
				else if (SingletonBase<Player>.Instance.PlayerProgress.Phase != ProgressPhase.Home &&
					SingletonBase<Player>.Instance.PlayerProgress.Phase != ProgressPhase.Competition && 
					CheckTodayCompetitionButPhaseIsNotCompetition())
				{
					value = 0.5f;
				}
				else
				{
					value = 1;
				}
			}
			else
			{
				if (SingletonBase<Player>.Instance.PlayerBattle.IsGmMode)
				{
					SwitchSubScene("battle", false);
				}
				else if (SingletonBase<Player>.Instance.PlayerInteraction.IsGmMode)
				{
					SwitchSubScene("interaction", true);
				}
				else
				{
					int nextDay = SingletonBase<Player>.Instance.PlayerSchedule.Day + 1;
					ScheduleIdDefine nextId = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[nextDay];
					if (nextId == ScheduleIdDefine.Outdoor)
					{
						SingletonBase<Player>.Instance.PlayerMap.IsLogin = false;
						SwitchSubScene("map", false);
					}
					else if (nextId == ScheduleIdDefine.MatialCompetition)
					{
						SwitchSubScene("competition", false);
					}
					else
					{
						SwitchSubScene("education", false);
					}
				}

				value = 1;
			}

			Progress = value;
		}

		/// <summary>
		/// Only exception numbers 40 and 48 trigger rerouting: DoToday, or the next day if it
		/// declines. Every reply removes the listener.
		/// </summary>
		private void CbEduEventHandle(EduEvent e)
		{
			if (e.Exception != null)
			{
				if (e.Exception.No == 40 || e.Exception.No == 48)
				{
					if (!DoToday())
					{
						ToNextDay();
					}
				}
			}

			SingletonBase<Player>.Instance.PlayerEdu.Event.RemoveListener(6, new System.Action<EduEvent>(CbEduEventHandle));
		}

		/// <summary>
		/// On errno 1 the saved battle is abandoned and the day is rerouted. The listener is always
		/// removed after the first reply.
		/// </summary>
		private void CbBattleEventHandle(BattleEvent e)
		{
			if (e.errno == 1)
			{
				if (!DoToday())
				{
					ToNextDay();
				}
			}
			SingletonBase<Player>.Instance.PlayerBattle.Event.RemoveListener(4, new System.Action<BattleEvent>(CbBattleEventHandle));
		}

		/// <summary>
		/// Same handling for the map resume listener that was added in SwitchSceneByProgressPhase.
		/// </summary>
		private void CbMapEventHandle(MapEvent e)
		{
			if (e.errno == 1)
			{
				if (!DoToday())
				{
					ToNextDay();
				}
			}
			SingletonBase<Player>.Instance.PlayerMap.Event.RemoveListener(4, new System.Action<MapEvent>(CbMapEventHandle));
		}
		
		/// <summary>
		/// Runs after the competition-ending reply and replays the "avg done" path, so the
		/// competition check runs again against the updated phase.
		/// </summary>
		private void CbCompetitionEventHandle(CompetitionEvent e)
		{
			OnSubSceneIsDone("avg");
			SingletonBase<Player>.Instance.PlayerCompetition.Event.RemoveListener(3, new System.Action<CompetitionEvent>(CbCompetitionEventHandle));
		}

		/// <summary>
		/// Returns true when today has no competition in progress. Otherwise it routes within the
		/// competition and returns false. A finished battle goes to competition. A finished
		/// competition goes to avg when ShowOpAvg is set or the phase is not Opening, and goes to
		/// battle during Opening. A finished avg moves to the next competition step.
		/// </summary>
		private bool CheckIsCompetitionFinished(string subSceneName)
		{
			int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
			ScheduleIdDefine id = (ScheduleIdDefine)SingletonBase<Player>.Instance.PlayerSchedule[day];
			CompetitionPhase phase = SingletonBase<Player>.Instance.PlayerCompetition.Phase;

			if (id == ScheduleIdDefine.MatialCompetition && phase != CompetitionPhase.NotCompetition && phase != CompetitionPhase.Ending)
			{
				bool needAvg = false;
				bool nextCheckCompetitionOp = false;

				switch (subSceneName)
				{
					case "avg":
						nextCheckCompetitionOp = true;
						break;

					case "battle":
						// battle -> competition -> other
						SwitchSubSceneAndUnLoad("competition");
						break;

					case "competition":
						if (SingletonBase<Player>.Instance.PlayerCompetition.ShowOpAvg)
						{
							needAvg = true;
						}
						else if (phase == CompetitionPhase.Opening)
						{
							// competition -> battle -> competition -> other
							SwitchSubSceneAndUnLoad("battle");
						}
						else
						{
							needAvg = true;
						}
						break;
				}

				if (needAvg)
				{
					// NextAvg 0 means there is nothing to play, so control moves to the next
					// competition step.
					int avgID = SingletonBase<Player>.Instance.PlayerCompetition.NextAvg;
					if(avgID != 0)
					{
						_subSceneAvg.TriggerAvg(avgID);
						SwitchSubSceneAndUnLoad("avg");
					}
					else
					{
						nextCheckCompetitionOp = true;
					}
				}

				if (nextCheckCompetitionOp)
				{
					// Opening goes to competition. BattleEnd sends the ending request, and
					// CbCompetitionEventHandle continues once it replies. Any other phase goes to
					// battle.
					if (phase == CompetitionPhase.Opening)
					{
						SwitchSubSceneAndUnLoad("competition");
					}
					else if (phase == CompetitionPhase.BattleEnd)
					{
						SingletonBase<Player>.Instance.PlayerCompetition.Event.AddListener(3, new System.Action<CompetitionEvent>(CbCompetitionEventHandle));
						AsyncOpBase req = SingletonBase<Player>.Instance.PlayerCompetition.SendCompetitionEndingReq();
						StartCoroutine(WaitRpcReq(req));
					}
					else
					{
						SwitchSubSceneAndUnLoad("battle");
					}
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// Starts the interaction's follow-up avg when the finished sub-scene is the interaction
		/// and NextAvg is nonzero; returns true only in that case.
		/// </summary>
		private bool CheckHasInteractionAvg(string subSceneName)
		{
			if (_subSceneInteraction.SceneName == subSceneName)
			{
				int avgID = SingletonBase<Player>.Instance.PlayerInteraction.NextAvg;
				if(avgID != 0)
				{
					_subSceneAvg.TriggerAvg(avgID);
					SwitchSubSceneAndUnLoad("avg");
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first anchor with the requested side among this object's children, including
		/// inactive ones. Otherwise it creates a new root GameObject named after the side and binds
		/// its anchor to the camera of the first UICamera child.
		/// </summary>
		private UIAnchor FindUIAnchor(UIAnchor.Side side)
		{
			UIAnchor[] anchors = base.gameObject.GetComponentsInChildren<UIAnchor>(true);
			for (int i = 0; i < anchors.Length; ++i)
			{
				if (anchors[i].side == side)
					return anchors[i];
			}

			UICamera uiCamera = base.gameObject.GetComponentInChildren<UICamera>();
            GameObject anchorSide = new GameObject(string.Format("Anchor_{0}", side));
			UIAnchor anchor = anchorSide.GetAddComponent<UIAnchor>();
			anchor.uiCamera = uiCamera.gameObject.camera;
			anchor.side = side;
			return anchor;
		}

		/// <summary>
		/// Waits until both requests are done. A timeout on either one, or an error on the avg
		/// request, shows a message and returns to the initial state. A mission error is only
		/// logged. An event result loads its priority and description from the event table (0 and
		/// empty if the row is missing) before switching to avg; otherwise the day continues
		/// through DoToday or ToNextDay.
		/// </summary>
		private IEnumerator WaitAvgRequestAndHandleNext(SubSceneAvgRequest req, MissionRpcReq missionReq)
		{
			while (!(req.IsDone && missionReq.IsDone))
			{
				yield return null;
			}

			if (req.TimeOut || missionReq.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}

			if (req.Error != null)
			{
				TitanUtil.Log.Error(req.Error.Message);
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
				yield break;
			}
			
			if (missionReq.Error != null)
			{
				TitanUtil.Log.Error(missionReq.Error.Message);
			}

			if (req.HasEvent)
			{
				int id = req.EventID;
				DesignTableManager _DesignTableManager = SingletonBase<DesignTableManager>.Instance;
				EventDesignTable _eventTable = _DesignTableManager.GetDesignTable<EventDesignTable>();
				EventDesignData _eventTableData = _eventTable.GetDesignData(id);			
				_eventData.eventPrio = _eventTableData != null ? _eventTableData.prio : 0;
				_eventData.content = _eventTableData != null ? _eventTableData.desc : string.Empty;
				SwitchSubSceneAndUnLoad("avg");
			}
			else
			{
				if (DoToday())
				{
					yield break;
				}

				ToNextDay();
			}
		}

		/// <summary>
		/// A null request ends at once. Only TimeOut is checked after completion.
		/// </summary>
		private IEnumerator WaitRpcReq(AsyncOpBase req)
		{
			if(req == null)
			{
				yield break;
			}

			while (!req.IsDone)
			{
				yield return null;
			}
			
			if (req.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
		}
	}

	/// <summary>
	/// Carries the event priority and description from the avg poll to the transition panel shown
	/// for the next avg switch.
	/// </summary>
	internal class EventTransitionData
	{
		public int eventPrio;
		public string content;
	}
}
