/*
 * Maps resource-system error numbers to English messages for ResException, which hands its number
 * and arguments to ExceptionBase for ToMessage to format. Numbers 1 to 3 describe async operation
 * outcomes, and 4 to 6 wrap inner load, build and cast failures.
 */
using Game.Core.Common;
using System;

namespace Game.Core.Res
{
    /// <summary>
    /// Res 系統使用到的異常。
    /// </summary>
    public sealed class ResException : ExceptionBase
    {
        /// <summary>
        /// 建構異常實例。
        /// </summary>
        /// <param name="no">錯誤號碼。</param>
        /// <param name="args">錯誤訊息格式化參數。</param>
        public ResException(Int32 no, params Object[] args)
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
            switch (no)
            {
            // Builder async operation

            case  1: return String.Format("Async operation timeout");
            case  2: return String.Format("Async operation error: {0}", args[0]);
            // Numbers 3 and 6 need two arguments, e.g. the old and new scene names for 3; fewer
            // makes args[1] throw IndexOutOfRangeException.
            case  3: return String.Format("Async operation abort since the scene has been changed from '{0}' to '{1}'", args[0], args[1]);

            // Inner exception

            case  4: return String.Format("Failed to load asset: {0}", args[0]);
            case  5: return String.Format("Failed to build resource: {0}", args[0]);
            case  6: return String.Format("Failed to cast resource object from '{0}' type to '{1}' type", args[0], args[1]);
            }

            // Unlisted numbers such as 0 or 7 produce an empty message.
            return String.Empty;
        }
    }
}
