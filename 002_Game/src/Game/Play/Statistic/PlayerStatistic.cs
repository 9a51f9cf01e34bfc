/*
 * Sends ad-log statistics to the server. SendServerReq creates a managed StatisticRpcReq, executes
 * it and completes it at once with no error, so the returned request does not wait for a server
 * reply.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Play.Statistic
{
	public sealed class PlayerStatistic
	{
		public PlayerStatistic()
		{
		}

		public StatisticRpcReq SendAdLogReq(AdLogCode adLogCode)
		{
			List<uint> int_args = new List<uint>();
			int_args.Add((uint)adLogCode);
			StatisticRpcReq req = SendServerReq(StatisticRpcCmd.AdLogReq, int_args, null);
			return req;  
		}

		public StatisticRpcReq SendServerReq(StatisticRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
		{
			StatisticRpcReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<StatisticRpcReq>(7f);
			if( req.Error == null ){
				req.Execute(cmd, intArgs, strArgs);
				req.Done(null);
			}
			return req;
		}
	}


}
