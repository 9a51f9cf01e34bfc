/*
 * Async operations for the education RPCs. Each sealed subclass sends one command through
 * SendEduServerCmd when executed, passing its operation Id so the reply can be matched back to it.
 * The base class turns server errnos and internal failures into EduException values. A reply
 * handler completes the op with Done, and callers read the outcome from Error.
 */
using SolbeNix;
using Game.Education;
using Game.Core.Common;
using Game.Core.Async;

namespace Game.Play.Edu
{
	// 下载edu数据 包括课表 课程
	public sealed class EduGetDataRpcRequest : EduRpcRequest
	{
		public EduGetDataRpcRequest(ulong id, float timeout) : 
		base(id, timeout)
		{
		}
		
		protected override void OnExecute(params object[] args)
		{
			SendEduServerCmd(EduRpcCmd.GetEduDataReq, Id, string.Empty);
		}
	}
	
	// 课程结果
	public sealed class EduResultsRpcRequest : EduRpcRequest
	{
		public EduResultsRpcRequest(ulong id, float timeout) : 
		base(id, timeout)
		{
		}
		
		protected override void OnExecute(params object[] args)
		{
			SendEduServerCmd(EduRpcCmd.LessonResultReq, Id , string.Empty);
		}
	}	

	// 举行演出
	public sealed class EduShowOverRpcRequest : EduRpcRequest
	{
		public EduShowOverRpcRequest(ulong id, float timeout) : 
		base(id, timeout)
		{
		}
		
		protected override void OnExecute(params object[] args)
		{
			// dayID
			var value = (string)args[0];
			// The cast requires args[0] to be a string; PlayerEdu.SendClientShowOver supplies the
			// day number through ToString, and it is sent as the command's text payload.
			SendEduServerCmd(EduRpcCmd.TodayOverReq, Id, value);
		}
	}

	public class EduRpcRequest : AsyncOpBase
	{
		public EduRpcRequest(ulong id, float timeout) : 
		base(id, timeout)
		{
		}
		
		public override ExceptionBase Error
		{
			get
			{
				// An exception set through Done takes precedence. Otherwise an internal failure is
				// converted once and cached in RpcException, so later reads return the same
				// object. Internal code 4 becomes the timeout exception carrying Id, and any other
				// code keeps the internal error's text.
				if (RpcException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
					case 4:
						RpcException = new EduException(EduExcptionNo.RPC_ASYNC_OP_TIMEOUT, Id);
						break;
					default:
						RpcException = new EduException(EduExcptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
						break;
					}
				}
				return RpcException;
			}
		}
		
		protected EduException RpcException
		{
			get;
			private set;
		}
		
		public void Done(EduException exception)
		{
			RpcException = exception;
			// The base completion receives null, so the failure travels only in RpcException,
			// which Error returns first.
			base.Done(null);
		}
		
		public static EduException ToEduException(EduRpcErrno errno, params object[] args)
		{
			// Success maps to null, so Done with the result means success. LastDayResultNotRemove
			// and ClientDayLessonError read args[0] as an int. Unlisted errnos become code 35
			// carrying the errno.
			switch (errno)
			{
			case EduRpcErrno.Success:
				return null;
			case EduRpcErrno.LastDayResultNotRemove:
				return new EduException(33, (int)args[0]);
			case EduRpcErrno.CooldownNotOver:
				return new EduException(32);
			case EduRpcErrno.ClientDayLessonError:
				return new EduException(36, (int)args[0]);
			case EduRpcErrno.ResultsIsNull:
				return new EduException(37);
			case EduRpcErrno.ClientDayNotMatch:
				return new EduException(38);
			case EduRpcErrno.GetWrongScheduleId:
				return new EduException(40);
			case EduRpcErrno.LastEduNotOver:
				return new EduException(39);
			case EduRpcErrno.NotSaveResult:
				return new EduException(41);
			case EduRpcErrno.NotExecuteSchedule:
				return new EduException(48);
			case EduRpcErrno.WithdrawFailure:
				return new EduException(49);
			case EduRpcErrno.RemoveItemFailure:
				return new EduException(50);
			default:
				return new EduException(35, errno);
			}
		}
		
		/// <summary>
		/// send server cmd
		/// </summary>
		protected static void SendEduServerCmd(EduRpcCmd cmd, ulong id, string str)
		{
			ServerRpc.PlayerEducationServerCmd((uint)cmd, id, str);
		}
	}
}
