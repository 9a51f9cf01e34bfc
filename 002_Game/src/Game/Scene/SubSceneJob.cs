/*
 * Runs the job screen as a sub-scene: on enable it picks a job type from the current map, asks the
 * server for the job, loads the job panel under an anchor, and fills the panel from the player's
 * job info and design tables. Panel button events start receive, refresh and abort requests that
 * share one request-and-wait pattern, and each success redraws the panel from the updated job
 * info; close marks the scene done. SetJobInfo must run after the panel exists, and it stores the
 * mission row and cost fields that the text helpers and the refresh and abort handlers read later.
 * Disabling the scene removes the panel listeners and hides the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TitanUtil;
using Game.Core.Common;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Gui.Panel;
using Game.Common;
using Game.Play;
using Game.Play.Mission;

namespace Game.Scene
{
	public class SubSceneJob : SceneBase
	{
		/// <summary>
		/// Parent for the loaded job panel; it must be assigned in the inspector, because
		/// LoadPanelData reads its transform.
		/// </summary>
		[SerializeField] private GameObject _panelAnchorBoard = null;

		/// <summary>
		/// Sent with every job request. Init resets it to 3 on each enable and changes it to 4 or 5
		/// only when the current scene is a SceneRoutine on the SKYTREE or HARBOR map.
		/// </summary>
		private int _jobType;
		/// <summary>
		/// Refresh cost shown in the notice and checked by EnsureBalance; SetRefreshCurrency
		/// rewrites it on every SetJobInfo.
		/// </summary>
		private int _refreshCurrType;
		private int _refreshCurrAmount;
		/// <summary>
		/// Abort cost shown in the notice and compared with the local balance; derived from the
		/// mission rewards by SetAbortCurrency.
		/// </summary>
		private int _abortCurrType;
		private int _abortCurrAmount;
		/// <summary>
		/// Last job info read from PlayerMission; GetJobTime takes the start date id from it.
		/// </summary>
		private JobInfo _jobInfo;
		private PanelJob _panelJob;
		/// <summary>
		/// Mission design row for the current job id, or null when the table has no such id; every
		/// text helper checks it first and returns a fallback.
		/// </summary>
		private Form.Row.MissionDesignData _missionData;
		
		public SubSceneJob()
		{
			
		}

		protected override void OnSceneAwake()
		{
			SceneName = "job";
		}

		protected override void OnSceneStart()
		{

		}

		protected override void OnSceneUpdate()
		{

		}

		protected override void OnSceneEnabled()
		{
			// Init must run before the request starts, because the request carries _jobType.
			Init();
			StartCoroutine(SendJobPollReq());
		}

		protected override void OnSceneDisabled()
		{
			UnInit();
		}

		protected override void OnSceneDestroy()
		{		
			// On shutdown the method returns at once; otherwise the panel reference is dropped.
			if(GameRuntime.IsShuttingDown) return;

			_panelJob = null;
		}

		protected override void OnSceneSwitched()
		{
		
		}

		/// <summary>
		/// Sends operation 0 with the job type and waits one frame at a time until the request
		/// finishes. A timeout returns to init, an error is logged and ends this scene, and only
		/// success goes on to load the panel.
		/// </summary>
		private IEnumerator SendJobPollReq()
		{
			MissionRpcReq req = SingletonBase<Player>.Instance.PlayerMission.SendJobOperateReq(0, _jobType);
			
			while(!req.IsDone) yield return null;
			
			if(req.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
			
			if(req.MissionException != null)
			{
				Log.Error("{0}", req.Error);
				SetSceneIsDone();
				yield break;
			}
			
			StartCoroutine(LoadJobData());
		}
	
		/// <summary>
		/// Sent from the receive button with operation 1. Unlike the first request, an error shows
		/// an error message and returns to init; success redraws the panel from the updated job
		/// info.
		/// </summary>
		private IEnumerator SendJobReceiveReq()
		{
			MissionRpcReq req = SingletonBase<Player>.Instance.PlayerMission.SendJobOperateReq(1, _jobType);
			
			while(!req.IsDone) yield return null;
			
			if(req.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
			
			if(req.MissionException != null)
			{
				Log.Error("{0}", req.Error);
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
				yield break;
			}
			
			SetJobInfo();
		}
		
		/// <summary>
		/// Operation 2, started only after the refresh cost was confirmed and EnsureBalance
		/// reported enough currency.
		/// </summary>
		private IEnumerator SendJobRefreshReq()
		{
			MissionRpcReq req = SingletonBase<Player>.Instance.PlayerMission.SendJobOperateReq(2, _jobType);
			
			while(!req.IsDone) yield return null;
			
			if(req.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
			
			if(req.MissionException != null)
			{
				Log.Error("{0}", req.Error);
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
				yield break;
			}
			
			SetJobInfo();
		}
		
		/// <summary>
		/// Operation 3, started only after the abort notice was accepted and the local balance
		/// covered _abortCurrAmount.
		/// </summary>
		private IEnumerator SendJobAbortReq()
		{
			MissionRpcReq req = SingletonBase<Player>.Instance.PlayerMission.SendJobOperateReq(3, _jobType);
			
			while(!req.IsDone) yield return null;
			
			if(req.TimeOut)
			{
				SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
				yield break;
			}
			
			if(req.MissionException != null)
			{
				Log.Error("{0}", req.Error);
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
				yield break;
			}
			
			SetJobInfo();
		}
		
		/// <summary>
		/// Runs the panel load through a CoroutineAggregator so the scene Progress follows it frame
		/// by frame; Progress is copied once more after the loop so the final value is kept.
		/// </summary>
		private IEnumerator LoadJobData()
		{
			CoroutineAggregator aggregator = new CoroutineAggregator();
			aggregator.AddCoroutine(LoadPanelData(), 0);

			var aggregatorEnum = aggregator.ExecuteAll();
			while (aggregatorEnum.MoveNext())
			{
				Progress = aggregator.Progress;
				yield return null;
			}

			Progress = aggregator.Progress;
			// When the panel failed to load, _panelJob stays null and the scene ends instead of
			// drawing the job.
			if(_panelJob == null)
			{
				SetSceneIsDone();
				yield break;
			}
			SetJobInfo();
		}
		
		/// <summary>
		/// Loads the panel named panel_job, attaches it under the anchor, and waits until the load
		/// finishes before handing the request on.
		/// </summary>
		private IEnumerator LoadPanelData()
		{
			LoadPanelRequest panelJobReq = SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_job", _panelAnchorBoard.transform);
			
			while(!panelJobReq.IsDone) yield return null;
			
			PanelPreloaded("panel_job", panelJobReq);
		}
		
		/// <summary>
		/// Turns a finished load into the _panelJob field and wires its events. On a load error it
		/// only logs, which leaves _panelJob null so LoadJobData ends the scene.
		/// </summary>
		private void PanelPreloaded(string panelName, LoadPanelRequest req)
		{
			if(req.PanelException != null)
			{
				Log.Error("{0}", req.PanelException.ToString());
				return;
			}
			
			switch(panelName)
			{
				case "panel_job":
					// The as cast gives null when the loaded panel is not a PanelJob; InitPanelJob
					// then does nothing and LoadJobData ends the scene.
					_panelJob = req.Panel as PanelJob;
					InitPanelJob();
					break;
					
				default:
					Log.Error("Unexpected panel name: {0}", panelName);
					break;
			}
		}
		
		/// <summary>
		/// Builds the panel's view data from the player's job info. The mission row is looked up
		/// and stored first, because the title, time, condition, count, attribute and reward
		/// helpers and SetAbortCurrency all read _missionData, and GetJobTime also reads _jobInfo.
		/// </summary>
		private void SetJobInfo()
		{
			_jobInfo = SingletonBase<Player>.Instance.PlayerMission.JobInfo;
			PanelJob.JobData jobData = new PanelJob.JobData();
			jobData.id = _jobInfo.id;

			Form.Table.MissionDesignTable missionDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.MissionDesignTable>();
			_missionData = missionDesignTable.GetDesignData(jobData.id);

			jobData.abortable = _jobInfo.abortable;
			jobData.refreshable = _jobInfo.refreshable;
			jobData.complete = _jobInfo.complete;
			jobData.title = GetJobTitle();
			jobData.time = GetJobTime();
			jobData.condition = GetJobCondition();
			jobData.count = GetJobCount();
			jobData.attr = GetJobAttributeChange();
			jobData.reward = GetJobReward();

			// Costs are recalculated on every redraw, so the refresh and abort dialogs use the
			// current mission's values.
			SetRefreshCurrency();
			SetAbortCurrency();
			_panelJob.SetJobData(jobData);
		}

		/// <summary>
		/// Subscribes the four button handlers and shows the panel; UnInit removes the same
		/// handlers when the scene is disabled.
		/// </summary>
		private void InitPanelJob()
		{
			if(_panelJob != null)
			{
				_panelJob.Event.AddListener(PanelJobEventType.RECEIVE_ON_CLICK, ReceiveOnClick);
				_panelJob.Event.AddListener(PanelJobEventType.REFRESH_ON_CLICK, RefreshOnClick);
				_panelJob.Event.AddListener(PanelJobEventType.ABORT_ON_CLICK, AbortOnClick);
				_panelJob.Event.AddListener(PanelJobEventType.CLOSE_ON_CLICK, CloseOnClick);
				_panelJob.SetActive(true);		
			}		
		}

		private void ReceiveOnClick(PanelJobEvent evt)
		{
			StartCoroutine(SendJobReceiveReq());
		}

		/// <summary>
		/// Shows a notice with the refresh cost and the currency's display name. On yes,
		/// EnsureBalance checks the balance, and only a true result sends the refresh request.
		/// </summary>
		private void RefreshOnClick(PanelJobEvent evt)
		{
			Action<bool, object[]> fnCurrBalance = (enough, balanceArgs) =>
			{ 
				// Not enough currency, so no request is sent.
				if(enough == false) return;					
				StartCoroutine(SendJobRefreshReq());
			};

			Action fnYes = () =>
			{
				SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance((Game.Play.Currency.CurrencyType)_refreshCurrType, _refreshCurrAmount, fnCurrBalance);
			};

			Form.Table.ItemDesignTable itemDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ItemDesignTable>();
			// The currency type is used as an item id to fetch the name shown in the notice.
			Form.Row.ItemDesignData currItemData = itemDesignTable.GetDesignData(_refreshCurrType);
			object[] args = new object[]{ _refreshCurrAmount, currItemData.name };
			SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.MissionJobRefreshNotice, fnYes, null, args);
		}

		/// <summary>
		/// Shows the abort notice with its cost. On yes, the player's local balance of
		/// _abortCurrType is compared with _abortCurrAmount; the request goes out only when the
		/// balance is at least that amount, otherwise an error message is shown.
		/// </summary>
		private void AbortOnClick(PanelJobEvent evt)
		{
			Action fnYes = () =>
			{
				long balance = SingletonBase<Player>.Instance.PlayerCurrency.Balance((Game.Play.Currency.CurrencyType)_abortCurrType);
				if(balance < _abortCurrAmount)
				{
					SingletonBase<SceneGlobal>.Instance.ShowErrorMsg(SysMsgID.MissionJobAbortNoEnoughGold);
					return;
				}

				StartCoroutine(SendJobAbortReq());			
			};

			Form.Table.ItemDesignTable itemDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ItemDesignTable>();
			Form.Row.ItemDesignData currItemData = itemDesignTable.GetDesignData(_abortCurrType);
			object[] args = new object[]{ _abortCurrAmount, currItemData.name };
			SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.MissionJobAbortNotice, fnYes, null, args);
		}

		private void CloseOnClick(PanelJobEvent evt)
		{
			SetSceneIsDone();
		}

		//////////////////////////////framework//////////////////////////////
		private void Init()
		{
			// Default job type; it stays 3 outside a SceneRoutine or on any other map.
			_jobType = 3;
			if(CheckIsInSceneRoutine())
			{
				// The map is the one mapped to the player's current schedule day.
				int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
				int mapId = SingletonBase<Player>.Instance.PlayerMap.GetMapId(day);
				if(mapId == (int)Form.MapID.SKYTREE)
					_jobType = 4;
				else if(mapId == (int)Form.MapID.HARBOR)
					_jobType = 5;
			}			
		}
		/// <summary>
		/// Mirror of InitPanelJob; with a null panel, as after a failed load, there is nothing to
		/// remove.
		/// </summary>
		private void UnInit()
		{
			if(_panelJob != null)
			{
				_panelJob.Event.RemoveListener(PanelJobEventType.RECEIVE_ON_CLICK, ReceiveOnClick);
				_panelJob.Event.RemoveListener(PanelJobEventType.REFRESH_ON_CLICK, RefreshOnClick);
				_panelJob.Event.RemoveListener(PanelJobEventType.ABORT_ON_CLICK, AbortOnClick);
				_panelJob.Event.RemoveListener(PanelJobEventType.CLOSE_ON_CLICK, CloseOnClick);
				_panelJob.SetActive(false);
			}
		}

		private void SetSceneIsDone()
		{
			IsDone = true;
		}


		/// <summary>
		/// True only when the current scene's exact runtime type is SceneRoutine; a subclass of it,
		/// or no current scene, gives false.
		/// </summary>
		private bool CheckIsInSceneRoutine()
		{
			SceneBase scene = SingletonBase<SceneManager>.Instance.CurScene;
			if(scene == null) return false;
			return scene.GetType() == typeof(SceneRoutine);
		}
		
		/// <summary>
		/// Uses the mission's story text, or the MissionNoData system message when the mission row
		/// is missing, or an empty string if that message is missing as well.
		/// </summary>
		private string GetJobTitle()
		{
			string str = string.Empty;
			if(_missionData == null)
			{
				Form.Table.SysMsgDesignTable sysMsgDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SysMsgDesignTable>();
				Form.Row.SysMsgDesignData	sysMsgDesignData = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionNoData);
				str = sysMsgDesignData != null ? sysMsgDesignData.text : string.Empty;
			}
			else
			{
				str = _missionData.storyDesc;
			}
			return str;
		}
		
		/// <summary>
		/// Builds a range from the start of the week that holds the job's start date id to the end
		/// of the week that holds its deadline. Each side is formatted from its date row as month,
		/// day and a lesson text, with an empty lesson on holidays; a missing date row leaves that
		/// side empty while the tilde remains.
		/// </summary>
		private string GetJobTime() // M月D日 X限目階段
		{
			string str = string.Empty;
			if(_missionData == null) return str;

			Form.Table.DateDesignTable dateDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.DateDesignTable>();
			Form.Table.ScheduleDesignTable scheduleDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ScheduleDesignTable>();
			Form.Table.SysMsgDesignTable sysMsgDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SysMsgDesignTable>();
			if(dateDesignTable == null || scheduleDesignTable == null || sysMsgDesignTable == null)
				return str;
				
			Form.Row.ScheduleDesignData scheduleDesignData = scheduleDesignTable.GetDesignData(_missionData.Case.v1);
			if(scheduleDesignData == null) return str;
			// The deadline counts the start id itself, hence the minus one: start 10 with deadline
			// 3 gives 12.
			int deadlineId = _jobInfo.start + scheduleDesignData.deadline - 1;

			int startId = dateDesignTable.GetWeekStartId(_jobInfo.start);
			int endId = dateDesignTable.GetWeekEndId(deadlineId);
			string strStart = string.Empty;
			string strEnd = string.Empty;
			Form.Row.SysMsgDesignData msgDateData = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionDateWithoutYear);
			Form.Row.SysMsgDesignData msgLessonMorning = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionDateAM);
			Form.Row.SysMsgDesignData msgLessonAfternoon = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionDatePM);
			Form.Row.DateDesignData dateData;

			dateData = dateDesignTable.GetDesignData(startId);
			if(dateData != null)
			{
				int m = dateData.month;
				int d = dateData.day;
				int w = dateData.week;
				int l = dateData.lesson;
				if(w == (int)Form.WeekID.Holiday)
				{
					strStart = string.Format(msgDateData.text, m, d, string.Empty);
				}
				else
				{
					// Any lesson value other than Morning gets the afternoon text.
					string strLesson = l == (int)Form.LessonID.Morning ? msgLessonMorning.text : msgLessonAfternoon.text;
					strStart = string.Format(msgDateData.text, m, d, strLesson);
				}
			}

			dateData = dateDesignTable.GetDesignData(endId);
			if(dateData != null)
			{
				int m = dateData.month;
				int d = dateData.day;
				int w = dateData.week;
				int l = dateData.lesson;
				if(w == (int)Form.WeekID.Holiday)
				{
					strEnd = string.Format(msgDateData.text, m, d, string.Empty);
				}
				else
				{
					string strLesson = l == (int)Form.LessonID.Morning ? msgLessonMorning.text : msgLessonAfternoon.text;
					strEnd = string.Format(msgDateData.text, m, d, strLesson);
				}
			}
			
			str = string.Format("{0} ~ {1}", strStart, strEnd);			

			return str;
		}
		
		/// <summary>
		/// Joins one piece per check entry with a single space. Type 1 names a value from the value
		/// table; type 2 formats a character's short name through the MissionConditionRS message. A
		/// cmp of 1 shows &gt;= and any other cmp shows &lt;. Other types or missing rows yield an
		/// empty piece that is still joined.
		/// </summary>
		private string GetJobCondition() // <種類> >= <數値>
		{
			string str = string.Empty;
			if(_missionData == null) return str;

			Form.Table.CharacterDesignTable characterDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.CharacterDesignTable>();
			Form.Table.SysMsgDesignTable sysMsgDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SysMsgDesignTable>();
			Form.Table.ValueDesignTable valueDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ValueDesignTable>();
			if(characterDesignTable == null || sysMsgDesignTable == null || valueDesignTable == null)
				return str;
				
			for(int i = 0; i < _missionData.CheckList.Count; ++i)
			{
				int checkType = _missionData.CheckList[i].type;
				string subStr = string.Empty;
				if(checkType == 1)
				{
					int valueType = _missionData.CheckList[i].v1;
					int amount = _missionData.CheckList[i].v2;
					string symbol = _missionData.CheckList[i].cmp == 1 ? ">=" : "<";

					Form.Row.ValueDesignData valueData = valueDesignTable.GetDesignData(valueType);
					if(valueData != null)
						subStr = string.Format("{0} {1} {2}", valueData.name, symbol, amount);
				}
				else if(checkType == 2)
				{
					int charId = _missionData.CheckList[i].v1;
					int lowerLimit = _missionData.CheckList[i].v2;
					string symbol = _missionData.CheckList[i].cmp == 1 ? ">=" : "<";
					
					Form.Row.CharacterDesignData charData = characterDesignTable.GetDesignData(charId);
					Form.Row.SysMsgDesignData msgData = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionConditionRS);
					if(charData != null && msgData != null)
					{
						string strName = string.Format(msgData.text, charData.shortName);
						subStr = string.Format("{0} {1} {2}", strName, symbol, lowerLimit);
					}
				}
				
				if(i == 0) str = subStr;
				else str = string.Format("{0} {1}", str, subStr);
			}			
			
			return str;
		}
		
		/// <summary>
		/// The use count comes first, directly followed by the MissionJobCount text with no
		/// separator.
		/// </summary>
		private string GetJobCount() // <使用回数>回
		{
			string str = string.Empty;
			if(_missionData == null) return str;

			Form.Table.ScheduleDesignTable scheduleDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ScheduleDesignTable>();
			Form.Table.SysMsgDesignTable sysMsgDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SysMsgDesignTable>();
			if(scheduleDesignTable == null || sysMsgDesignTable == null)
				return str;
				
			Form.Row.ScheduleDesignData scheduleDesignData = scheduleDesignTable.GetDesignData(_missionData.Case.v1);
			Form.Row.SysMsgDesignData msgData = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionJobCount);
			if(scheduleDesignData == null || msgData == null)
				return str;
				
			str = string.Format("{0}{1}", scheduleDesignData.useTimes, msgData.text);
			
			return str;
		}
		
		/// <summary>
		/// Lists the attributes of the lesson reached through the schedule's classLevel1. Each
		/// attribute with a positive id and a value row is named through the raise message when its
		/// min is zero or more, and through the drop message when it is negative; pieces are joined
		/// with two spaces.
		/// </summary>
		private string GetJobAttributeChange() // <上昇ステービ名>，<下落ステータス名>
		{
			string str = string.Empty;
			if(_missionData == null) return str;

			Form.Table.LessonDesignTable lessonDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.LessonDesignTable>();
			Form.Table.ScheduleDesignTable scheduleDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ScheduleDesignTable>();
			Form.Table.SysMsgDesignTable sysMsgDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SysMsgDesignTable>();
			Form.Table.ValueDesignTable valueDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ValueDesignTable>();
			if(lessonDesignTable == null || scheduleDesignTable == null || sysMsgDesignTable == null || valueDesignTable == null)
				return str;
				
			Form.Row.ScheduleDesignData scheduleDesignData = scheduleDesignTable.GetDesignData(_missionData.Case.v1);
			Form.Row.SysMsgDesignData msgRaise = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionJobAttrChangeUp);
			Form.Row.SysMsgDesignData msgDrop = sysMsgDesignTable.GetDesignData((int)SysMsgID.MissionJobAttrChangeDown);
			if(scheduleDesignData == null || msgRaise == null || msgDrop == null)
				return str;
			
			Form.Row.LessonDesignData lessonDesignData = lessonDesignTable.GetDesignData(scheduleDesignData.classLevel1);
			if(lessonDesignData == null) return str;
			for(int i = 0; i < lessonDesignData.attributes.Length; ++i)
			{
				int valueId = lessonDesignData.attributes[i].id;
				int amount = lessonDesignData.attributes[i].min;
				// Ids of zero or below are skipped.
				if(valueId <= 0) continue;

				Form.Row.ValueDesignData valueData = valueDesignTable.GetDesignData(valueId);
				if(valueData == null) continue;
				
				string subStr = string.Empty;
				if(amount >= 0)
					subStr = string.Format(msgRaise.text, valueData.name);
				else
					subStr = string.Format(msgDrop.text, valueData.name);
				
				if(i == 0) str = subStr;
				else str = string.Format("{0}  {1}", str, subStr);
			}
			
			return str;
		}
		
		/// <summary>
		/// Type 1 rewards show item name, x and amount, so an item with amount 5 ends in x5; type 2
		/// rewards show value name and amount separated by a space. Pieces are joined with two
		/// spaces, and other types or missing rows add an empty piece.
		/// </summary>
		private string GetJobReward()
		{
			string str = string.Empty;
			if(_missionData == null) return str;

			Form.Table.ItemDesignTable itemDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ItemDesignTable>();
			Form.Table.ValueDesignTable valueDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.ValueDesignTable>();
			if(itemDesignTable == null || valueDesignTable == null)
				return str;
				
			for(int i = 0; i < _missionData.RewardList.Count; ++i)
			{
				int rewardType = _missionData.RewardList[i].type;
				string subStr = string.Empty;
				if(rewardType == 1)
				{
					int itemId = _missionData.RewardList[i].v1;
					int amount = _missionData.RewardList[i].v2;

					Form.Row.ItemDesignData itemData = itemDesignTable.GetDesignData(itemId);
					if(itemData != null)
						subStr = string.Format("{0}x{1}", itemData.name, amount);
				}
				else if(rewardType == 2)
				{
					int valueId = _missionData.RewardList[i].v1;
					int amount = _missionData.RewardList[i].v2;

					Form.Row.ValueDesignData valueData = valueDesignTable.GetDesignData(valueId);
					if(valueData != null)
						subStr = string.Format("{0} {1}", valueData.name, amount);
				}
				
				if(i == 0) str = subStr;
				else str = string.Format("{0}  {1}", str, subStr);
			}			
			
			return str;
		}
		
		/// <summary>
		/// Reads type and amount from the JobRefresh system cost row, looking the row up once per
		/// field.
		/// </summary>
		private void SetRefreshCurrency()
		{
			int systemCostID = SystemCostType.JobRefresh;
			Form.Table.SystemCostDesignTable systemCostDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SystemCostDesignTable>();
			_refreshCurrType = systemCostDesignTable.GetDesignData(systemCostID).type;
			_refreshCurrAmount = systemCostDesignTable.GetDesignData(systemCostID).amount;
		}
		
		/// <summary>
		/// The abort cost is half the summed v2 of type 1 rewards whose v1 equals the Gold value
		/// id, charged in Gold. A sum of zero or less after halving falls back to the JobAbort
		/// system cost row for both type and amount.
		/// </summary>
		private void SetAbortCurrency()
		{
			_abortCurrType = (int)Form.ValueID.Gold;
			_abortCurrAmount = 0;
			// Without a mission row the cost stays 0 Gold and the system cost fallback is not
			// reached.
			if(_missionData == null) return;
			
			for(int i = 0; i < _missionData.RewardList.Count; ++i)
			{
				int rewardType = _missionData.RewardList[i].type;
				if(rewardType != 1) continue;
				int valueType = _missionData.RewardList[i].v1;
				if(valueType != (int)Form.ValueID.Gold) continue;
				int amount = _missionData.RewardList[i].v2;
				_abortCurrAmount += amount;
			}
			// Integer division truncates: rewards of 300 and 101 give 401 / 2 = 200, and a total
			// of 1 becomes 0, which takes the fallback below.
			_abortCurrAmount /= 2;
			if(_abortCurrAmount <= 0)
			{
				int systemCostID = SystemCostType.JobAbort;
				Form.Table.SystemCostDesignTable systemCostDesignTable = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<Form.Table.SystemCostDesignTable>();
				_abortCurrType = systemCostDesignTable.GetDesignData(systemCostID).type;
				_abortCurrAmount = systemCostDesignTable.GetDesignData(systemCostID).amount;
			}
		}
	}
}
