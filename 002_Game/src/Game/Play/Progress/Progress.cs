/*
 * Tracks which game phase the player is in, along with its phase data, as reported by the server.
 * PlayerProgress sends a progress request as a managed async op. PlayerProgressClientCmd hands the
 * reply to OnAsyncOpPlayerProgressClientCmd, which strips the leading error number and then either
 * fails the op, or stores the phase and its JSON data and completes the op. The phase-to-scene
 * table also serves as the set of accepted phases, and callers read the data back through
 * ConvertPhaseData.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Table;
using SolbeNix;

namespace Game.Play.Progress
{
	static class ProgressPhasesInfo
	{
		/// <summary>
		/// Maps each accepted phase to its scene name; ExecutePhase rejects any phase missing here.
		/// </summary>
		public static Dictionary<ProgressPhase, string> sceneLayerPhase = new Dictionary<ProgressPhase, string>()
		{
			{ ProgressPhase.Home, "home" },
			{ ProgressPhase.Edu, "routine" },
			{ ProgressPhase.Avg, "routine" },
			{ ProgressPhase.Map, "routine" },
			{ ProgressPhase.Battle, "routine" },
			{ ProgressPhase.Interaction, "routine" },
			{ ProgressPhase.Competition, "routine" },
			{ ProgressPhase.Store, "routine" },
			{ ProgressPhase.HomeAvg, "home" },
			{ ProgressPhase.Finale, "finale" },
		};
	}

	public class PlayerProgress
	{
		public PlayerProgress()
		{

		}

		public ProgressPhase Phase
		{
			// Set only by ExecutePhase, so after a successful reply it is always a key of
			// sceneLayerPhase.
			get; private set;
		}

		public string PhaseData
		{
			get; private set;
		}

		public string GetPhaseSceneName()
		{
			return ProgressPhasesInfo.sceneLayerPhase[this.Phase];
		}

        public T ConvertPhaseData<T>()
        {
			// Returns default(T) when there is no data or the JSON does not parse; a parse error
			// is logged, not thrown.
			T data = default(T);
            try
            {
                if (PhaseData != null)
                {
                    data = JsonConvert.DeserializeObject<T>(PhaseData);
                }
            }
            catch (Exception e)
            {
                TitanUtil.Log.Error("phaseData deserialize error: {0}",e.Message);
            }
			return data;
        }

		public ProgressReqRpc SendProgressReq()
		{
			ProgressReqRpc rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ProgressReqRpc>(7f);

			if (rpcReq.Error == null)
			{
				// The three arguments match OnExecute's args[0] to args[2], and both null lists
				// are passed on to the server call as null.
				rpcReq.Execute(ProgressRpcCmd.ProgressReq, null, null);
			}

			return rpcReq;
		}      

		public void OnAsyncOpPlayerProgressClientCmd(ProgressRpcCmd cmd, ulong id, List<uint> intargs, List<string> strargs)
		{
			// A reply without even the error number is ignored and leaves the op untouched.
			if (intargs.Count < 1)
				return;
				
			ProgressRpcError errno = (ProgressRpcError)intargs[0];
			// Removing the error number shifts the phase to intargs[0] for HandleProgressRply;
			// this also changes the caller's list.
			intargs.RemoveAt(0);

			// Replies for ops that are no longer managed are dropped.
			if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
			{
				return;
			}	
			// Any failure completes the op with the mapped exception and skips the command switch.
			if (errno != ProgressRpcError.Success)
			{
				ProgressReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ProgressReqRpc>(id);
				req.Done(ProgressReqRpc.ToException(errno));
				TitanUtil.Log.Error("get error({0})", errno);
				return;
			}

			switch (cmd)
			{
			case ProgressRpcCmd.ProgressRply:
				HandleProgressRply(id, intargs, strargs);
				break;
			default:
				// For an unknown cmd, the error is only logged and the op is not completed.
				TitanUtil.Log.Error("Unknown cmd '{0}' received", cmd);
				break;
			}
		}

		private ProgressRpcException ExecutePhase(ProgressPhase phase)
		{
			if (!ProgressPhasesInfo.sceneLayerPhase.ContainsKey(phase))
			{
				// Phase keeps its previous value when the new one is not in the table.
				return new ProgressRpcException(ProgressRpcExceptionNo.RPC_INVALID_PHASE,phase);
			}
			this.Phase = phase;

			return null;
		}

		private void HandleProgressRply(ulong id, List<uint> intargs, List<string> strargs)
		{
			ProgressPhase phase = (ProgressPhase)intargs[0];
			ProgressRpcException exception = ExecutePhase(phase);
			if (exception == null)
			{
				// On an invalid phase, PhaseData keeps its previous value; otherwise it becomes
				// the first string, or null when no string was sent.
				this.PhaseData = (strargs != null && strargs.Count > 0) ? strargs[0] : null;
			}

			ProgressReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ProgressReqRpc>(id);
			req.Done(exception);
		}
	}

	public class ProgressReqRpc : AsyncOpBase
	{
		public ProgressReqRpc(ulong id, float timeout) : base(id, timeout)
		{

		}

		protected ProgressRpcException RpcException
		{
			get;
			private set;
		}

		protected override void OnExecute(params object[] args)
		{
			ProgressRpcCmd cmd = (ProgressRpcCmd)args[0];
			// as yields null for a missing list, which is passed on unchanged.
			List<uint> intargs = args[1] as List<uint>;
			List<string> strargs = args[2] as List<string>;

			// tell server to start execute the request
			SendProgressServerCmd((uint)cmd, this.Id, intargs, strargs);
		}

		public override ExceptionBase Error
		{
			get
			{
				// A Done exception takes precedence; otherwise the internal failure is mapped once
				// and cached, with timeouts getting their own number.
				if (RpcException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
					case AsyncOpException.TIMEOUT:
						RpcException = new ProgressRpcException(ProgressRpcExceptionNo.RPC_ASYNC_OP_TIMEOUT);
						break;
					default:
						RpcException = new ProgressRpcException(ProgressRpcExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
						break;
					}
				}

				return RpcException;
			}
		}


		public void Done(ProgressRpcException exception)
		{
			this.RpcException = exception;
			base.Done(null);
		}


		public static ProgressRpcException ToException(ProgressRpcError errno, params object[] args)
		{
			switch (errno)
			{
			case ProgressRpcError.Success:
				return null;
			case ProgressRpcError.CooldownNotOver:
				return new ProgressRpcException(ProgressRpcExceptionNo.RPC_COOLDOWN_NOT_OVER);
			default:
				// The errno is stored as an int so ToMessage can print it in hex; for example, 5
				// gives "(0x0005)".
				return new ProgressRpcException(ProgressRpcExceptionNo.RPC_UNKNOWN_ERROR, (int)errno);
			}
		}

		protected static void SendProgressServerCmd(uint cmd, ulong id, List<uint> intargs, List<string> strargs)
		{
			// NOTE: playerId is not specified
			ServerRpc.PlayerProgressServerCmd(cmd, id, intargs, strargs);
		}
	}

	public sealed class ProgressRpcException : ExceptionBase
	{
		public ProgressRpcException(int no, params object[] args) : base(no, args)
		{

		}

		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
			case ProgressRpcExceptionNo.RPC_ASYNC_OP_TIMEOUT:
				return "RPC operation timeout";
			case ProgressRpcExceptionNo.RPC_ASYNC_OP_ERROR:
				return String.Format("RPC operation error: {0}", args[0]);
			case ProgressRpcExceptionNo.RPC_INVALID_PHASE:
				return String.Format("RPC invalid phase: {0}", args[0]);
			case ProgressRpcExceptionNo.RPC_COOLDOWN_NOT_OVER:
				return "RPC cooldown is not over";
			case ProgressRpcExceptionNo.RPC_UNKNOWN_ERROR:
				return String.Format("RPC unknown error: (0x{0:X4})", args[0]);
			default:
				return string.Empty;
			}
		}
	}
}

namespace SolbeNix
{
	public sealed class PlayerProgressClientCmd : PlayerProgressClientCmdRT
	{
		public PlayerProgressClientCmd()
		{
		}

		protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
		{
			if (GameRuntime.IsShuttingDown) // this SolbeNix event maybe delay after the scene change skip, to avoid some game logic run in unexpected status, we skip it
				return;

			// p1 is the command, p2 the async op id, p3 the integer arguments with the error
			// number first, and p4 the string arguments.
			Game.Play.Progress.ProgressRpcCmd cmd = (Game.Play.Progress.ProgressRpcCmd)p1;

			SingletonBase<Game.Play.Player>.Instance.PlayerProgress.OnAsyncOpPlayerProgressClientCmd(cmd, p2, p3, p4);
		}
	}
}
