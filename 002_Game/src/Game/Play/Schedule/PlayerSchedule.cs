/*
 * Keeps the client's copy of the player's day-by-day schedule, quota and job list, and exchanges
 * them with the server. Outgoing requests go through SendServerReq, which creates a managed async
 * op that sends the command. Every reply carries an error code in intArgs[0] and arrives at
 * OnClientCmdReceived. That method updates the fields, fires ScheduleEvent codes through Event,
 * and then completes the matching request by id. The day map is read and written through the
 * indexer, and a large change of Day clears it, so schedule reads follow the current Day.
 */
using System.Collections.Generic;

using UnityEngine;

using Game.Core.Event;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Form;
using Newtonsoft.Json;
using Game.Form.Table;
using Game.Form.Row;
using Game.Schedule;
using Game.Common;

using TitanUtil;

namespace Game.Play.Schedule
{
	public sealed class PlayerSchedule
	{
		#region public method
		/// <summary>
		/// Listeners register here; state changes in the reply handler and in the Day setter are
		/// announced with a ScheduleEvent code.
		/// </summary>
		public EventDispatcher<ScheduleEvent> Event;
		/// <summary>
		/// Mirror of every value written through the indexer; unlike _schedule, it is not replaced
		/// by SetSchedule or a Day jump, so it can keep entries the live map has dropped.
		/// </summary>
		public Dictionary<int, int> scheduleTemp;
		
		/// <summary>
		/// Drops one day's entry; a later indexer read of that day recreates it as 0.
		/// </summary>
		public void RemoveSchedule( int dayID )
		{
			_schedule.Remove( dayID );
		}
		
		/// <summary>
		/// Counts NextResetTime down by the whole seconds elapsed since it was last set, and clamps
		/// at 0. Assigning NextResetTime restamps RealUpdateTime, so each call measures only from
		/// the previous one. Example: 100 left, stamped at 10.0s, called at 13.7s: 3 seconds are
		/// taken, 97 remains, the new stamp is 13.7s, and the 0.7s fraction is lost.
		/// </summary>
		public void UpdateResetTime()
		{
			float now = Time.realtimeSinceStartup;
			float sub = now - RealUpdateTime;
			ulong subSeconds = (ulong)sub;
			NextResetTime = subSeconds >= NextResetTime ? 0 : NextResetTime - subSeconds;
		}

		/// <summary>
		/// Returns 0 both for an unknown job id and for a job with no uses left; HaveJobSchedule
		/// tells the two apart.
		/// </summary>
		public int GetJobScheduleCanDoTimes( int id )
		{
			if( HaveJobSchedule( id ) )
			{
				return _jobScheduleDic[ id ].times;
			}
			return 0;
		}
		
		/// <summary>
		/// Same 0 fallback for unknown ids as GetJobScheduleCanDoTimes.
		/// </summary>
		public int GetJobScheduleDeadline( int id )
		{
			if( HaveJobSchedule( id ) )
			{
				return _jobScheduleDic[ id ].deadline;
			}
			return 0;
		}
		
		public bool HaveJobSchedule( int id )
		{
			return _jobScheduleDic.ContainsKey( id );
		}
		
		/// <summary>
		/// True only when the job is held, its design row exists with type 5 and a nonzero
		/// useTimes, and its remaining times is 0 or below; an unknown id gives false.
		/// </summary>
		public bool CheckJobScheduleComplete( int id )
		{
			if( HaveJobSchedule( id ) )
			{
				DesignTableManager designTableManager = SingletonBase<DesignTableManager>.Instance;
				ScheduleDesignTable scheduleTable = designTableManager.GetDesignTable<ScheduleDesignTable>();
				ScheduleDesignData scheduleData = scheduleTable.GetDesignData( id );
				
				if( scheduleData == null )
					return false;
				if( scheduleData.type != 5 )
					return false;
				if( scheduleData.useTimes == 0 )
					return false;
				
				return _jobScheduleDic[ id ].times <= 0;
			}
			return false;
		}
		
		/// <summary>
		/// Uses the schedule entry of the current Day; reading it through the indexer adds a 0
		/// entry if that day had none.
		/// </summary>
		public bool	HaveSceneThisWeek()
		{
			return HaveSceneThisWeek( this[ Day ] );
		}
		
		/// <summary>
		/// Scans forward day by day and stops at a date whose week is 7 or at a day with no date
		/// row. Reports whether any scanned day uses the same scene as scheduleID's edu scene. Zero
		/// means no schedule and returns false at once. Each day read through the indexer gains a 0
		/// entry if missing.
		/// </summary>
		public bool HaveSceneThisWeek( int scheduleID )
		{
			if( scheduleID == 0 )
				return false;
			
			// The scan starts at the day after the current one; the current day itself is never
			// compared.
			int	dayCount = _day + 1;
			
			DesignTableManager designTableManager = SingletonBase<DesignTableManager>.Instance;
			ScheduleDesignTable scheduleTable = designTableManager.GetDesignTable<ScheduleDesignTable>();
			ScheduleDesignData scheduleData = scheduleTable.GetDesignData( scheduleID);
			EduSceneDesignTable	eduSceneTable = designTableManager.GetDesignTable<EduSceneDesignTable>();
			EduSceneDesignData	eduSceneData = scheduleData.eduScene == 0 ? null : eduSceneTable.GetDesignData( scheduleData.eduScene );
			string	targetScene = eduSceneData == null ? string.Empty : eduSceneData.scene;
			
			DateDesignTable		dateDesignTable = designTableManager.GetDesignTable<DateDesignTable>();
			DateDesignData		dateDesignData = dateDesignTable.GetDesignData( dayCount );
			
			// 假日直接返回飛
			if( dateDesignData.week == 7 )
				return false;
			
			// From here scheduleData is reused for the day being scanned; a day with no schedule
			// row or no edu scene gets a null scene and never matches.
			scheduleData = scheduleTable.GetDesignData( this[ dayCount ] );
			eduSceneData = scheduleData == null || scheduleData.eduScene == 0 ? null : eduSceneTable.GetDesignData( scheduleData.eduScene );
			while( dateDesignData != null && dateDesignData.week != 7 )
			{
				if( eduSceneData != null && eduSceneData.scene == targetScene )
					return true;
				
				++dayCount;
				
				dateDesignData = dateDesignTable.GetDesignData( dayCount );
				scheduleData = scheduleTable.GetDesignData( this[ dayCount ] );
				eduSceneData = scheduleData == null || scheduleData.eduScene == 0 ? null : eduSceneTable.GetDesignData( scheduleData.eduScene );
			}
			
			return false;
		}

		/// <summary>
		/// Rebuilds the day map from a ScheduleRply; intArgs[0] is the error code already checked
		/// by the caller, so data starts at index 1. strArgs[0] is a flat JSON list of day and
		/// schedule id pairs. Example: [3,101,4,102] sets day 3 to 101 and day 4 to 102, giving
		/// StartDay 3 and LastDay 4.
		/// </summary>
		void SetSchedule( List<uint> intArgs, List<string> strArgs )
		{
			// Replacing the map drops every day not named in this reply.
			_schedule = new Dictionary<int, int>();
			
			_forcedScheduleId = (int)intArgs[ 1 ];
			_scheduledDay = (int)intArgs[ 2 ];
			_useItemId = (int)intArgs[ 3 ];
			
			// Start values that any real day id overrides; if no pair qualifies, StartDay stays
			// 9999 and LastDay stays 0.
			int tempMin = 9999, tempMax = 0;
			
			string scheduleArgs = strArgs[ 0 ];

			List<int> days = JsonConvert.DeserializeObject<List<int>>( scheduleArgs );
			
			for( int i = 0; i < days.Count; i += 2 )
			{
				int id		= days[ i + 0 ];
				int scheduleID = days[ i + 1 ];
				
				this[ id ] = scheduleID;
				
				// Only pairs starting at indices 0 to 24, the first 13, count toward StartDay and
				// LastDay; later pairs are still stored.
				if( i < 26 )
				{
					if( id < tempMin )
						tempMin = id;
					
					if( id > tempMax )
						tempMax = id;
				}
			}
			
			_startDay = tempMin;
			_lastDay = tempMax;
			
			// The job list is optional; when present it replaces the whole job map, otherwise the
			// old map is kept.
			if( strArgs.Count > 1 ){
				_jobScheduleDic = JsonConvert.DeserializeObject<Dictionary<int, JobSchedule>>( strArgs[ 1 ] );
			}
		}
		
		public void OnDestroy()
		{

		}

		/// <summary>
		/// Sends 20 values: the schedule ids for the 18 days after Day, then 1 or 0 for useGem,
		/// then the item id. For example, Day 10 sends days 11 to 28. Days not yet set are sent as
		/// 0, and reading them adds a 0 entry.
		/// </summary>
		public ScheduleRpcReq SendSetScheduleReq( bool useGem, int useItemId )
		{
			List<uint> intArgs = new List<uint>();
			for( int i = 1; i <= 18; i++ )
			{
				intArgs.Add( (uint)this[ Day + i ] );
			}
			if( useGem )
			{
				intArgs.Add( 1 );
			}
			else
			{
				intArgs.Add( 0 );
			}
			intArgs.Add( (uint)useItemId );
			
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.SetScheduleReq, intArgs, null );
			
			return req;
		}
		
		/// <summary>
		/// These requests send only the command with no arguments; any reply reaches
		/// OnClientCmdReceived through PlayerScheduleClientCmd.
		/// </summary>
		public ScheduleRpcReq SendDayReq()
		{	
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.DayReq, null, null );
			
			return req;
		}
		
		public ScheduleRpcReq SendScheduleReq()
		{
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.ScheduleReq, null, null );
			
			return req;
		}
		
		public ScheduleRpcReq SendQuotaReq()
		{
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.QuotaReq, null, null );
			
			return req;
		}
		
		public ScheduleRpcReq SendAddQuotaReq( int cost )
		{
			List<uint> intArgs = new List<uint>();
			intArgs.Add( (uint)cost );
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.AddQuotaReq, intArgs, null );
			
			return req;
		}
		
		public ScheduleRpcReq SendScheduleEndReq()
		{
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.ScheduleEndReq, null, null );
			
			return req;
		}
		
		public ScheduleRpcReq SendBuyScheduleItemReq( int itemId, int cost )
		{
			List<uint> intArgs = new List<uint>();
			intArgs.Add( (uint)itemId );
			intArgs.Add( (uint)cost );
			ScheduleRpcReq req = SendServerReq( ScheduleRpcCmd.BuyScheduleItemReq, intArgs, null );
			
			return req;
		}
		
		/// <summary>
		/// Every schedule request goes through here with a 7 second timeout. If the manager hands
		/// back a request that already has an Error, nothing is sent and that request is returned
		/// as is, so callers must check Error or wait for IsDone. Otherwise the request sends cmd
		/// tagged with its own id, which OnClientCmdReceived later uses to complete it.
		/// </summary>
		public ScheduleRpcReq SendServerReq( ScheduleRpcCmd cmd, List<uint> intArgs, List<string> strArgs )
		{
			float timeout = 7.0f;

            ScheduleRpcReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ScheduleRpcReq>( timeout );
            if( req.Error == null )  req.Execute( cmd, intArgs, strArgs );
            return req;
		}

		/// <summary>
		/// Handles every schedule command pushed by the server; intArgs[0] is always read as the
		/// error code, so each reply must carry at least that value. Fields and events are updated
		/// first, and only then is the pending request with this id completed, so code waiting on
		/// the request sees the new state. Colliders are disabled at the end on every path.
		/// </summary>
		public void OnClientCmdReceived( ScheduleRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
		{	
			ScheduleRpcErrno errno = (ScheduleRpcErrno)intArgs[ 0 ];
			// On failure only the listed commands react; the rest are only logged, and no field
			// changes except through SetScheduleErrorHandler.
			if( errno != ScheduleRpcErrno.Success )
			{
				Log.Error("get error({0}) cmd {1}", errno, cmd);
				switch( cmd )
				{
				case ScheduleRpcCmd.SetScheduleRply:
					SetScheduleErrorHandler( errno );
					break;
				case ScheduleRpcCmd.ScheduleEndRply:
					Event.Dispatch( (int)ScheduleEvent.SCHEDULE_END, new ScheduleEvent( false ) );
					break;
				case ScheduleRpcCmd.AddQuotaRply:
				case ScheduleRpcCmd.BuyScheduleItemRply:					
					SingletonBase<SceneGlobal>.Instance.ShowInfoMsg( SysMsgID.ScheduleError, null, ( (int)errno ).ToString() ); 
					break;
				}
			}
			else
			{			
				switch( cmd )
				{
				case ScheduleRpcCmd.DayReply:
					Day = (int)intArgs[ 1 ];
					break;
				case ScheduleRpcCmd.ScheduleRply:
					SetSchedule( intArgs, strArgs );
					break;
				case ScheduleRpcCmd.SetScheduleRply:
					
					// A successful set consumes the forced schedule, so ForcedScheduleId reads 0
					// afterwards.
					_forcedScheduleId = 0;
					Event.Dispatch( (int)ScheduleEvent.SCHEDULE_START, new ScheduleEvent() );
					break;
				case ScheduleRpcCmd.QuotaRply:
					// Compares with the old quota before overwriting it, so ADD_QUOTA fires only
					// when the quota grows (for example 3 to 5); UPDATE_QUOTA fires every time
					// afterwards.
					if( (int)intArgs[ 1 ] - _scheduleQuota > 0 )
					{
						Event.Dispatch( (int)ScheduleEvent.ADD_QUOTA, new ScheduleEvent() );
					}
					_scheduleQuota = (int)intArgs[ 1 ];
					_addQuotaTimes = (int)intArgs[ 2 ];
					// strArgs[0] is a decimal count parsed as ulong; assigning it also restamps
					// RealUpdateTime for UpdateResetTime.
					NextResetTime = System.Convert.ToUInt64( strArgs[ 0 ] );
					EnableQuota = (int)intArgs[ 3 ] > 0 ? true : false;
					Event.Dispatch( (int)ScheduleEvent.UPDATE_QUOTA, new ScheduleEvent() );
					break;
				case ScheduleRpcCmd.AddQuotaRply:
					_scheduleQuota = (int)intArgs[ 1 ];
					_addQuotaTimes = (int)intArgs[ 2 ];
					Event.Dispatch( (int)ScheduleEvent.ADD_QUOTA, new ScheduleEvent() );
					SingletonBase<SceneGlobal>.Instance.ShowInfoMsg( SysMsgID.AddScheduleQuotaSuccess, null );
					break;
				case ScheduleRpcCmd.ScheduleEndRply:
					Event.Dispatch( (int)ScheduleEvent.SCHEDULE_END, new ScheduleEvent( true ) );
					break;
					
				case ScheduleRpcCmd.BuyScheduleItemRply:
					SingletonBase<SceneGlobal>.Instance.SetColliderEnable( false );
					SingletonBase<SceneGlobal>.Instance.ShowInfoMsg( SysMsgID.BuySuccess, null );
					Event.Dispatch( (int)ScheduleEvent.BUY_ITEM_SUCCESS, new ScheduleEvent( (int)intArgs[ 1 ] ) );
					break;
				case ScheduleRpcCmd.AddJobScheduleTimesReply:
					int jobId = (int)intArgs[ 1 ];
					int addedTimes = (int)intArgs[ 2 ];
					if( _jobScheduleDic.ContainsKey( jobId ) )
					{
						// The server's value replaces the stored count rather than being added to
						// it; unknown ids are ignored, but the change event still fires.
						_jobScheduleDic[ jobId ].times = addedTimes;
					}
					Event.Dispatch( (int)ScheduleEvent.JOB_SCHEDULE_CHANGE );
					
					break;
					
				case ScheduleRpcCmd.RemoveJobScheduleReply:
					int removeId = (int)intArgs[ 1 ];
					if( _jobScheduleDic.ContainsKey( removeId ) )
					{
						_jobScheduleDic.Remove( removeId );
					}
					Event.Dispatch( (int)ScheduleEvent.JOB_SCHEDULE_CHANGE );
					
					break;
				
				case ScheduleRpcCmd.AcceptJobScheduleReply:
					
					string jobScheduleString = strArgs[ 0 ];
					Dictionary<int, JobSchedule> newSchedule = JsonConvert.DeserializeObject<Dictionary<int, JobSchedule>>( jobScheduleString );
					
					// Merges the received jobs into the map, overwriting entries that have the
					// same id and keeping the rest.
					foreach( int newId in newSchedule.Keys )
					{
						_jobScheduleDic[ newId ] = newSchedule[ newId ];
					}
					
					Event.Dispatch( (int)ScheduleEvent.JOB_SCHEDULE_CHANGE );
					
					break;
					
				}
			}
			
			// A pushed reply with no pending request of this id skips this step;
			// ToScheduleException turns Success into null, so the request completes without an
			// error.
			if( SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp( id ) )
			{
				ScheduleRpcReq req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ScheduleRpcReq>( id );
				req.Done( ScheduleRpcReq.ToScheduleException( errno ) );
			}
			
			SingletonBase<SceneGlobal>.Instance.SetColliderEnable( false );
		}
		
		/// <summary>
		/// After a failed set, wipes the next six days of the local plan. Then shows an error
		/// message for the listed codes; any other code shows nothing beyond the log.
		/// </summary>
		void	SetScheduleErrorHandler( ScheduleRpcErrno errno )
		{
			for( int i = 1; i <= 6; ++i )
				this[ Day + i ] = 0;
			switch( errno )
			{
			case ScheduleRpcErrno.FormatError:
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsg( SysMsgID.ScheduleError, null, ( (int)errno ).ToString() );
				break;
			case ScheduleRpcErrno.ItemNotEnough:
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsg( SysMsgID.ScheduleError, null, ( (int)errno ).ToString() );
				break;
			case ScheduleRpcErrno.MoneyNotEnough:
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsg( SysMsgID.ScheduleError, null, ( (int)errno ).ToString() );
				break;
			case ScheduleRpcErrno.OutOfQuota:
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsg( SysMsgID.ScheduleError, null, ( (int)errno ).ToString() );
				break;
			case ScheduleRpcErrno.TodayIsNotSunday:
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsg( SysMsgID.ScheduleError, null, ( (int)errno ).ToString() );
				break;
			case ScheduleRpcErrno.BackpackIsFull:
				SingletonBase<SceneGlobal>.Instance.ShowErrorMsg( SysMsgID.BackpackIsFull, null );
				break;
			}
		}
		#endregion

		#region property
		/// <summary>
		/// Setting the same value does nothing and fires no event. Any other change fires
		/// DAY_ON_CHANGE, and also ON_SUNDAY when the new day's date row has week 7. A jump of more
		/// than one day (5 to 8) clears the day map, while 5 to 6 keeps it. The check is skipped
		/// while the old day is 1, so the first move away from the starting day keeps the map.
		/// </summary>
		public int	Day
		{
			get{ return _day; }
			set
			{
				int tmp = _day;
				if( tmp == value )
				{
					return;
				}
				if( _day != 1 && Mathf.Abs( _day - value ) > 1 )
				{
					_schedule = new Dictionary<int, int>();
				}
				_day = value;
				Event.Dispatch( (int)ScheduleEvent.DAY_ON_CHANGE, new ScheduleEvent( _day ) );
				DesignTableManager designTableManager = SingletonBase<DesignTableManager>.Instance;
				DateDesignTable scheduleTable = designTableManager.GetDesignTable<DateDesignTable>();
				DateDesignData dateDesignData = scheduleTable.GetDesignData( _day );
				if( dateDesignData.week == 7 )
					Event.Dispatch( (int)ScheduleEvent.ON_SUNDAY, new ScheduleEvent( _day ) );
			}
		}
		public int	StartDay
		{
			get{ return _startDay; }
		}
		public int	LastDay
		{
			get{ return _lastDay; }
		}
		public int	ForcedScheduleId
		{
			get{ return _forcedScheduleId; }
		}
		public int	ScheduledDay
		{
			get{ return _scheduledDay; }
		}
		public int	ScheduleQuota
		{
			get{ return _scheduleQuota; }
		}	
		public int	AddQuotaTimes
		{
			get{ return _addQuotaTimes; }
		}
		public bool EnableQuota { get; private set; }
		/// <summary>
		/// The setter also records the current real time, which UpdateResetTime uses as the start
		/// of its countdown.
		/// </summary>
		public ulong NextResetTime
		{
			get{ return _next_reset_time; }
			set{ _next_reset_time = value; _real_update_time = Time.realtimeSinceStartup; }
		}
		public float RealUpdateTime
		{
			get{ return _real_update_time; }
		}
		public bool UseGem
		{
			get{ return _useGem; }
			set{ _useGem = value; }
		}
		public int UseItemId
		{
			get{ return _useItemId; }
			set{ _useItemId = value; }
		}
		/// <summary>
		/// Setting the length allocates a fresh ScheduleItem array of that size and discards the
		/// previous items.
		/// </summary>
		public int	SchedualLen
		{
			get{ return _scheduleLen; }
			set
			{
				_scheduleLen = value;
				_scheduleItem = new ScheduleItem[value];
			}
		}
		public ScheduleItem[]	ScheduleItem
		{
			get{ return _scheduleItem; }
			set{ _scheduleItem = value; }
		}
		
		/// <summary>
		/// Indexed by day id. Reading a missing day inserts and returns 0, so reads grow _schedule;
		/// writing updates both _schedule and scheduleTemp.
		/// </summary>
		public int this[ int idx ]
		{
			get
			{
				if( !_schedule.ContainsKey( idx ) )
				{
					_schedule.Add( idx, 0 );
				}
				
				return _schedule[ idx ];
			}
			
			set
			{
				_schedule[ idx ] = value;
				scheduleTemp[ idx ] = value;
			}
		}
		#endregion

		#region private data
		/// <summary>
		/// Starts at day 1 with empty maps; Event is created here because the Day setter and the
		/// reply handler dispatch through it.
		/// </summary>
		public PlayerSchedule()
		{
			Event = new EventDispatcher<ScheduleEvent>();
			scheduleTemp = new Dictionary<int, int>();
			_day = 1;
			_schedule = new Dictionary<int, int>();
			_useGem = false;
			_scheduleLen = 0;
			_jobScheduleDic = new Dictionary<int, JobSchedule>();

		}
		
		~PlayerSchedule()
		{
			Event = null;
		}
		
		int			_startDay;
		int			_lastDay;
		/// <summary>
		/// Current day; it starts at 1, which also exempts the first Day change from the map reset.
		/// </summary>
		int			_day;
		int			_forcedScheduleId;
		int			_scheduledDay;
		int			_scheduleQuota;
		int			_addQuotaTimes;
		ulong		_next_reset_time;
		float		_real_update_time;
		/// <summary>
		/// Maps day id to schedule id; replaced by SetSchedule and by large Day jumps.
		/// </summary>
		Dictionary<int, int>	_schedule;
		bool		_useGem;
		int			_useItemId;
		int			_scheduleLen;
		ScheduleItem[]	_scheduleItem;
		/// <summary>
		/// Maps job id to JobSchedule; filled by ScheduleRply and by the job-related replies.
		/// </summary>
		Dictionary<int, JobSchedule>	_jobScheduleDic;
		#endregion
	}
}
