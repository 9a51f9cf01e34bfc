/*
 * Maps character-system error numbers to English messages. A CharException is built from a number
 * plus format arguments, and ExceptionBase calls ToMessage to turn them into text. Numbers are
 * grouped by range: parts from 1, assets from 16, building from 32, async from 38, inner failures
 * from 40 and config from 48. CodeEnum names the build-side numbers.
 */
using Game.Core.Common;
using System;

namespace Game.Core.Model.Character
{
    /// <summary>
    /// Character 系統使用到的異常。
    /// </summary>
    public sealed class CharException : ExceptionBase
    {
        /// <summary>
        /// 錯誤號碼，與 ToMessage 的號碼相同。
        /// </summary>
        public static class CodeEnum
        {
            /// <summary>
            /// Each constant equals a case in ToMessage; e.g. MissedBasePart is 35 and formats
            /// "Essential '{0}' part is missing". The part and asset numbers 1, 2 and 16 to 19 have
            /// messages but no named constant.
            /// </summary>
            public const int UnhandledCharTypeConverted = 32;
            public const int UnhandledCharAssetTypeConverted = 33;
            public const int EmptyPartsToBuild = 34;
            public const int MissedBasePart = 35;
            public const int CharPartConfigNotFound = 36;
            public const int CreateCharCtrlFailed = 37;
            public const int BuildCharRequestTimeout = 38;
            public const int InternalErrorOccrrured = 39;
            public const int FailedToLoadCharAsset = 40;
            public const int BuildModelFailed = 41;
            public const int FailedToBuildCharFromLoadedAsset = 42;
            public const int PartInfoNotFound = 48;
            public const int PartMainMaterialNotFound = 49;
        }

        /// <summary>
        /// 建構異常實例。
        /// </summary>
        /// <param name="no">錯誤號碼。</param>
        /// <param name="args">錯誤訊息格式化參數。</param>
        public CharException(Int32 no, params Object[] args)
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
            // Each case reads only the argument slots its text needs, so a caller must pass at
            // least that many args; e.g. numbers 1, 2, 37, 48 and 49 need two, and fewer makes
            // args[1] throw IndexOutOfRangeException while the message is built.
            switch (no)
            {
            // Part

            case 1: return String.Format("No hard point '{0}' found at '{1}'", args[0], args[1]);
            case 2: return String.Format("No material '{0}' found at '{1}'", args[0], args[1]);

            // Asset

            case 16: return String.Format("No '{0}' part to load", args[0]);
            case 17: return String.Format("No '{0}' part loaded", args[0]);
            case 18: return String.Format("No '{0}' animation clip to load", args[0]);
            case 19: return String.Format("No '{0}' animation clip loaded", args[0]);

            // Build

            case 32: return String.Format("Unknown character type '{0}'", args[0]);
            case 33: return String.Format("Unknown asset type '{0}'", args[0]);
            // Numbers 34 and 38 take no arguments, so any args passed with them are ignored.
            case 34: return String.Format("Zero part to build");
            case 35: return String.Format("Essential '{0}' part is missing", args[0]);

            case 36: return String.Format("No config attached to '{0}'", args[0]);
            case 37: return String.Format("Failed to initiate ctrl of '{0}': '{1}'", args[0], args[1]);

            // Async

            case 38: return String.Format("Builder async operation timeout");
            case 39: return String.Format("Builder async operation error: {0}", args[0]);

            // Inner

            case 40: return String.Format("Internal asset error: {0}", args[0]);
            case 41: return String.Format("Internal building error: {0}", args[0]);
            case 42: return String.Format("Internal unhandled error: {0}", args[0]);

            // Config

            case 48: return String.Format("No config of '{0}' part found at '{1}'", args[0], args[1]);
            case 49: return String.Format("No main material of '{0}' part found at '{1}'", args[0], args[1]);
            }

            // Any number with no case, such as 3 or 43, yields an empty message rather than an
            // error.
            return String.Empty;
        }
    }
}
