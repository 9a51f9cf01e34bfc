/*
 * Drives PlayerBackpack against the server's backpack state, and VrStash on its own. Give puts an
 * item on the server and returns the id the server assigned. LoadBackpack installs five item rows
 * and fetches the backpack. Tests first buffer changes, then call the matching Send methods, whose
 * requests AllDone waits on and checks for errors. Server lists are read at index 0 for the
 * equipment backpack (type 1) and index 1 for battle aids (type 2). The last two tests check how
 * VrStash buffers cancel out and how carry slots are held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Backpack;
using Game.Backpack.Refine;
using Game.Backpack.Stash;
using Game.Play;
using Game.Play.Backpack;
using Game.Play.Currency;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Scene.Global;
using UnityEngine;
using Xunit;
using static Tests.DesignTables;

namespace Tests
{
    // Job: the backpack. SubSceneBackpack buffers lock, carry and trash changes in PlayerBackpack's stashes and
    // pushes them in one batch, carries battle aids, extends the equipment backpack (as SceneGlobalBackpack's
    // EnsureSpace offers), refines and rolls back, and clears the new marks when it closes.
    public class BackpackTests : LoggedInGame
    {
        static PlayerBackpack _backpack { get { return Player.Instance.PlayerBackpack; } }

        /// <summary>
        /// Linear search by design id that returns the first match or null.
        /// </summary>
        static VrItem Find(BPItemInfos items, int iid)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].id == iid) return items[i];
            }
            return null;
        }

        /// <summary>
        /// The returned id is the key into ServerPlayer.BackpackItems. When a full backpack refuses
        /// the item it is 0, as the EnsureSpace test shows.
        /// </summary>
        int Give(int iid, int bpType = 1, bool locked = false, uint maxLv = 1)
        {
            return ServerPlayer.GiveItem(bpType, new global::Server.BackpackItem { Iid = (uint)iid, Locked = locked, MaxLv = maxLv });
        }

        void LoadBackpack()
        {
            // 502 has cost 3, which gives EquipmentCost its value once 502 is carried.
            Items(new ItemDesignData { id = (int)CurrencyType.Gem, name = "Gem" }, Item(501, ItemType.Weapon, 12), new ItemDesignData { id = 502, type = (int)ItemType.Weapon, cost = 3 },
                Item(503, ItemType.Armor), Item(601, ItemType.BattleAid));
            Assert.Null(Done(_backpack.SendBackpackReq()).Error);
        }

        static void AllDone(IEnumerable<BackpackReqRpc> reqs)
        {
            foreach (BackpackReqRpc req in reqs)
            {
                Assert.Null(Done(req).Error);
            }
        }

        [Fact]
        public void BufferedLockCarryAndTrashArePushedInOneBatchAndClearNewClearsTheMarks()
        {
            Give(501);
            Give(502);
            int armor = Give(503);
            // 601 goes into backpack type 2, the battle aids, so it is not part of the equipment
            // count of 3.
            Give(601, 2);
            LoadBackpack();
            Assert.Equal(3, _backpack.EquipmentCount);
            BPItemInfos equipment = _backpack.GetEquipmentList();
            VrItem sword = Find(equipment, 501), spear = Find(equipment, 502), armour = Find(equipment, 503);
            VrItem aid = Find(_backpack.GetBattleAidList(), 601);
            Assert.True(sword.newest);

            // These calls only buffer changes; nothing reaches the server until the Send calls
            // below. The lock and trash sends return several requests, while the carry send
            // returns one.
            _backpack.ChagneEquipmentLock(sword, true);
            _backpack.ChagneEquipmentCarry(spear, (int)ItemType.Weapon, true);
            _backpack.ThrowTrashEquipment(armour);
            var reqs = new List<BackpackReqRpc>(_backpack.SendEquipmentLockReq());
            reqs.Add(_backpack.SendEquipmentCarryReq());
            reqs.AddRange(_backpack.SendEquipmentTrashReq());
            AllDone(reqs);
            _backpack.ChagneBattleAidCarry(aid, 1, true);
            AllDone(new[] { _backpack.SendBattleAidCarryReq() });

            // Ids 1 and 2 are the sword and spear, given first and second. The sword is locked,
            // the weapon carry slot holds the spear, and the armour is gone.
            Assert.True(ServerPlayer.BackpackItems[0][1].Locked);
            Assert.Equal(2, ServerPlayer.BackpackCarries[0][(int)ItemType.Weapon]);
            Assert.False(ServerPlayer.BackpackItems[0].ContainsKey(armor));
            Assert.Equal(1, ServerPlayer.BackpackCarries[1][1]);
            Assert.True(sword.locked);
            Assert.Same(spear, _backpack.GetEquipmentCarries()[(int)ItemType.Weapon]);
            // The cost of 3 comes from the spear, the one carried piece; the count drops to 2
            // after the trash.
            Assert.Equal(3, _backpack.EquipmentCost);
            Assert.Equal(2, _backpack.EquipmentCount);
            Assert.Same(aid, _backpack.GetBattleAidCarries()[1]);

            // ClearNew clears the newest mark on the client items and on every server item in both
            // backpacks.
            Assert.Null(Done(_backpack.SendClearNewReq()).Error);
            Assert.False(sword.newest || aid.newest);
            Assert.DoesNotContain(ServerPlayer.BackpackItems.SelectMany(b => b.Values), i => i.Newest);
        }

        [Fact]
        public void EnsureSpaceExtendsAFullEquipmentBackpackForGemsAndThenSaysOk()
        {
            // With capacity 2, the third Give fails and returns 0, leaving the backpack full; the
            // 10 gems exactly cover the single system cost row of 10.
            ServerPlayer.BackpackCapacities[0] = 2;
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = 10;
            Give(501);
            Give(502);
            Assert.Equal(0, Give(503));
            DesignTables.Install(DesignFileName.DESIGN_SYSTEM_COST, typeof(SystemCostDesignTable),
                new[] { new SystemCostDesignData { id = 1, type = (int)CurrencyType.Gem, amount = 10 } });
            SceneGlobal global = GlobalScene.Build();
            LoadBackpack();
            Done(Player.Instance.PlayerCurrency.SendBalanceRpcRequest(CurrencyType.Gem));
            Assert.True(_backpack.EquipmentIsFull());

            SceneGlobalBackpack.EnsureSpaceResult? result = null;
            // EnsureSpace shows a dialog rather than returning. Pressing left accepts the
            // extension, and the callback runs only after the success message is confirmed, so
            // result is still null before Confirm.
            global.Backpack.EnsureSpace((r, args) => result = r);
            Assert.Equal("BackpackAskExtendNew", GlobalScene.ShownMessage(global));
            GlobalScene.Press(global, "left");
            Until(() => GlobalScene.ShownMessage(global) == "BackpackExtendSuccess", "the extension");
            // Capacity grows from 2 to 12, and the balance falls from 10 to 0.
            Until(() => _backpack.EquipmentCapacity == 12, "the extended capacity");
            Assert.Null(result);
            GlobalScene.Confirm(global);

            Assert.Equal(SceneGlobalBackpack.EnsureSpaceResult.Ok, result);
            Assert.Equal(0, ServerPlayer.Balances[(uint)CurrencyType.Gem]);
        }

        [Fact]
        public void EnsureSpaceSendsThePlayerToAFullBackpackThatCannotGrow()
        {
            // 200 items fill a backpack whose capacity is 200, where, as the theory below shows,
            // the extension request fails. The dialog therefore sends the player to the backpack
            // and raises SWITCH_BACKPACK once.
            ServerPlayer.BackpackCapacities[0] = 200;
            for (int i = 0; i < 200; i++)
            {
                Give(501);
            }
            SceneGlobal global = GlobalScene.Build();
            LoadBackpack();
            int switched = 0;
            global.Backpack.Event.AddListener(SceneGlobalBackpackEvent.SWITCH_BACKPACK, e => switched++);

            SceneGlobalBackpack.EnsureSpaceResult? result = null;
            global.Backpack.EnsureSpace((r, args) => result = r);
            Assert.Equal("BackpackIsFull", GlobalScene.ShownMessage(global));
            GlobalScene.Press(global, "left");

            Assert.Equal(SceneGlobalBackpack.EnsureSpaceResult.GoBackpack, result);
            Assert.Equal(1, switched);
        }

        [Theory]
        [InlineData(200, 10, "(0x0013)")]
        [InlineData(20, 0, "(0x00C8)")]
        public void TheExtensionStopsAtTheCapAndNeedsGems(int capacity, long gems, string errno)
        {
            // Both cases fail with RPC_UNKNOWN_ERROR and are told apart only by the server code in
            // the message. After half a second of running, the capacity is still unchanged.
            ServerPlayer.BackpackCapacities[0] = capacity;
            ServerPlayer.Balances[(uint)CurrencyType.Gem] = gems;
            LoadBackpack();

            var error = Done(_backpack.SendBackpackExtendReq()).Error;
            Assert.Equal(BackpackRpcExceptionNo.RPC_UNKNOWN_ERROR, error.No);
            Assert.Contains(errno, error.Message);
            EngineHost.RunUntil(() => false, 0.5f);
            Assert.Equal(capacity, _backpack.EquipmentCapacity);
        }

        [Fact]
        public void RefineFeedsRaiseTheTargetAndItsRollbackPutsBackTargetAndFeedsOnce()
        {
            // The target 501 may reach level 5. Here two feeds take it from level 1 to 3 and
            // remove both feeds, leaving a count of 1.
            Give(501, maxLv: 5);
            Give(502);
            Give(503);
            LoadBackpack();
            BPItemInfos equipment = _backpack.GetEquipmentList();

            BackpackRefineRpc refine = Done(_backpack.SendRefineReq(Find(equipment, 501), new[] { Find(equipment, 502), Find(equipment, 503) }));
            Assert.Null(refine.Error);
            Assert.Equal(RefineResult.Success, refine.result);
            Assert.Equal(1, refine.oldItem.lv);
            Assert.Equal(3, refine.newItem.lv);
            Assert.Same(refine.newItem, Find(_backpack.GetEquipmentList(), 501));
            Assert.Equal(1, _backpack.EquipmentCount);

            // Rolling back restores level 1 and returns both feeds, so the count is back to 3 and
            // all three server items are level 1.
            BackpackRefineRpc rollback = Done(_backpack.SendRefineRollbackReq(refine.newItem));
            Assert.Null(rollback.Error);
            Assert.Equal(1, rollback.oldItem.lv);
            Assert.Equal(3, _backpack.EquipmentCount);
            Assert.Equal(new uint[] { 1, 1, 1 }, ServerPlayer.BackpackItems[0].Values.Select(i => i.Lv));

            // Rolling back the restored item again is refused with the invalid-feeds error.
            Assert.Equal(BackpackRpcExceptionNo.RPC_REFINE_INVALIDE_FEEDS, Done(_backpack.SendRefineRollbackReq(rollback.oldItem)).Error.No);
        }

        [Fact]
        public void LockedOrCarriedEquipmentIsNeitherFedNorTrashed()
        {
            Give(501, maxLv: 5);
            int locked = Give(502, locked: true);
            Give(503);
            // The armour carry slot holds server id 3, which is 503, the third item given.
            ServerPlayer.BackpackCarries[0][(int)ItemType.Armor] = 3;
            LoadBackpack();
            BPItemInfos equipment = _backpack.GetEquipmentList();
            VrItem target = Find(equipment, 501), lockedItem = Find(equipment, 502), carried = Find(equipment, 503);
            // RefineConsumable is false for both the locked and the carried item, and the server
            // also refuses each as a feed.
            Assert.False(lockedItem.RefineConsumable() || carried.RefineConsumable());

            foreach (VrItem feed in new[] { lockedItem, carried })
            {
                Assert.Equal(BackpackRpcExceptionNo.RPC_REFINE_INVALIDE_FEEDS, Done(_backpack.SendRefineReq(target, new[] { feed })).Error.No);
            }
            // Trashing the locked item is still buffered and sent. The server refuses it with an
            // unknown error, and all three items remain.
            _backpack.ThrowTrashEquipment(lockedItem);
            var error = Done(_backpack.SendEquipmentTrashReq().Single()).Error;
            Assert.Equal(BackpackRpcExceptionNo.RPC_UNKNOWN_ERROR, error.No);
            Assert.True(ServerPlayer.BackpackItems[0].ContainsKey(locked));
            Assert.Equal(3, ServerPlayer.BackpackItems[0].Count);
        }

        [Fact]
        public void SixteenLockChangesGoInTwoRequestsUnderTheRpcArrayLimit()
        {
            for (int i = 0; i < 16; i++)
            {
                Give(501);
            }
            LoadBackpack();
            int requests = 0;
            // Counts requests on index 5 whose first uint32 argument is 0x13. Sixteen lock changes
            // are split into 2 such requests.
            Server.RequestReceived += r => { if (r.index == 5 && r.uint32[0].args[0] == 0x13) requests++; };
            BPItemInfos equipment = _backpack.GetEquipmentList();
            for (int i = 0; i < equipment.Length; i++)
            {
                _backpack.ChagneEquipmentLock(equipment[i], true);
            }

            AllDone(_backpack.SendEquipmentLockReq());
            Assert.Equal(2, requests);
            Assert.All(ServerPlayer.BackpackItems[0].Values, i => Assert.True(i.Locked));
        }

        [Fact]
        public void StashBuffersDropToggledChangesAndAnItemIsCarriedInOneSlotOnly()
        {
            Items(Item(501, ItemType.Weapon), Item(502, ItemType.Weapon));
            // A stash of capacity 2, with items at sids 1 and 2, is full.
            var stash = new VrStash(2);
            VrItem x = new VrItem(501, 1, 1, 1, 0, 0, false), y = new VrItem(502, 1, 1, 1, 0, 0, false);
            stash.Insert(x, 1);
            stash.Insert(y, 2);
            Assert.True(stash.IsFull());

            // Locking and then unlocking sid 1 cancels out, so nothing is pushed.
            stash.ChangeLock(1, true, true);
            stash.ChangeLock(1, false, true);
            Assert.Empty(stash.PushBufferLockItem());

            // carries maps a slot to a sid. Moving sid 1 from slot 5 to slot 6 sets slot 5 back to
            // 0. Putting sid 2 in slot 6 replaces sid 1 and clears x's carry flag, so only slot
            // 6's net change is pushed.
            stash.ChangeCarries(5, true, 1, true);
            stash.ChangeCarries(6, true, 1, true);
            Assert.Equal(0, stash.carries[5]);
            Assert.Equal(1, stash.carries[6]);
            stash.ChangeCarries(6, true, 2, true);
            Assert.False(x.isCarry);
            Assert.True(y.isCarry);
            Assert.Equal(new[] { Tuple.Create(2, 6, true) }, stash.PushBufferCarryItem().Select(c => Tuple.Create(c.sid, c.carryIdx, c.isCarry)));

            // Trashing sid 1 twice pushes it once, and the stash is no longer full.
            stash.ThrowTrash(1);
            stash.ThrowTrash(1);
            Assert.Equal(new[] { 1 }, stash.PushBufferTrashItem());
            Assert.False(stash.IsFull());
            // Extend(1) is refused and Extend(3) is accepted, leaving capacity 3.
            Assert.False(stash.Extend(1));
            Assert.True(stash.Extend(3));
            Assert.Equal(3, stash.capacity);
        }

        [Fact]
        public void TrashingACarriedItemFreesItsSlotForTheNextCarry()
        {
            Items(Item(501, ItemType.Weapon), Item(502, ItemType.Weapon));
            var stash = new VrStash(2);
            VrItem y = new VrItem(502, 1, 1, 1, 0, 0, false);
            stash.Insert(new VrItem(501, 1, 1, 1, 0, 0, false), 1);
            stash.Insert(y, 2);
            stash.ChangeCarries(5, true, 1, true);

            // Trashing the carried sid 1 resets slot 5 to 0, so sid 2 can take the slot and is
            // marked carried.
            stash.ThrowTrash(1);
            Assert.Equal(0, stash.carries[5]);
            stash.ChangeCarries(5, true, 2, true);
            Assert.Equal(2, stash.carries[5]);
            Assert.True(y.isCarry);
        }
    }
}
