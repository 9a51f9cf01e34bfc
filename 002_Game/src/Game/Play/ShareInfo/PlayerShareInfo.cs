/*
 * Looks up another player's shared profile by account or by uid. The constructor registers a "/sh"
 * console command, and its handler calls the send methods on the player's instance. Each send
 * creates a managed ShareInfoReq with a timeout of 7 and executes it with the lookup key as its
 * only string argument. The server's reply comes back through OnAsyncOpPlayerShareInfoClientCmd,
 * which either fails the matching request with a mapped error or passes the JSON to HandleRply,
 * which decodes it into the request's data and completes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Core.Async;
using Game.Core.Common;
using TitanConsole;
using SolbeNix;
using TitanUtil;

namespace Game.Play.ShareInfo
{
	public class PlayerShareInfo
	{
		public PlayerShareInfo()
		{
			TitanConsole.Console.AddCommand("/sh", string.Empty, CommandHandler, string.Empty);
		}

		public static string CommandHandler(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return "usage: /sh [ a | u ] ...";
			}

			List<string> argList = new List<string>(input.Split(' '));
			string command = argList[0];
			string msg = null;
			switch (command)
			{
				// /sh a <account>
				case "a":
					// When no key follows "a", nothing is sent, yet the handler still returns
					// "executed".
					if (argList.Count > 1) Player.Instance.PlayerShareInfo.SendFindByAccReq(argList[1]);
					msg = "executed";
					break;
				// /sh u <priuid>
				case "u":
					if (argList.Count > 1) Player.Instance.PlayerShareInfo.SendFindByUidReq(argList[1]);
					msg = "executed";
					break;

				// unknow command
				default:
					msg = string.Format("unknown command '{0}'", command);
					break;
			}
			return msg;
		}

		public ShareInfoReq SendFindByAccReq(string acc)
		{
			List<string> args = new List<string>();
			args.Add(acc);
			ShareInfoReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ShareInfoReq>(7f);
			if (req.Error == null)
			{
				req.Execute(RpcCmd.AccReq, null, args);
			}
			return req;
		}

		public ShareInfoReq SendFindByUidReq(string uid)
		{
			List<string> args = new List<string>();
			args.Add(uid);
			ShareInfoReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ShareInfoReq>(7f);
			if (req.Error == null)
			{
				req.Execute(RpcCmd.UidReq, null, args);
			}
			return req;
		}

		#region Server Command Handling

		public void OnAsyncOpPlayerShareInfoClientCmd(RpcCmd cmd, ulong id, List<uint> intargs, List<byte[]> strargs)
		{
			if (intargs.Count < 1) return;
			RpcErrorNo err = (RpcErrorNo)intargs[0];
			// Removing the error number leaves only the payload integers for the reply handler.
			intargs.RemoveAt(0);
			List<string> strs = new List<string>();

			for (int i = 0; i < strargs.Count; i++)
			{
				strs.Add(Encoding.UTF8.GetString(strargs[i]));
			}

			// A reply whose id the manager no longer holds is dropped without logging.
			if (
				!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id)
				) return;

			if (err != RpcErrorNo.Success)
			{
				ShareInfoReq asyncOp = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ShareInfoReq>(id);
				asyncOp.Done(ShareInfoReq.ToException(err));
				Log.Error("cmd {0} get error({1})", cmd, err);
				return;
			}

			switch (cmd)
			{
				case RpcCmd.AccRply:
				case RpcCmd.UidRply:
					HandleRply(id, intargs, strs);
					break;
				default:
					Log.Error("Unknown cmd '{0}' received", cmd);
					break;
			}
		}

		private void HandleRply(ulong id, List<uint> intargs, List<string> strargs){
			string strData = strargs[0];

			// An empty backpack arrives as a JSON array but Backpack is a dictionary, and
			// common_info does not match the CommonInfo field, so both are rewritten before
			// decoding.
			strData = strData.Replace("\"backpack\":[]", "\"backpack\":{}");
			strData = strData.Replace("\"common_info\"", "\"CommonInfo\"");
			ShareInfoRpcException exp = null;

			ShareInfoData result = null;
			try
			{
				result = Newtonsoft.Json.JsonConvert.DeserializeObject<ShareInfoData>(strData);
			}
			catch (Exception e)
			{
				exp = new ShareInfoRpcException(34, e.Message);
			}
			finally
			{
				ShareInfoReq asyncOp = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ShareInfoReq>(id);
				asyncOp.data = result;
				asyncOp.Done(exp);
			}
		}

		#endregion
	}
}
