/*
 * Wraps one item build as an async operation that AsyncOpManager can track. OnExecute takes the
 * ItemBuilder passed to Execute and starts its callback build. When the builder answers,
 * CbBuildItemRequest either destroys the result, if the manager no longer holds this operation's
 * Id, or stores the item and error through Done. Error reports item failures, converting the base
 * InternalError into an ItemException on first read.
 */
using Game.Core.Async;
using Game.Core.Common;
using System;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// <para>一個可管理的 IAsyncOp 實例。</para>
    /// <para>表示一個非同步的道具建構請求。</para>
    /// </summary>
    public sealed class BuildItemRequest : AsyncOpBase
    {
        /// <summary>
        /// 以指定的逾時時間建立道具建構請求實體。
        /// </summary>
        /// <param name="id">唯一編號。</param>
        /// <param name="timeout">逾時時間。</param>
		public BuildItemRequest(UInt64 id, Single timeout) : base(id, timeout)
        {
            // Both stay null until Done is called; ItemCtrl also stays null when the build failed.
            _itemCtrl = null;
            _itemException = null;
        }

        // 建置發生的異常

        private ItemCtrl _itemCtrl;
        private ItemException _itemException;

        /// <summary>
        /// 取得已經建構完成的道具。
        /// </summary>
        public ItemCtrl ItemCtrl
        {
            get
            {
                return _itemCtrl;
            }
        }

        /// <summary>
        /// 取得道具建構發生的異常。
        /// 此屬性將把 Ctrl、Int、Data 操作的異常包在內。
        /// </summary>
        public ItemException ItemException
        {
			get
			{
                // Converts only when Done stored no item error and the base has recorded one, then
                // caches the result so later reads return the same object.
                if (_itemException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                    // 方法逾時
                    case 4:
                        // Base error 4 becomes item number 19, "Builder async operation timeout".
                        _itemException = new ItemException(19);
                        break;

                    default:
                        // Any other base error becomes number 20, carrying the base error's text.
                        _itemException = new ItemException(20, InternalError.ToString());
                        break;
                    }
                }
				return _itemException;
			}
		}

        /// <summary>
        /// 取得該非同步操作發生的例外。
        /// </summary>
        public override ExceptionBase Error
        {
            get
            {
                // Callers reading the base Error see item-level errors only, never the raw base
                // error.
                return ItemException;
            }
        }

        // 方法

        /// <summary>
        /// 完成非同步請求。
        /// </summary>
        /// <param name="itemCtrl">建構完成的道具。</param>
        /// <param name="itemException">道具建構發生的異常。此屬性將把 Ctrl、Int、Data 操作的異常包在內。</param>
        public void Done(ItemCtrl itemCtrl, ItemException itemException)
        {
            // Stores the item and error before completing the base operation with no error of its
            // own, so both are in place when completion is observed.
            _itemCtrl = itemCtrl;
            _itemException = itemException;
            Done((AsyncOpException)null);
        }

        /// <summary>
        /// 開始非同步請求的實作。
        /// 這裡將發起一個道具建構請求。
        /// </summary>
        /// <param name="args">參數集合。這裡只需要第一個參數 ItemBuilder。</param>
        protected override void OnExecute(params Object[] args)
        {
            // 取得任務
            ItemBuilder itemBuilder = args[0] as ItemBuilder;

            // 發起
            itemBuilder.Build(CbBuildItemRequest);
        }

        /// <summary>
        /// 接收呼叫道具物件來源的非同步完成之訊息通知。
        /// </summary>
        /// <param name="itemCtrl">道具物件。</param>
        /// <param name="itemException">道具建構發生的異常。</param>
        /// <param name="args">自訂參數。</param>
        private void CbBuildItemRequest(ItemCtrl itemCtrl, ItemException itemException, params Object[] args)
        {
            // 檢查 async op 是否被管理器刪除了
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(Id))
            {
                // 釋放已經建立的物件
                if (itemCtrl != null)
                {
                    // The manager has dropped this request, so nobody will read the item;
                    // destroying it keeps a finished build from staying in the scene.
                    itemCtrl.Destroy();
                }
                return;
            }

            // 完成任務
            Done(itemCtrl, itemException);
        }
    }
}
