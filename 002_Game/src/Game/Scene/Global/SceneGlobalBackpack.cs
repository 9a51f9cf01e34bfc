/*
 * Makes sure the player's equipment backpack has a free slot before a caller goes on, and reports
 * the outcome through a callback. EnsureSpace answers at once when a slot is free. When the
 * backpack is full it offers a paid extension while capacity is below 200, and otherwise offers to
 * open the backpack. Paying goes through the global currency helper's EnsureBalance, then a
 * coroutine sends the extend request and waits for it. Every branch ends in one completion
 * delegate, which rechecks space before reporting Ok or Cancel, or dispatches SWITCH_BACKPACK on
 * GoBackpack.
 */
using System;
using System.Collections;
using Game.Common;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Backpack;
using Game.Play.Currency;
using TitanUtil;

namespace Game.Scene.Global
{
    public sealed class SceneGlobalBackpack : IDisposable
    {
        private const SysMsgID MSG_NOT_ENOUGH = SysMsgID.BackpackNotEnough;
        private const SysMsgID MSG_ASK_EXTEND = SysMsgID.BackpackAskExtend;
        private const SysMsgID MSG_BTN_EXTEND = SysMsgID.BackpackExtend;
        /// <summary>
        /// Labels the right-hand button of the extend query, and pressing that button reports
        /// GoBackpack rather than Cancel.
        /// </summary>
        private const SysMsgID MSG_BTN_CANCEL = SysMsgID.BackpackThrowTrash;
        private const SysMsgID MSG_EXTEND_SUCCESS = SysMsgID.BackpackExtendSuccess;
        private const SysMsgID MSG_ERROR = SysMsgID.NormalErrorDetail;
        private const SysMsgID MSG_ASK_EXTEND_NEW = SysMsgID.BackpackAskExtendNew;

        #region About Event dispatcher.

        private EventDispatcher<SceneGlobalBackpackEvent> _event;

        public EventDispatcher<SceneGlobalBackpackEvent> Event
        {
            // Created lazily on first read, so after Dispose sets it to null the next read builds
            // a fresh dispatcher.
            get { return _event ?? (_event = new EventDispatcher<SceneGlobalBackpackEvent>()); }
            private set { _event = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Ok means a slot was free when the result was reported, GoBackpack means the user chose
        /// the backpack, and Cancel covers every other outcome.
        /// </summary>
        public enum EnsureSpaceResult { Ok, Cancel, GoBackpack }
        private delegate void CbEnsureSpaceDone(EnsureSpaceResult result);

        public void Dispose()
        {
            Event = null;
        }

        #endregion

        private SceneGlobal root { get { return SingletonBase<SceneGlobal>.Instance; } }
        private Player player { get { return SingletonBase<Play.Player>.Instance; } }

        public SceneGlobalBackpack() { }

        private bool HasSpace()
        {
            // The method is true only when EquipmentIsFull returns false.
            const bool isFull = true;
            return (player.PlayerBackpack.EquipmentIsFull() != isFull);
        }

        public bool IsExtendible()
        {
            // At 200 or more no extension is offered, and EnsureSpace falls through to
            // HandleNotEnough.
            return (player.PlayerBackpack.EquipmentCapacity < 200);
        }

        private int GetCapacity()
        {
            return player.PlayerBackpack.EquipmentCapacity;
        }

        public void ShowEnoughMsg(Action cb)
        {
            root.ShowInfoMsg(MSG_NOT_ENOUGH, cb);
        }

        public void EnsureSpace(Action<EnsureSpaceResult, object[]> cb, params object[] args)
        {
            // Every path ends here. A null caller callback silences the whole result, including
            // the SWITCH_BACKPACK dispatch.
            var cbDone = new CbEnsureSpaceDone(result =>
            {
                if (cb == null)
                    return;

                if (result == EnsureSpaceResult.GoBackpack)
                {
                    Event.Dispatch(SceneGlobalBackpackEvent.SWITCH_BACKPACK);
                }
                else
                {
                    // Ok and Cancel from the steps are not taken as is. After a successful extend
                    // that leaves free slots, CoProcessExtend passes Cancel, and this line turns
                    // it into Ok.
                    result = HasSpace() ? EnsureSpaceResult.Ok : EnsureSpaceResult.Cancel;
                }

                cb.Invoke(result, args);
            });

            // A free slot answers at once. A full backpack below the cap asks to extend. A full
            // backpack at the cap offers the backpack.
            if (HasSpace())
            {
                cbDone(EnsureSpaceResult.Ok);
            }
            else if (IsExtendible())
            {
                HandleAskExtend(cbDone);
            }
            else
            {
                HandleNotEnough(cbDone);
            }
        }

        private void HandleNotEnough(CbEnsureSpaceDone cbDone)
        {
            // The cancel choice ends as Cancel unless a slot has become free meanwhile.
            var backpack = new Action(() => cbDone(EnsureSpaceResult.GoBackpack));
            var cancel = new Action(() => cbDone(EnsureSpaceResult.Cancel));
            root.ShowNoticeMsg(SysMsgID.BackpackIsFull, backpack, cancel);
        }

        private void HandleAskExtend(CbEnsureSpaceDone cbDone)
        {
            // Row 1 of the system cost table supplies the extension price: cost.type is looked up
            // as an item to name the currency in the prompt, and cost.amount is the price shown.
            const int emergencyExtendId = 1;
            var table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            SystemCostDesignData cost = table.GetDesignData(emergencyExtendId);

            var tableItem = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            ItemDesignData itemData = tableItem.GetDesignData(cost.type);

            var data = new QueryData();
            data.SetContent(MSG_ASK_EXTEND_NEW, cost.amount, itemData.name);
            // Extending goes through the currency check, while declining sends the user to the
            // backpack instead of cancelling.
            data.SetLeftBtn(MSG_BTN_EXTEND, () => EnsureCurrency(cbDone));
            data.SetRightBtn(MSG_BTN_CANCEL, () => cbDone(EnsureSpaceResult.GoBackpack));
            root.ShowMsg(data);
        }

        private void EnsureCurrency(CbEnsureSpaceDone cb)
        {
            // True means the balance now covers the cost, so the extend request runs on root's
            // coroutine runner; false ends the flow as Cancel.
            Action<bool, object[]> _EnsureDone = (ensureDone, args) =>
            {
                if (ensureDone)
                    root.StartCoroutine(CoProcessExtend(cb));
                else
                    cb.Invoke(EnsureSpaceResult.Cancel);
            };

            // Reads the same cost row as HandleAskExtend, so the balance checked matches the price
            // shown.
            const int emergencyExtendId = 1;            
            var table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            SystemCostDesignData cost = table.GetDesignData(emergencyExtendId);
            // Here cost.type is cast to CurrencyType, whereas HandleAskExtend used the same value
            // as an item id.
            root.Currency.EnsureBalance((CurrencyType) cost.type, cost.amount, _EnsureDone);
        }

        private IEnumerator CoProcessExtend(CbEnsureSpaceDone cb)
        {
            // The connecting indicator stays up while the request is polled once per frame.
            root.ConnectingWordActive(true);

            BackpackReqRpc req = player.PlayerBackpack.SendBackpackExtendReq();

            while (!req.IsDone)
                yield return null;

            root.ConnectingWordActive(false);

            // On timeout the flow returns to the initial screen without invoking cb, so the caller
            // never gets a result.
            if (req.TimeOut)
            {
                root.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (req.Error != null)
            {
                Log.Error("{0}", new[] { req.Error.ToString() });
                // The error number is the message argument, and closing the message ends the flow
                // as Cancel.
                root.ShowErrorMsg(MSG_ERROR, () => cb.Invoke(EnsureSpaceResult.Cancel), new object[] { req.Error.No });
                yield break;
            }

            // The new capacity fills the success message. After it closes, a still-full backpack
            // below 200 repeats the ask-extend prompt, so the loop runs until a slot frees, the
            // cap is hit or the user declines. Otherwise Cancel is passed, which cbDone turns into
            // Ok when space now exists.
            root.ShowInfoMsg(MSG_EXTEND_SUCCESS, () =>
            {
                if (!HasSpace() && IsExtendible())
                    HandleAskExtend(cb);
                else
                    cb.Invoke(EnsureSpaceResult.Cancel);
            }, GetCapacity());
        }
    }
}
