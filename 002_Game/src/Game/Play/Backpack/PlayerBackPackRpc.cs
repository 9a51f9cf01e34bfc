/*
 * Sends backpack requests to the server and applies its replies to the player's stashes. Each Send
 * method creates a managed async op, packs its arguments as unsigned ints and executes it; the
 * methods that drain stash buffers complete the op at once when there is nothing to send, and the
 * lock and trash lists are split into chunks that fit RPC_ARRAY_LIMIT. Server messages come in
 * through two entry points. OnAsyncOpPlayerBackpackClientCmd handles replies tied to an op id, and
 * its handlers finish the op with Done. OnPlayerBackpackClientCmd handles changes pushed without a
 * request. Both strip a leading error code from intargs before any handler reads it, and full or
 * partial backpack contents arrive as JSON text in strargs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Game.Core.Common;
using Game.Play.Backpack.Event;
using Game.Backpack;
using Game.Backpack.Stash;
using Game.Backpack.Refine;
using Game.Core.Async;
using JA = Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Game.Play.Backpack
{
    public partial class PlayerBackpack
	{
		/*********************************** request from client ************************************/

        public BackpackReqRpc SendBackpackReq()
        {
            // Every request follows this pattern: the op is created first and executed only if
            // creation reported no error. The op is returned either way, so the caller can wait on
            // it or read its Error.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
            if (req.Error == null)
            {
                // BackpackReq carries no arguments; its reply may come back in several pieces
                // under the same op id, which HandleBackpackRply joins before parsing.
                req.Execute(BackpackRpcCmd.BackpackReq, null, null);
            }
            return req;
        }

		//请求锁定物品
		public List<BackpackReqRpc> SendEquipmentLockReq()
		{
            VrStash bp = this[BackpackType.Equipment];
            // Gets the stash's buffered lock changes, which are sent below as (sid, lock flag)
            // pairs.
            var bufferItems = bp.PushBufferLockItem();
            List<List<UInt32>> argList = new List<List<UInt32>>();
            // One list is added up front, so at least one op is created and returned even when
            // nothing is buffered; that op is completed at once below.
            argList.Add(new List<UInt32>());

            for (int i = 0; i < bufferItems.Length; i++)
            {
                List<UInt32> arg = argList[argList.Count - 1];
                // A new chunk starts once adding a pair would reach the limit. With
                // RPC_ARRAY_LIMIT at 31, a chunk holding 28 values takes one more pair (28 + 2 =
                // 30 < 31), and at 30 values the check 32 >= 31 opens a new one. So each chunk
                // holds at most 15 pairs, and a pair is never split across chunks.
                if (arg.Count + 2 >= RPC_ARRAY_LIMIT)
                {// 即将超出RPC的限制
                    argList.Add(new List<UInt32>());
                    arg = argList[argList.Count - 1];
                }

                VrStash.BufferLockItem item = bufferItems[i];
                arg.Add((UInt32)item.sid);
                arg.Add((UInt32)(item.isLock ? 1 : 0));
            }

            List<BackpackReqRpc> reqs = new List<BackpackReqRpc>();
            // Each chunk becomes its own op, so the caller gets one op per chunk and must wait on
            // all of them. An empty chunk, which only occurs when nothing was buffered, is
            // finished with Done(null) without contacting the server.
            for (int i = 0; i < argList.Count; i++)
            {
                BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
                reqs.Add(req);
                if (req.Error == null)
                {
                    if (argList[i].Count > 0)
                    {
                        req.Execute(BackpackRpcCmd.EquipmentLockReq, argList[i], null);
                    }
                    else
                    {
                        req.Done(null);
                    }
                }
            }
            return reqs;
		}

		//请求装戴\卸下装备
		public BackpackReqRpc SendEquipmentCarryReq()
		{
            VrStash bp = this[BackpackType.Equipment];
            // Carry changes go out as (carryIdx, carry flag, sid) triples in one request with no
            // chunking, so the argument list grows by three values per buffered change.
            var bufferItems = bp.PushBufferCarryItem();
            List<UInt32> args = new List<UInt32>();

            for (int i = 0; i < bufferItems.Length; i++)
            {
                VrStash.BufferCarryItem item = bufferItems[i];
                args.Add((UInt32)item.carryIdx);
                args.Add((UInt32)(item.isCarry ? 1 : 0));
                args.Add((UInt32)item.sid);
            }

            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
            if (req.Error == null)
            {
                if (args.Count > 0)
                {
                    req.Execute(BackpackRpcCmd.EquipmentCarryReq, args, null);
                }
                else
                {
                    req.Done(null);
                }
            }
            return req;
		}
		
		// 请求丢弃装备
		public List<BackpackReqRpc> SendEquipmentTrashReq()
		{
			VrStash bp = this[BackpackType.Equipment];
			// Trash requests send bare sids, one value per item.
			Int32[] sids = bp.PushBufferTrashItem();

            List<BackpackReqRpc> reqs = new List<BackpackReqRpc>();
            List<List<UInt32>> argList = new List<List<UInt32>>();
            argList.Add(new List<UInt32>());

            for (int i = 0; i < sids.Length; i++)
            {
                List<UInt32> arg = argList[argList.Count - 1];
                // Here the check looks at the current count alone, so a chunk fills to exactly
                // RPC_ARRAY_LIMIT sids before the next one begins: 31 sids fit in one op, and the
                // 32nd starts a second.
                if (arg.Count >= RPC_ARRAY_LIMIT)
                {// 即将超出RPC的限制
                    argList.Add(new List<UInt32>());
                    arg = argList[argList.Count - 1];
                }
                arg.Add((UInt32)sids[i]);
            }


            for (int i = 0; i < argList.Count; i++)
            {

                BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
                reqs.Add(req);

                if (req.Error == null)
                {
                    if (argList[i].Count > 0)
                    {
                        req.Execute(BackpackRpcCmd.EquipmentTrashReq, argList[i], null);
                    }
                    else
                    {
                        req.Done(null);
                    }
                }
            }
            return reqs;
		}

        //请求装戴\卸下战斗协助物品
        public BackpackReqRpc SendBattleAidCarryReq()
        {
            // Uses the same triple layout as SendEquipmentCarryReq, but drains the BattleAid stash
            // and sends under its own command.
            VrStash bp = this[BackpackType.BattleAid];
            var bufferItems = bp.PushBufferCarryItem();
            List<UInt32> args = new List<UInt32>();

            for (int i = 0; i < bufferItems.Length; i++)
            {
                VrStash.BufferCarryItem item = bufferItems[i];
                args.Add((UInt32)item.carryIdx);
                args.Add((UInt32)(item.isCarry ? 1 : 0));
                args.Add((UInt32)item.sid);
            }

            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
            if (req.Error == null)
            {
                if (args.Count > 0)
                {
                    req.Execute(BackpackRpcCmd.BattleAidCarryReq, args, null);
                }
                else
                {
                    req.Done(null);
                }
            }
            return req;
        }

		//请求装备卡位扩展
		public BackpackReqRpc SendBackpackExtendReq()
		{
            // Carries no arguments. The reply only completes the op; the new capacity is applied
            // when the server pushes BackpackExtended, which HandleBackpackExtended handles.
            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
            if (req.Error == null)
            {
                req.Execute(BackpackRpcCmd.BackpackExtendReq, null, null);
            }
            return req;
		}

        //清除new标记
        public BackpackReqRpc SendClearNewReq()
        {
            // No arguments; when the reply arrives, HandleClearNewRply clears the new flag on the
            // items of three stashes.
            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackReqRpc>(7f);
			
            if (req.Error == null)
            {
                req.Execute(BackpackRpcCmd.ClearNewReq, null, null);
            }
            return req;
		}

		/// <summary>
		/// Refine arguments are slot numbers in the Equipment stash, looked up from each item's
		/// uid. The target comes first, then every consumed item in array order, so the list has 1
		/// + consumeItems.Length values. This list is not chunked.
		/// </summary>
		public BackpackRefineRpc SendRefineReq(VrItem item, VrItem[] consumeItems)
		{
            VrStash bp = this[BackpackType.Equipment];

            List<UInt32> args = new List<UInt32>();
            args.Add((UInt32)bp.Slot(item.uid));
            for (int i = 0; i < consumeItems.Length; i++)
            {
                args.Add((UInt32)bp.Slot(consumeItems[i].uid));
            }

            BackpackRefineRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackRefineRpc>(7f);
   

            if (req.Error == null)
            {
                req.Execute(BackpackRpcCmd.RefineReq, args, null);
            }
            return req;
		}

        /// <summary>
        /// Rollback sends only the target's slot; the reply identifies the item by sid instead.
        /// </summary>
        public BackpackRefineRpc SendRefineRollbackReq(VrItem item)
        {
            VrStash bp = this[BackpackType.Equipment];

            List<UInt32> args = new List<UInt32>();
            args.Add((UInt32)bp.Slot(item.uid));

            BackpackRefineRpc req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BackpackRefineRpc>(7f);
    

            if (req.Error == null)
            {
                req.Execute(BackpackRpcCmd.RefineRollbackReq, args, null);
            }
            return req;
        }

		#region 响应服务器主动行为

		/*********************************** reply from server ************************************/

        public void OnPlayerBackpackClientCmd(BackpackRpcCmd cmd, List<UInt32> intargs, List<String> strargs)
        {
            // intargs[0] is the error code. It is removed from the caller's list in place, so the
            // handlers see their payload from index 0 and the caller's list is shortened by one.
            if (intargs.Count < 1)
                return;

            BackpackRpcError errCode = (BackpackRpcError)intargs[0];
            intargs.RemoveAt(0);

            _EventRouteType routeType = _EventRouteType.Global;
            PlayerBackpackEvent ev = null;

            // In the code shown, ev is set only here. So an event is dispatched only for errors,
            // and successful pushed changes update the stashes without an event from this method.
            if (errCode != BackpackRpcError.Success)
            {// 发生错误
                ev = new PlayerBackpackEvent() { rpcError = BackpackReqRpc.ToException(errCode) };
                TitanUtil.Log.Error("get error({0})", errCode);
            }
            else
            {
                switch (cmd)
                {
                    case BackpackRpcCmd.BackpackChange: HandleBackpackChagne(intargs, strargs); break;
                    case BackpackRpcCmd.BackpackExtended: HandleBackpackExtended(intargs, strargs); break;
                    default: TitanUtil.Log.Error("Unknown cmd '{0}' received", cmd); break;
                }
            }

            if (routeType == _EventRouteType.Global &&
                ev != null)
            {
                this.Event.Dispatch((Int32)routeType, ev);
            }
        }

        public void OnAsyncOpPlayerBackpackClientCmd(BackpackRpcCmd cmd, UInt64 id, List<UInt32> intargs, List<String> strargs)
        {

            if (intargs.Count < 1)
                return;

            // The error code is stripped before the op lookup, so the caller's list loses its
            // first element even when the reply is dropped.
            BackpackRpcError errCode = (BackpackRpcError)intargs[0];
            intargs.RemoveAt(0);
            // Replies whose id has no managed op are ignored without logging, so the handlers
            // below only run for ops that exist.
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                return;
            }

            if (errCode != BackpackRpcError.Success)
            {// 发生错误
                // On failure the op is finished with the converted exception and no handler runs,
                // so the stashes keep the state they had before the request.
                BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
                req.Done(BackpackReqRpc.ToException(errCode));
                TitanUtil.Log.Error("cmd {0} get error({1})", cmd, errCode);
                return;
            }

            // Each handler applies its payload to the stashes and then calls Done on the op; the
            // default branch only logs and does not call Done.
            switch (cmd)
            {
                case BackpackRpcCmd.EquipmentLockRply: HandleEquipmentLockRply(id, intargs, strargs); break;
                case BackpackRpcCmd.EquipmentCarryRply: HandleEquipmentCarryRply(id, intargs, strargs); break;
                case BackpackRpcCmd.EquipmentTrashRply: HandleEquipmentTrashRply(id, intargs, strargs); break;
                case BackpackRpcCmd.BattleAidCarryRply: HandleBattleAidCarryRply(id, intargs, strargs); break;
                case BackpackRpcCmd.BackpackExtendRply: HandleBackpackExtendRply(id, intargs, strargs); break;
                case BackpackRpcCmd.BackpackRply: HandleBackpackRply(id, intargs, strargs); break;
                case BackpackRpcCmd.ClearNewRply: HandleClearNewRply(id, intargs, strargs);break;
				case BackpackRpcCmd.RefineRply: HandleRefineRply(id, intargs, strargs);break;
				case BackpackRpcCmd.RefineRollbackRply: HandleRefineRollbackRply(id, intargs, strargs);break;
                default: TitanUtil.Log.Error("Unknown cmd '{0}' received", cmd); break;
            }
        }

        private void HandleEquipmentCarryRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
		{
            VrStash bp = this[BackpackType.Equipment];
            // The reply is read as (carryIdx, carry flag, slot) triples, so the payload length is
            // expected to be a multiple of three.
            for (int i = 0; i < intargs.Count; i += 3)
            {
                int carryIdx = (int)intargs[i];
                bool isCarry = intargs[i + 1] == 1;
                int slot = (int)intargs[i + 2];

                bp.ChangeCarries(carryIdx, isCarry, slot);
            }
            // EquipmentCost is recomputed from the updated carries before the op completes, so
            // code waiting on the op reads the new cost.
            OnEquipmentCarryChange();

            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
            req.Done(null);
		}

        private void HandleBattleAidCarryRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
        {
            VrStash bp = this[BackpackType.BattleAid];
            // Uses the same triple layout as the equipment reply. Battle-aid carries do not feed
            // EquipmentCost, so no recount follows.
            for (int i = 0; i < intargs.Count; i += 3)
            {
                int carryIdx = (int)intargs[i];
                bool isCarry = intargs[i + 1] == 1;
                int slot = (int)intargs[i + 2];

                bp.ChangeCarries(carryIdx, isCarry, slot);
            }

            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
            req.Done(null);
        }

        private void HandleEquipmentLockRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
		{
			VrStash bp = this[BackpackType.Equipment];

            // The reply holds (slot, lock flag) pairs: the server answers with slots, while the
            // request sent sids.
            for (int i = 0; i < intargs.Count; i += 2)
            {
                int slot = (int)intargs[i];
                bool isLock = intargs[i + 1] == 1;
                bp.ChangeLock(slot, isLock);
            }
            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
            req.Done(null);
		}

        private void HandleEquipmentTrashRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
		{
			VrStash bp = this[BackpackType.Equipment];

			// Every value is a slot to empty in the Equipment stash.
			for (int i = 0; i < intargs.Count; i++)
			{
				int slot = (int)intargs[i];
				bp.Remove(slot);
			}

            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
            req.Done(null);
		}

        private void HandleBackpackExtendRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
		{
           BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
           req.Done(null);
		}

        private void HandleBackpackRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
        {
            // A large backpack dump arrives in several replies that share one op id. intargs[0] is
            // 1 on the last piece, and strargs[0] holds that piece's text, which is appended to a
            // per-id buffer. Until the last piece arrives, the method returns without completing
            // the op.
            int isEnd = (int)intargs[0];
            // A piece that is exactly {} is rewritten to [] before it is appended.
            string strarg = ConvertJsonArray( strargs[0]);
            if (!_package_strarg.ContainsKey(id))
            {
                _package_strarg.Add(id, new StringBuilder());
            }
            _package_strarg[id].Append(strarg);
            if (isEnd != 1)
            {
                return;
            }

            strarg = _package_strarg[id].ToString();
            // The buffer entry is removed before parsing, so a later dump with the same id starts
            // from an empty buffer even if this one fails to parse.
            _package_strarg.Remove(id);
            VrStash bp = null;
            BackpackRpcException error = null;
            try
            {
                // The joined text is a JSON array whose element i - 1 describes backpack type i;
                // for example, the first element fills BackpackType value 1. Elements whose index
                // is not a defined BackpackType, and null elements, are skipped.
                List<JA.JObject> bpList = JsonConvert.DeserializeObject<List<JA.JObject>>(strarg);
                for (int i = 1; i <= bpList.Count; i ++)
                {
                    // 取值(BackpackType)
                    if (!System.Enum.IsDefined(typeof(BackpackType), i))
                    {
                        continue;
                    }
                    JA.JObject jsonInfos = bpList[i - 1];
                    if(jsonInfos == null)
                    {
                        continue;
                    }

                    // In each element, key "1" is the capacity, "3" the item list and "4" the
                    // carry table; no other key is read.
                    int capacity = (int)jsonInfos["1"];
                    string jsonItems = jsonInfos["3"].ToString();
                    
                    List<List<int>> itemargs = JsonConvert.DeserializeObject<List<List<int>>>(jsonItems);
                    
                    // An empty carry table may arrive as [], which Json.NET will not deserialize
                    // into a Dictionary, so it is turned into {} first.
                    string jsonCarries = ConvertJsonTable(jsonInfos["4"].ToString());
                    
                    Dictionary<string, int> carryargs = JsonConvert.DeserializeObject<Dictionary<string, int>>(jsonCarries);
                    
                    // A new stash replaces the old one whole, so items missing from the dump are
                    // gone afterwards.
                    bp = new VrStash(capacity);

                    for (int j = 0; j < itemargs.Count; ++j)
                    {
                        // Each item is ten ints: slot, iid, lv, silver flag, cost, cnt, sid, attr,
                        // locked flag and carry flag. HandleBackpackChagne and HandleRefineRply
                        // read the same layout.
                        List<int> varg = itemargs[j];
                        int slot = varg[0];
                        int iid = varg[1];
                        int lv = varg[2];
                        bool isSilver = varg[3] == 1;
                        int cost = varg[4];
                        int cnt = varg[5];
                        int sid = varg[6];
                        int attr = varg[7];
                        bool locked = varg[8] == 1;
                        bool isCarry = varg[9] == 1;
                        VrItem vrItem = new VrItem(iid, lv, cost, cnt, sid, attr, isSilver);
                        vrItem.locked = locked;
                        vrItem.isCarry = isCarry;

                        bp.Insert(vrItem, slot);
                    }

                    foreach (string carryIdx in carryargs.Keys)
                    {
                        // Carry keys are carry indices written as strings; each value is passed as
                        // the third argument of ChangeCarries.
                        bp.ChangeCarries(Convert.ToInt32(carryIdx), true, carryargs[carryIdx]);
                    }

                    this[(BackpackType)i] = bp;
                    // EquipmentCost is recounted after each stored backpack, using whatever
                    // Equipment stash is stored at that moment.
                    OnEquipmentCarryChange();
                }
            }
            catch (Exception e)
            {
                // Any parse or shape failure, such as an item array shorter than ten values,
                // becomes a decode error on the op.
                error = new BackpackRpcException(BackpackRpcExceptionNo.RPC_DECODE_ERROR, e.ToString());
            }
            finally
            {
                // Runs even when parsing failed, so the op always completes, with a decode error in
                // that case. Backpacks parsed before the failure stay replaced.
                BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
                req.Done(error);
            }
        }

        private void HandleBackpackChagne(List<UInt32> intargs, List<String> strargs)
        {
            // Pushed delta. strargs[0] is a JSON array indexed by backpack type (element i - 1 for
            // type i), each element a list of item arrays; strargs[1] is the matching array of
            // carry tables.
            string strJsonItems = strargs[0];
            string strJsonCarries = strargs[1];
            // Every [] inside the carry text becomes {} so that empty tables parse as
            // dictionaries. For example, [[],{"1":5}] becomes [{},{"1":5}]. If the whole text was
            // [], the replace yields {}, which ConvertJsonArray turns back into an empty list.
            strJsonCarries = ConvertJsonArray(strJsonCarries.Replace("[]", "{}"));
            List<List<List<int>>> itemargs = null;
            List<Dictionary<string, int>> carryargs = null;
            BackpackRpcException error = null;
            try
            {
                itemargs = JsonConvert.DeserializeObject<List<List<List<int>>>>(strJsonItems);
                carryargs = JsonConvert.DeserializeObject<List<Dictionary<string, int>>>(strJsonCarries);
            }
            catch (Exception e)
            {
                error = new BackpackRpcException(BackpackRpcExceptionNo.RPC_DECODE_ERROR, e.ToString());
            }

            // A decode failure is only logged: no stash is touched and no event is raised.
            if (error != null)
            {
                TitanUtil.Log.Error(error.ToString());
                return;
            }

            for (int i = 1; i <= itemargs.Count; i ++)
            {
                if (!System.Enum.IsDefined(typeof(BackpackType), i))
                {
                    continue;
                }
                List<List<int>> vargs = itemargs[i - 1];
                if(vargs == null)
                {
                    continue;
                }
                // Unlike the full dump, this updates the stored stash in place, so a stash of that
                // type must already exist.
                VrStash bp =this[(BackpackType)i];
                for (int j = 0; j < vargs.Count; j++)
                {
                    List<int> varg = vargs[j];
                    if(varg == null)
                    {
                        continue;
                    }
                    int slot = varg[0];
                    int iid = varg[1];
                    int lv = varg[2];
                    bool isSilver = varg[3] == 1;
                    int cost = varg[4];
                    int cnt = varg[5];
                    int sid = varg[6];
                    int attr = varg[7];
                    bool locked = varg[8] == 1;
                    bool isCarry = varg[9] == 1;

                    // An iid of 0 means the slot is emptied; any other iid inserts the described
                    // item into that slot.
                    if (iid == 0)
                    {
                        bp.Remove(slot);
                    }
                    else
                    {
                        VrItem vrItem = new VrItem(iid, lv, cost, cnt, sid, attr, isSilver);
                        vrItem.locked = locked;
                        vrItem.isCarry = isCarry;
                        bp.Insert(vrItem, slot);
                    }
                }
            }

            for (int i = 1; i <= carryargs.Count; i ++)
            {
                if (!System.Enum.IsDefined(typeof(BackpackType), i))
                {
                    continue;
                }

                Dictionary<string, int> idToSlot = carryargs[i - 1];

                if(idToSlot == null)
                {
                    continue;
                }
                VrStash bp = this[(BackpackType)i];
                // Carries, by contrast, are replaced whole for each type that has a table: they
                // are cleared and refilled from its keys, so an empty table leaves no carries. A
                // null table leaves that type's carries unchanged.
                bp.ClearCarries();
                foreach (string carryIdx in idToSlot.Keys)
                {
                    bp.ChangeCarries(Convert.ToInt32(carryIdx), true, idToSlot[carryIdx]);
                }
            }
        }

        private void HandleBackpackExtended(List<UInt32> intargs, List<String> strargs)
        {
            // The error code was stripped earlier, so intargs[1] is the second payload value, and
            // it is used as the number of slots to extend by.
            int extendCnt = (int)intargs[1];
            VrStash bp = this[BackpackType.Equipment];
            bp.Extend(extendCnt);
        }
        private void HandleClearNewRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
        {
            VrStash bp = this[BackpackType.Equipment];
            // The new flag is cleared locally on the Equipment, BattleAid and ElseItem stashes
            // only once the server has confirmed.
            foreach (VrItem item in bp.Iterate())
            {
                item.newest = false;
            }
            bp = this[BackpackType.BattleAid];
            foreach (VrItem item in bp.Iterate())
            {
                item.newest = false;
            }
            bp = this[BackpackType.ElseItem];
            foreach (VrItem item in bp.Iterate())
            {
                item.newest = false;
            }

            BackpackReqRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackReqRpc>(id);
            req.Done(null);
        }

		private void HandleRefineRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
		{
			// A result index not defined in RefineResult falls back to None. intargs[1] is the sid
			// of the resulting item.
			int resultIndex = (int)intargs[0];
			RefineResult result = System.Enum.IsDefined(typeof(RefineResult), resultIndex) ? (RefineResult)resultIndex : RefineResult.None;
			int randomSid = (int)intargs[1];
			// Gets the same {} to [] rewrite as the full dump, since an empty item list may arrive
			// as an object.
			string strarg = ConvertJsonArray(strargs[0]);
			VrItem oldItem = null;
			VrItem newItem = null;
            BackpackRpcException error = null;
            try
            {
                List<List<int>> itemargs = JsonConvert.DeserializeObject<List<List<int>>>(strarg);
                // Items use the ten-int layout, but the slot at index 0 is not read. The first
                // entry becomes oldItem, and each later entry overwrites newItem, so only the last
                // one survives the loop.
                for (int j = 0; j < itemargs.Count; j ++)
                {
                    List<int> varg = itemargs[j];
                    int iid = varg[1];
                    int lv = varg[2];
                    bool isSilver = varg[3] == 1;
                    int cost = varg[4];
                    int cnt = varg[5];
                    int sid = varg[6];
                    int attr = varg[7];
                    bool locked = varg[8] == 1;
                    bool isCarry = varg[9] == 1;
                    VrItem vrItem = new VrItem(iid, lv, cost, cnt, sid, attr, isSilver);
                    vrItem.locked = locked;
                    vrItem.isCarry = isCarry;
                    if (j == 0)
                    {// 精炼或者卡片材料
                        oldItem = vrItem;
                    }
                    else
                    {// 精炼或者卡片结果
                        newItem = vrItem;
                    }

                }
                //旧有的newItem已经被覆盖，如果存在的话则取出来
                VrStash bp = this[BackpackType.Equipment];
                // The lookup yields null when no VrItem with the result sid is found, and that
                // null is what the op reports as newItem.
                newItem = bp.GetBySid(randomSid) as VrItem;
            }
            catch (Exception e)
            {
                error = new BackpackRpcException(BackpackRpcExceptionNo.RPC_DECODE_ERROR, e.ToString());
            }
            finally
            {
                // Always fills the op with whatever was parsed and completes it, passing a
                // decode error if parsing failed.
                BackpackRefineRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackRefineRpc>(id);
                req.result = result;
                req.oldItem = oldItem;
                req.newItem = newItem;

                req.Done(error);
            }
		}

        private void HandleRefineRollbackRply(UInt64 id, List<UInt32> intargs, List<String> strargs)
        {
            // The reply carries only the sid of the rolled-back item. The op's oldItem is the
            // object stored under that sid in the Equipment stash, and result and newItem are left
            // as they were.
            int sid = (int)intargs[0];

            VrStash bp = this[BackpackType.Equipment];
            VrItem oldItem = bp.GetBySid(sid) as VrItem;

            BackpackRefineRpc req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BackpackRefineRpc>(id);
            req.oldItem = oldItem;

            req.Done(null);
        }
		#endregion
		
		//	Judge the string frame from server is Null() 
		private string ConvertJsonTable(string str)
		{
			// Only the exact two-character text [] is changed; null, empty and any other text,
			// including [ ] with a space, are returned unchanged.
			if(!string.IsNullOrEmpty(str) && str == "[]")
			{
				str = "{}";
			}
			return str;
		}

		private string ConvertJsonArray(string str)
		{
			// Mirror of ConvertJsonTable: only an exact {} becomes [].
			if(!string.IsNullOrEmpty(str) && str == "{}")
			{
				str = "[]";
			}
			return str;
		}
	}
}
