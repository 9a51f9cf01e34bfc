/*
 * Holds the player's education state on the client and drives its RPCs. The Send methods create
 * managed async ops with a timeout of 7.0 and execute them. Server replies come back through
 * OnClientCmdReceived, which parses the JSON, updates the schedule cache or the per-day results,
 * dispatches an EduEvent that carries an exception on failure, and completes the matching op.
 * Queries read the cached dictionaries together with the current day from PlayerSchedule, the
 * design tables and the backpack.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TitanUtil;
using SolbeNix;
using Game.Education;
using Game.Core.Common;
using Game.Core.Async;
using Game.Core.Event;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;


namespace Game.Play.Edu
{
	public sealed class PlayerEdu
	{
		public bool AutoSkip
		{
			get ;
			internal set;
		}
		
		public EventDispatcher<EduEvent> Event
		{
			get;
			private set;
		}

		// 缓存玩家的上课次数与课表数据
		Dictionary<int, EduScheduleStruct> _eduScheduleStructDic;
		// 今天的业务影响结果 以 (玩家的第几天 , 结果)
		Dictionary<int, EduPlayInfo> _dayResultDic;
		// 是否已经拿到过增量数据了 只拿一次 由玩家自己维护
		bool _alreadyGetData;
		
		public PlayerEdu()
		{
			_dayResultDic = new Dictionary<int, EduPlayInfo> ();
			_eduScheduleStructDic = new Dictionary<int, EduScheduleStruct> ();

			this.Event = new EventDispatcher<EduEvent>();

			_alreadyGetData = false;
		}
		//获取课表使用次数
		public int GetScheduleUseTimes(int scheduleID)
		{
			// A schedule that is not cached reports 0 uses.
			return _eduScheduleStructDic.ContainsKey (scheduleID) ? _eduScheduleStructDic[scheduleID].useTimes : 0;
		}

		//获取课规 
		public int GetCurLesson(int scheduleID)
		{
			// Returns 0 when the schedule is not cached or has no lesson. For schedule types 1, 2
			// and 5 it also returns 0 when the backpack holds fewer of the lesson's item than
			// itemCost. For example, itemCost 3 with 2 in stock gives 0. A lesson with itemId 0
			// needs no item.
			int retLessonID = _eduScheduleStructDic.ContainsKey (scheduleID) ? _eduScheduleStructDic [scheduleID].lesson : 0;
			if(retLessonID == 0)
			{
				return retLessonID;
			}
			var scheduleTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ScheduleDesignTable>();
			var eduData = scheduleTable.GetDesignData(scheduleID);

			//部分课表类型的课程根据物品消耗判定 
			if(eduData.type == 1 || eduData.type == 2 || eduData.type == 5)
			{
				var lessonTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<LessonDesignTable>();
				var lessonData = lessonTable.GetDesignData(retLessonID);
				if(lessonData.itemId != 0)
				{
					int num = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(lessonData.itemId);
					if(num < lessonData.itemCost)
					{
						return 0;
					}
				}
			}
			return retLessonID;
		}
		
		public EduPlayInfo GetTodayEduPlayInfo()
		{
			int today = SingletonBase<Player>.Instance.PlayerSchedule.Day;
			// Day 0 means there is no current day, so no info is returned here, and
			// TodayIsShowOver reports true.
			if(today == 0)
				return null;
			return GetEduPlayInfo (today);
		}
		
		public EduPlayInfo GetEduPlayInfo(int dayID)
		{
			return _dayResultDic.ContainsKey (dayID) ? _dayResultDic [dayID] : null;
		}
		
		public bool TodayIsShowOver()
		{
			int today = SingletonBase<Player>.Instance.PlayerSchedule.Day;
			if(today == 0)
				return true;

			return TheDayIsShowOver (today);
		}

		public bool TheDayIsShowOver(int dayID)
		{
			EduPlayInfo eduPlayInfo = GetEduPlayInfo (dayID);
			// A day with no recorded result counts as shown over.
			return eduPlayInfo != null ? eduPlayInfo.showOver : true;
		}
		
		private void SetEduScheduleStruct (JObject edutimes, JObject lessones)
		{
			// 课表 Dictionary<课表ID , 次数>
			if (edutimes != null)
			{
				// Entries are created on demand and only useTimes is overwritten, so schedules
				// absent from this reply keep their cached values.
				foreach(var pair in edutimes)
				{
					int key = Convert.ToInt32(pair.Key);
					if (!_eduScheduleStructDic.ContainsKey(key))
					{
						_eduScheduleStructDic[key] = new EduScheduleStruct();
					}
					_eduScheduleStructDic[key].useTimes = (int)pair.Value;
				}
			}

			// 课程 Dictionary<课表ID , 课程ID>
			if (lessones != null)
			{
				foreach (var pair in lessones) 
				{
					int scheduleID = Convert.ToInt32(pair.Key);
					// Runs after the times loop, which creates an entry for each schedule ID it
					// lists; this loop only fills in the lesson of an entry through the indexer.
					_eduScheduleStructDic[scheduleID].lesson = (int)pair.Value;
				}
			}
		}
		
		private void SetExecuteLessonesResult(JArray result)
		{
			// 解出第几天
			if (result == null)
			{
				var e = new EduException(34);
				this.Event.Dispatch(3, new EduEvent(e));
				Log.Error(e.Message);
				return;
			}

			if(result.Count == 0)
			{
				return;
			}
			
			// Array layout: [0] day, [1] schedule, [2] lesson, [3] state, [4] fatigue before, [5]
			// attribute pairs, [6] show-over flag, then optional [7] friend bond pair and [8] skip
			// flag. An existing day entry is updated in place.
			var dayID = (int)result[0];
			if(!_dayResultDic.ContainsKey(dayID))
			{
				_dayResultDic[dayID] = new EduPlayInfo();
			}
			
			_dayResultDic[dayID].scheduleID = (int)result[1];
			_dayResultDic[dayID].lessonID = (int)result[2];
			_dayResultDic[dayID].state = (ResultState)(int)result[3];
			_dayResultDic[dayID].brforeFatigue = (int)result[4];
			_dayResultDic[dayID].showOver = (bool)result[6];
		

			// 数值
			List<List<int>> attributes = JsonConvert.DeserializeObject <List<List<int>>>(result[5].ToString());
			for (int i = 0; i < attributes.Count; ++i)
			{
				EduPlayAttr item = new EduPlayAttr();
				item.id = attributes[i][0];
				item.val = attributes[i][1];
				_dayResultDic[dayID].values.Add(item);
			}

			// 检查课程每课的伙伴加送羁绊值
			if(result.Count > 7)
			{
				List<int> friendBounds = JsonConvert.DeserializeObject <List<int>>(result[7].ToString());
				if(friendBounds.Count > 0)
				{					
					_dayResultDic[dayID].friendBounds.id = friendBounds[0];
					_dayResultDic[dayID].friendBounds.val = friendBounds[1];
				}
			}

			if(result.Count > 8)
			{
				_dayResultDic[dayID].skip = (bool)result[8];
			}

			// Money and fatigue are not in the reply. They come from the lesson's design row and
			// stay 0 when the lesson is 0 or the row is missing.
			if (_dayResultDic [dayID].lessonID != 0)
			{
				var lessonTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<LessonDesignTable>();
				var lessonData = lessonTable.GetDesignData(_dayResultDic[dayID].lessonID);
				if(lessonData != null)
				{
					_dayResultDic[dayID].money = lessonData.moneyCost;
					_dayResultDic[dayID].fatigue = lessonData.fatigue;
				}
			}
		}
		
		private void SetDayOverData(int dayID, JToken dayOverData)
		{
			// A missing flag leaves the day unchanged. Otherwise the day must already have an
			// entry, because the dictionary is indexed directly.
			if(dayOverData == null)
				return;
			bool showOver = (bool)dayOverData;
			_dayResultDic[dayID].showOver = showOver;
		}
		
		public EduGetDataRpcRequest SendGetDataRpcRequest(params object[] args)
		{
			EduGetDataRpcRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<EduGetDataRpcRequest>(7.0f);
			// Data is fetched from the server only once per PlayerEdu. After a successful reply,
			// each call completes the new op at once through AsyncOpBase.Done, bypassing
			// EduRpcRequest.Done, so Error stays null and the cached data is used.
			if(_alreadyGetData == false)
			{
				request.Execute(args);
			}
			else
			{
				((AsyncOpBase)request).Done(null);
			}
			return request;
		}
		
		public EduResultsRpcRequest SendGetResultsRpcRequest(params object[] args)
		{
			// Clearing first means the reply rebuilds each day's EduPlayInfo from scratch. Until
			// the reply arrives, GetEduPlayInfo returns null for every day.
			_dayResultDic.Clear();
			EduResultsRpcRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<EduResultsRpcRequest>(7.0f);
			if(request.Error == null)
			{
				request.Execute(args);
			}
			return request;
		}
		
		public EduShowOverRpcRequest SendClientShowOver(int dayID)
		{
			EduShowOverRpcRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<EduShowOverRpcRequest>(7.0f);
			if(request.Error == null)
			{
				request.Execute(dayID.ToString());
			}
			return request;
		}
		
		public void OnClientCmdReceived(EduRpcCmd cmd, ulong id, string replydata)
		{
			// replydata must be a JSON object with string keys: "1" errno, "2" result array, "3"
			// schedule use counts, "4" lessons, "5" day, "6" show-over flag.
			JObject jobj = JObject.Parse(replydata);
			switch (cmd)
			{
			case EduRpcCmd.WeekEduOverReply:
				HandleWeekOverReply (jobj);
				break;
			case EduRpcCmd.GetEduDataReply:
				HandleDataReply  (id, jobj);
				break;
			case EduRpcCmd.TodayOverReply:
				HandleTodayOverReply(id, jobj);
				break;
			case EduRpcCmd.LessonResultReply:
				HandleLessonResults(id, jobj);
				break;
			default:
				Log.Warn("Unknown cmd '{0}' received", cmd);
				break;
			}
		}

		void HandleWeekOverReply (JObject jobj)
		{
			// Week-over is a server push with no op to complete. On success it overwrites counts
			// and lessons for the listed schedules, and both outcomes are sent out as event 3.
			EduRpcErrno errno = (EduRpcErrno)(int)jobj ["1"];
			if (errno == EduRpcErrno.Success)
			{
				// 返回新一周全新开课表
				SetEduScheduleStruct((jobj ["3"] as JObject) , (jobj ["4"] as JObject));
				this.Event.Dispatch(3, new EduEvent());
			}
			else
			{
				EduException e = EduRpcRequest.ToEduException(errno);
				this.Event.Dispatch(3, new EduEvent(e));
			}
		}

		/// <summary>
		/// edu数据下发 : {课表/课程}
		/// </summary>
		void HandleDataReply(ulong id, JObject jobj)
		{
			// A reply whose op is no longer managed is dropped entirely, with no cache update and
			// no event.
			if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
			{
				return;
			}
			
			EduRpcErrno errno = (EduRpcErrno)(int)jobj ["1"];
			if (errno == EduRpcErrno.Success)
			{
				SetEduScheduleStruct((jobj ["3"] as JObject) , (jobj ["4"] as JObject));

				// The flag is set only on success, so a failed fetch is sent to the server again
				// by the next SendGetDataRpcRequest.
				if(_alreadyGetData == false)
				{
					_alreadyGetData = true;
				}

				this.Event.Dispatch(1, new EduEvent());
			}
			else
			{
				EduException e = EduRpcRequest.ToEduException(errno);
				this.Event.Dispatch(1, new EduEvent(e));
			}
			
			// done
			EduGetDataRpcRequest request = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<EduGetDataRpcRequest>(id);
			request.Done(EduRpcRequest.ToEduException(errno));
		}
		
		/// <summary>
		/// edu当天演出结束回复
		/// </summary>
		void HandleTodayOverReply(ulong id, JObject jobj)
		{
			EduRpcErrno errno = (EduRpcErrno)(int)jobj ["1"];
			int dayID = (int)jobj ["5"];

			// On failure the day is passed into the exception and the pending op, if still
			// present, is completed with that exception.
			if (errno != EduRpcErrno.Success)
			{
				EduException e = EduRpcRequest.ToEduException(errno, dayID);
				this.Event.Dispatch(5, new EduEvent(e));
				EduShowOverRpcRequest failedRequest = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<EduShowOverRpcRequest>(id);
				if (failedRequest != null)
				{
					failedRequest.Done(e);
				}
				return;
			}
			
			// Unlike the other reply handlers, this one updates state and dispatches event 5 even
			// when the op is gone; TryGet allows the op to be absent.
			SetDayOverData(dayID, jobj ["6"]);
			this.Event.Dispatch(5, new EduEvent());

			// done
			EduShowOverRpcRequest request = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<EduShowOverRpcRequest>(id);
			if (request != null)
			{
				request.Done(EduRpcRequest.ToEduException(errno));
			}
		}
		
		/// <summary>
		/// edu课程结果
		/// </summary>
		void HandleLessonResults(ulong id, JObject jobj)
		{
			// Same order as HandleDataReply: drop replies without a managed op, update state,
			// dispatch event 6, then complete the op.
			if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
			{
				return;
			}
			
			EduRpcErrno errno = (EduRpcErrno)(int)jobj ["1"];
			if (errno == EduRpcErrno.Success)
			{
				SetExecuteLessonesResult(jobj ["2"].ToObject<JArray> ());
				this.Event.Dispatch(6, new EduEvent());
			}
			else
			{
				EduException e = EduRpcRequest.ToEduException(errno);
				this.Event.Dispatch(6, new EduEvent(e));
			}
			
			// done
			EduResultsRpcRequest request = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<EduResultsRpcRequest>(id);
			request.Done(EduRpcRequest.ToEduException(errno));
		}
	}
}
