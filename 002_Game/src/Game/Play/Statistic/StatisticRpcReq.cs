/*
 * Async operation for one statistic RPC. OnExecute unpacks the command, integer list and string
 * list in that order and sends them, but, unlike the shop and share-info requests, it does not
 * pass the operation's Id along. Error reports either the exception set through Done or one
 * derived lazily from the base class's internal error.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Game.Core.Async;
using Game.Core.Common;
using Game.Form.Row;
using Game.Form.Table;
using SolbeNix;

namespace Game.Play.Statistic
{
	public class StatisticRpcReq : AsyncOpBase
	{
		private StatisticException _statisticException;
		
		public StatisticRpcReq(ulong id, float timeout) : base(id, timeout)
		{
			_statisticException = null;
		}
		
		protected override void OnExecute(params object[] args)
		{
			StatisticRpcCmd cmd = (StatisticRpcCmd)args[0];
			List<uint> intArgs = args[1] as List<uint>;
			List<string> strArgs = args[2] as List<string>;
			
			SendStatisticServerCmd(cmd, intArgs, strArgs);
		}
		
		
		public StatisticException StatisticException {
			get {
				// Internal error 4 becomes code 16, and any other becomes code 17 with its text.
				// The result is cached.
				if (_statisticException == null && InternalError != null) {
					switch (InternalError.No) {
					case 4:
						_statisticException = new StatisticException(16);
						break;
					default:
						_statisticException = new StatisticException(17, InternalError.ToString());
						break;
					}
				}
				return _statisticException;
			}
		}
		
		public override ExceptionBase Error {
			get {
				return StatisticException;
			}
		}
		
		/// <summary>
		/// set as done with error
		/// </summary>
		/// <param name="statisticException"></param>
		public void Done(StatisticException statisticException)
		{
			// The exception is stored here, and the base class is completed with null, so Error
			// returns this value.
			_statisticException = statisticException;
			base.Done(null);
		}

		#region Helper methods
		
		protected static void SendStatisticServerCmd(StatisticRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
		{
			SolbeNix.ServerRpc.PlayerStatisticserServerCmd((uint)cmd, intArgs, strArgs);
		}
		 
		#endregion
	}
}
