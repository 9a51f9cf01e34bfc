/*
 * Energy refresh RPC as an async op. RefreshRpcRequest sends the refresh command with its Id.
 * EnergyRpcRequest holds the result as an EnergyException, which the reply handler sets through
 * Done and callers read through Error.
 */
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Energy
{
	public sealed class RefreshRpcRequest : EnergyRpcRequest
	{
		public RefreshRpcRequest(ulong id, float timeout) : 
		base(id, timeout)
		{
		}
		
		protected override void OnExecute(params object[] args)
		{
			SendEnergyServerCmd(EnergyRpcCmd.RefreshRequest, Id);
		}
	}

	public class EnergyRpcRequest : AsyncOpBase
	{
		EnergyException _energyException;
		
		public EnergyRpcRequest(ulong id, float timeout) : 
		base(id, timeout)
		{
			_energyException = null;
		}
		
		public EnergyException EnergyException
		{
			get
			{
				// An exception set through Done takes precedence. Otherwise an internal failure is
				// converted once and cached: code 4 becomes the timeout exception, and any other
				// code keeps its text.
				if (_energyException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
					case 4:
						_energyException = new EnergyException(EnergyExceptionNo.RPC_ASYNC_OP_TIMEOUT);
						break;
					default:
						_energyException = new EnergyException(EnergyExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
						break;
					}
				}
				return _energyException;
			}
		}
		
		public override ExceptionBase Error
		{
			get
			{
				return this.EnergyException;
			}
		}
		
		public void Done(EnergyException energyException)
		{
			_energyException = energyException;
			base.Done(null);
		}
		
		public static EnergyException ToEnergyException(EnergyRpcErrno errno, params object[] args)
		{
			// Null means success. Unlisted errnos become RPC_UNKNOWN_ERROR, with the errno shown
			// in hex.
			switch (errno)
			{
			case EnergyRpcErrno.Success:
				return null;
			case EnergyRpcErrno.CooldownNotOver:
				return new EnergyException(EnergyException.COOLDOWN_NOT_OVER);
			default:
				return new EnergyException(EnergyException.RPC_UNKNOWN_ERROR, errno);
			}
		}
		
		// send server cmd
		protected static void SendEnergyServerCmd(EnergyRpcCmd cmd, ulong id)
		{
			SolbeNix.ServerRpc.PlayerEnergyServerCmd((uint)cmd, id);
		}
	}
}
