/*
 * Turns an asset error number and its arguments into a readable message for the exception. Each
 * known number has its own format string, which reads the arguments by position. An unknown number
 * logs a warning and gives an empty message.
 */
using Game.Core.Asset;
using Game.Core.Common;
using TitanUtil;

namespace Game.Core.Asset
{
    public sealed class AssetException : ExceptionBase
    {
        /// <summary>
        /// The number and the arguments go unchanged to ExceptionBase. The placeholders in
        /// ToMessage show what each code expects in args, in order.
        /// </summary>
        public AssetException(int no, params object[] args) : base(no, args)
        {
        }

        /// <summary>
        /// The args array is indexed directly, so passing fewer arguments than a case reads throws
        /// IndexOutOfRangeException. Extra arguments are ignored.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            // This stays empty for the default case, which is what an unknown number returns.
            string errorMsg = string.Empty;
            // Codes with no case fall to default.
            switch (no)
            {
                case AssetExceptionNo.LOAD_OBJECT_TIMEOUT:
                    errorMsg = string.Format("Asset error: Load file({0}) timeout!", args[0]);
                    break;
                case AssetExceptionNo.LOAD_OBJECT_ERROR:
                    errorMsg = string.Format("Asset error: Load file({0}) error, msg: {1}", args[0], args[1]);
                    break;
                case AssetExceptionNo.LOAD_OBJECT_NOT_EXIST:
                    errorMsg = string.Format("Asset error: The file ({0}) is not exist!", args[0]);
                    break;
                case AssetExceptionNo.LOAD_OBJECT_NAME_NOT_MATCH:
                    errorMsg = string.Format("Asset error: File name ({0}) is not in the file({1}) that is loaded!", args[0], args[1]);
                    break;
                case AssetExceptionNo.LOAD_OBJECT_NOT_IN_BUNDLE:
                    errorMsg = string.Format("Asset error: File name ({0}) and the type ({1}) is not in the bundle({2})!", args[0], args[1], args[2]);
                    break;
                case AssetExceptionNo.DOWNLOAD_FILE_TIMEOUT:
                    errorMsg = string.Format("Asset error: Download file({0}) timeout!", args[0]);
                    break;
                case AssetExceptionNo.DOWNLOAD_FILE_ERROR:
                    errorMsg = string.Format("Asset error: use WWW to download file({0})  error, msg: {1}", args[0], args[1]);
                    break;
                case AssetExceptionNo.DOWNLOAD_FILE_FAILURE:
                    errorMsg = string.Format("Asset error: File name ({0}) and the type ({1}) is not find at the path({2})!", args[0], args[1], args[2]);
                    break;
                case AssetExceptionNo.DOWNLOAD_ABD_TIMEOUT:
                    errorMsg = string.Format("Asset error: Abd name ({0}) timeout!", args[0]);
                    break;
                case AssetExceptionNo.DOWNLOAD_ABD_ERROR:
                    errorMsg = string.Format("Asset error: Abd name ({0}) data error = {1})!", args[0], args[1]);
                    break;
                case AssetExceptionNo.DOWNLOAD_HOLDER_TIMEOUT:
                    errorMsg = string.Format("Asset error: Download Abd holder data timeout! address = {0}", args[0]);
                    break;
                case AssetExceptionNo.DOWNLOAD_HOLDER_ERROR:
                    errorMsg = string.Format("Asset error: Download Abd holder data error because it don't has holder in bundle! address = {0}", args[0]);
                    break;
                case AssetExceptionNo.DOWNLOAD_HOLDER_ERROR_WITH_ERROR:
                    // The placeholders are out of order: args[1] is the error text and args[0] is
                    // the address, which is printed last.
                    errorMsg = string.Format("Asset error: Download Abd holder data error = {1}! address = {0}", args[0], args[1]);
                    break;
                case AssetExceptionNo.LOAD_OBJECT_FILE_OR_ADDRESS_EMPTY:
                    errorMsg = string.Format("Asset error: Load file error, msg: file name = {0} or address = {1} is empty", args[0], args[1]);
                    break;
                default:
                    // The number is shown as four-digit hex, so 255 is logged as 0x00FF. The
                    // exception is still built, with an empty message.
                    Log.Warn("Unknown error number 0x{0:X4}", no);
                    break;
            }

            return errorMsg;
        }
    }
}
