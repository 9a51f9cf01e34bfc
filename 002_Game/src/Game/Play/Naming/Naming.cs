/*
 * Client side of player naming. PlayerNaming creates managed async RPC ops to fetch or submit a
 * name, and the reply handler fed from the network completes the op with the matching id and
 * caches the accepted name. A submit is first checked locally; if the check fails, the op is
 * completed at once without contacting the server. NamingRpcRequest turns server error numbers and
 * internal async-op failures into a NamingException exposed through Error, and NamingException
 * renders each error number as a message. Callers send a request and then wait on the returned op;
 * _name changes only when a success reply arrives for an op that is still managed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Game.Core.Async;
using Game.Core.Common;
using Game.Form.Table;
using SolbeNix;

namespace Game.Play.Naming
{
	// 只用來記錄本次 game runtime 的 name 紀錄, 本身不會去紀錄 playerdata (如: expire time, check server name 等等)
	public sealed class PlayerNaming
	{
		public PlayerNaming()
		{
			_name = string.Empty;
		}

		/// <summary>
		/// True once a success reply has stored a non-empty name; an empty name from the server
		/// leaves it false.
		/// </summary>
		public bool IsNamed
		{
			get
			{
				return (!string.IsNullOrEmpty(_name));
			}
		}

		public string GetName()
		{
			return _name;
		}

		public RetrieveRpcRequest SendRetrieveRpcRequest()
		{
			// If the new op already reports an error right after creation, it is returned without
			// being sent, and the caller reads Error from it.
			RetrieveRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<RetrieveRpcRequest>(7f);
			
			if (rpcReq.Error == null)
			{
				rpcReq.Execute();
			}

			return rpcReq;
		}

		public SubmitRpcRequest SendSubmitRpcRequest(string name)
		{
			SubmitRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<SubmitRpcRequest>(7f);

			if (rpcReq.Error == null)
			{
				// check name validity
				if (!NamingUnicode.IsNameValid(name))
				{
					// Local rejections complete the op immediately with a naming error, so no
					// request reaches the server and Name stays empty.
					rpcReq.Done(new NamingException(NamingExceptionNo.INVALID_NAME));
					return rpcReq;
				}

				// check name width
				int width = NamingUnicode.GetNameWidth(name);
				// Accepted width is 2 to 16 inclusive as measured by NamingUnicode, so widths of 1
				// or 17 are rejected while 2 and 16 pass.
				if (width < 2 || width > 16)
				{
					rpcReq.Done(new NamingException(NamingExceptionNo.INVALID_NAME_WIDTH));
					return rpcReq;
				}

				// Execute passes the name to SubmitRpcRequest.OnExecute, which stores it so the
				// reply handler can adopt it.
				rpcReq.Execute(name);
			}

			return rpcReq;
		}

		public void OnClientCmdReceived(NamingRpcCmd cmd, ulong id, List<uint> intargs, List<byte[]> strargs)
		{
			switch (cmd)
			{
			case NamingRpcCmd.RetrieveReply:
				HandleRetrieveReply(id, intargs, strargs);
				break;
			case NamingRpcCmd.SubmitReply:
				HandleSubmitReply(id, intargs, strargs);
				break;
			// Unknown commands are only logged, and no op is completed.
			default:
				TitanUtil.Log.Warn("Unknown cmd '{0}' received", cmd);
				break;
			}
		}

		private void HandleRetrieveReply(ulong id, List<uint> intargs, List<byte[]> strargs)
		{
			var req = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<RetrieveRpcRequest>(id);
			// When no managed op has this id, the reply is dropped and the cached name is not
			// touched.
			if (req == null)
				return;

			// The first integer carries the server error number; the name bytes in strargs[0] are
			// read only on success and decoded as UTF-8.
			NamingRpcErrno errno = (NamingRpcErrno)intargs[0];
			if (errno == NamingRpcErrno.Success)
			{
				_name = System.Text.Encoding.UTF8.GetString(strargs[0]);
			}

			req.Done(NamingRpcRequest.ToNamingException(errno));
		}

		private void HandleSubmitReply(ulong id, List<uint> intargs, List<byte[]> strargs)
		{
			var req = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<SubmitRpcRequest>(id);
			if (req == null)
				return;

			NamingRpcErrno errno = (NamingRpcErrno)intargs[0];
			if (errno == NamingRpcErrno.Success)
			{
				// The reply carries no name, so the name stored on the request at send time
				// becomes the cached name.
				_name = req.Name;
			}

			req.Done(NamingRpcRequest.ToNamingException(errno));
		}

		private string _name;
	}

	public sealed class RetrieveRpcRequest : NamingRpcRequest
	{
		public RetrieveRpcRequest(ulong id, float timeout) : base(id, timeout)
		{
		}

		protected override void OnExecute(params object[] args)
		{
			NamingRpcRequest.SendNamingServerCmd(NamingRpcCmd.RetrieveRequest, this.Id, null);
		}
	}

	public sealed class SubmitRpcRequest : NamingRpcRequest
	{
		public SubmitRpcRequest(ulong id, float timeout) : base(id, timeout)
		{
			this.Name = string.Empty;
		}

		public string Name
		{
			get; private set;
		}

		protected override void OnExecute(params object[] args)
		{
			// args[0] must be the string passed by SendSubmitRpcRequest; it is kept for
			// HandleSubmitReply and sent as UTF-8 bytes.
			this.Name = (string)args[0];
			var strargs = new List<byte[]>();
			strargs.Add(System.Text.Encoding.UTF8.GetBytes(this.Name));
			NamingRpcRequest.SendNamingServerCmd(NamingRpcCmd.SubmitRequest, this.Id, strargs);
		}
	}

	public class NamingRpcRequest : AsyncOpBase
	{
		public NamingRpcRequest(ulong id, float timeout) : base(id, timeout)
		{
			this._namingException = null;
		}

		public NamingException NamingException
		{
			get
			{
				// An error set through Done takes precedence. Otherwise an internal async-op
				// failure is converted once and cached: a timeout becomes RPC_ASYNC_OP_TIMEOUT,
				// and anything else becomes RPC_ASYNC_OP_ERROR with the internal error text.
				if (_namingException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
					case AsyncOpException.TIMEOUT:
						_namingException = new NamingException(NamingExceptionNo.RPC_ASYNC_OP_TIMEOUT);
						break;
					default:
						_namingException = new NamingException(NamingExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
						break;
					}
				}

				return _namingException;
			}
		}

		public override ExceptionBase Error
		{
			get
			{
				return this.NamingException;
			}
		}

		/// <summary>
		/// Stores the naming error before completing the base op with null, so Error reports the
		/// error through NamingException rather than through the base.
		/// </summary>
		public void Done(NamingException namingException)
		{
			this._namingException = namingException;
			base.Done(null);
		}

		/// <summary>
		/// Success maps to null, so Done completes the op without error; any errno not listed
		/// becomes RPC_UNKNOWN_ERROR carrying the raw errno.
		/// </summary>
		public static NamingException ToNamingException(NamingRpcErrno errno, params object[] args)
		{
			switch (errno)
			{
			case NamingRpcErrno.Success:
				return null;
			case NamingRpcErrno.CooldownNotOver:
				return new NamingException(NamingExceptionNo.RPC_COOLDOWN_NOT_OVER);
			default:
				return new NamingException(NamingExceptionNo.RPC_UNKNOWN_ERROR, errno);
			}
		}

		protected static void SendNamingServerCmd(NamingRpcCmd cmd, ulong id, List<byte[]> strargs)
		{
			// NOTE: playerId is not specified
			ServerRpc.PlayerNamingServerCmd((uint)cmd, id, strargs);
		}

		private NamingException _namingException;
	}

	public sealed partial class NamingException : ExceptionBase
	{
		public NamingException(int no, params object[] args) : base(no, args)
		{

		}

		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
			case NamingExceptionNo.RPC_ASYNC_OP_TIMEOUT:
				return "RPC async operation timeout";
			case NamingExceptionNo.RPC_ASYNC_OP_ERROR:
				return String.Format("RPC async operation error: {0}", args[0]);
			case NamingExceptionNo.INVALID_NAME:
				return "Invalid name";
			case NamingExceptionNo.INVALID_NAME_WIDTH:
				return "Invalid name width";
			case NamingExceptionNo.RPC_COOLDOWN_NOT_OVER:
				return "RPC cooldown is not over";
            case NamingExceptionNo.RPC_UNKNOWN_ERROR:
                // Prints the errno as four hex digits; for example, 26 gives "RPC unknown error:
                // (0x001A)".
                return String.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
			default:
				// Numbers not listed yield an empty message.
				return string.Empty;
			}
		}
	}
}
