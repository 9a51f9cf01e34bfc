/*
 * Maps item-system error numbers to English messages for ItemException, which passes its number
 * and arguments to ExceptionBase and has them turned into text by ToMessage.
 */
using Game.Core.Common;
using System;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// Item 系統使用到的異常。
    /// </summary>
    public sealed class ItemException : ExceptionBase
    {
        /// <summary>
        /// 建構異常實例。
        /// </summary>
        /// <param name="no">錯誤號碼。</param>
        /// <param name="args">錯誤訊息格式化參數。</param>
        public ItemException(Int32 no, params Object[] args)
            : base(no, args)
        {
        }

        /// <summary>
        /// 將錯誤號碼轉換成錯誤訊息。
        /// </summary>
        /// <param name="no">錯誤號碼。</param>
        /// <param name="args">錯誤訊息格式化參數。</param>
        /// <returns>格式化錯誤訊息。</returns>
        override protected String ToMessage(Int32 no, params Object[] args)
        {
            // Numbers 1 and 2 come from ItemInfo lookups; 17, 18 and 22 from BuildFromItemAsset;
            // 19 and 20 from BuildItemRequest; 21 and 23 from the asset callback in ItemBuilder.
            // Numbers 1, 2 and 18 need two args.
            switch (no)
            {
            // Item

            case 1: return String.Format("No hard point '{0}' found at '{1}'", args[0], args[1]);
            case 2: return String.Format("No material '{0}' found at '{1}'", args[0], args[1]);

            // Build

            case 16: return String.Format("Unknown item type '{0}'", args[0]);
            case 17: return String.Format("No config attached to '{0}'", args[0]);
            case 18: return String.Format("Failed to initiate ctrl of '{0}': '{1}'", args[0], args[1]);

            case 19: return String.Format("Builder async operation timeout");
            case 20: return String.Format("Builder async operation error: {0}", args[0]);

            case 21: return String.Format("Internal asset error: {0}", args[0]);
            case 22: return String.Format("Internal building error: {0}", args[0]);
            case 23: return String.Format("Internal unhandled error: {0}", args[0]);
            }

            // Unknown numbers, e.g. 3 or 24, give an empty message.
            return String.Empty;
        }
    }
}
