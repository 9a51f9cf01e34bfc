/*
 * Async operation for one schedule request. Execute sends the command to the server tagged with
 * the request id. PlayerSchedule later completes it through Done, passing a ScheduleException, or
 * null on success.
 */
using System.Collections.Generic;

using UnityEngine;

using Game.Core.Async;
using Game.Core.Common;

using SolbeNix;

using Game.Common;

namespace Game.Play.Schedule
{
	public class ScheduleRpcReq : AsyncOpBase
	{
		private ScheduleException _scheduleException;
		
		public ScheduleRpcReq( ulong id, float timeout )
			: base( id, timeout )
		{
			_scheduleException = null;
		}
		
		/// <summary>
		/// Args come from PlayerSchedule.SendServerReq in the order cmd, int list, string list;
		/// either list may be null.
		/// </summary>
		protected override void OnExecute(params object[] args)
		{
			ScheduleRpcCmd cmd = (ScheduleRpcCmd)args[ 0 ];
			List<uint> 	intArgs = args[ 1 ] as List<uint>;
			List<string> strArgs = args[ 2 ] as List<string>;
			
			SendScheduleServerCmd( cmd, Id, intArgs, strArgs );
		}
		
		public ScheduleException ScheduleException
		{
			// Builds the exception lazily from the base class's InternalError and caches it:
			// number 4 becomes code 16, and anything else becomes code 17 with the error text.
			get
			{
				if (_scheduleException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
						case 4:
							_scheduleException = new ScheduleException( 16 );
							break;

						default:
							_scheduleException = new ScheduleException( 17, InternalError.ToString() );
							break;
					}
				}

				return _scheduleException;
			}
		}
		
		public override ExceptionBase Error
		{
			get { return ScheduleException; }
		}
		
		/// <summary>
		/// Stores the outcome here and completes the base with no error, so failures are reported
		/// only through Error.
		/// </summary>
		public void Done(ScheduleException scheduleException)
		{
			_scheduleException = scheduleException;
			base.Done(null);
		}
		
		/// <summary>
		/// Success maps to null, CooldownNotOver to code 32, and every other errno to code 33
		/// carrying the errno.
		/// </summary>
		public static ScheduleException ToScheduleException( ScheduleRpcErrno errno, params object[] args )
		{
			switch (errno)
			{
				case ScheduleRpcErrno.Success:
					return null; 

				case ScheduleRpcErrno.CooldownNotOver:
					return new ScheduleException( 32 );

				default:
					return new ScheduleException( 33, errno );
			}
		}
		
		protected static void SendScheduleServerCmd( ScheduleRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs )
		{
			ServerRpc.PlayerScheduleServerCmd( (uint)cmd, id, intArgs, strArgs );
		}
	}
}
