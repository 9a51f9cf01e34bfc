/*
 * Carries one share-info RPC as a managed async operation. OnExecute sends the command together
 * with the operation's Id, which lets the reply find this request. The decoded result goes into
 * data, and Error reports either the exception set through Done or one derived lazily from the
 * base class's internal error.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Game.Core.Async;
using Game.Core.Common;
using Game.Form.Row;
using Game.Form.Table;
using SolbeNix;

namespace Game.Play.ShareInfo
{
	public class ShareInfoReq : AsyncOpBase
	{
		protected ShareInfoRpcException RpcException { get; private set; }

		public ShareInfoReq (ulong id, float timeout) : base(id, timeout)
		{
			
		}

		public ShareInfoData data { get; internal set; }

		protected override void OnExecute(params object[] args)
		{
			// The arguments must come in the order Execute is called with: command, integer list,
			// string list. Either list may be null.
			RpcCmd cmd = (RpcCmd)args[0];
			List<uint> intargs = args [1] as List<uint>;
			List<string >strargs = args [2] as List<string >;

			SendShareInfoServerCmd((uint)cmd, Id, intargs, strargs);
		}

		public override ExceptionBase Error
		{
			get
			{
				// Caches the conversion: internal error 4 becomes code 16, and any other becomes
				// code 17 with the internal error's text.
				if (RpcException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
						case 4:
							RpcException = new ShareInfoRpcException(16); break;
						default:
							RpcException = new ShareInfoRpcException(17, InternalError.ToString()); break;
					}
				}
				return RpcException;
			}
		}

		/// <summary>
		/// set as done with error
		/// </summary>
		/// <param name="exception"></param>
		public void Done(ShareInfoRpcException exception)
		{
			// The base class is completed with null, and the outcome is kept in RpcException,
			// which Error returns.
			RpcException = exception;
			base.Done(null);
		}

		#region Helper methods

		/// <summary>
		/// Convert to ShareInfoRpcException
		/// </summary>
		public static ShareInfoRpcException ToException(RpcErrorNo errno, params object[] args)
		{
			switch (errno)
			{
				case RpcErrorNo.Success: return null;
				case RpcErrorNo.CooldownNotOver: return new ShareInfoRpcException(32);
				case RpcErrorNo.NotFound: return new ShareInfoRpcException(35);
				default: return new ShareInfoRpcException(33, (int)errno);
			}
		}

		protected static void SendShareInfoServerCmd(uint cmd, ulong id, List<uint> intargs, List<string> strargs)
		{
			SolbeNix.ServerRpc.PlayerShareInfoServerCmd(cmd, id, intargs, strargs);
		}

		#endregion
	}
}
