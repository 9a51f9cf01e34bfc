/*
 * Async RPC request for common info commands. Execute sends the command with the op's Id, and
 * PlayerCommonInfo's reply handler calls Done with an exception derived from the server errno.
 * Error returns that exception, or one built from InternalError when none was set.
 */
using System;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Common;
namespace Game.Play.CommonInfo
{
    public class CommonInfoRpcReq : AsyncOpBase
    {
        protected CommonInfoException _commonInfoException;

        public CommonInfoRpcReq(UInt64 id, float timeout) 
            : base(id, timeout)
        {
            _commonInfoException = null;
        }

        /// <summary>
        /// Expects args in the order cmd, intArgs, strArgs, as passed by PlayerCommonInfo's Send
        /// methods; null lists stay null.
        /// </summary>
        protected override void OnExecute(params object[] args)
        {
            CommonInfoRpcCmd cmd = (CommonInfoRpcCmd)args[0];
            List<uint> intArgs = args[1] as List<uint>;
            List<string> strArgs = args[2] as List<string>;
            SendCommonInfoServerCmd(cmd, Id, intArgs, strArgs);
        }

        public CommonInfoException CommonInfoException
        {
            get
            {
                // Computed once. InternalError number 4 becomes code 16, whose message is the
                // timeout text. Any other number becomes code 17 with the error's text.
                if (_commonInfoException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            _commonInfoException = new CommonInfoException(16);
                            break;
                        default:
                            _commonInfoException = new CommonInfoException(17, new object[]{ InternalError.ToString()});
                            break;
                    }
                }
                return _commonInfoException;
            }
        }

        public override ExceptionBase Error
        {
            get { return CommonInfoException; }
        }

        public void Done(CommonInfoException commonInfoException)
        {
            // Set before base.Done so the stored result is visible through Error when completion
            // is observed.
            _commonInfoException = commonInfoException;
            base.Done(null);
        }

        public static CommonInfoException ToCommonInfoException(CommonInfoRpcErrno errno, params object[] args)
        {
            // Success gives null, CooldownNotOver gives code 32, and any other errno gives code 33
            // with the errno, which CommonInfoException prints in hex.
            switch (errno)
            {
                case CommonInfoRpcErrno.Success:
                    return null;
                case CommonInfoRpcErrno.CooldownNotOver:
                    return new CommonInfoException(32);
                default:
                    return new CommonInfoException(33, errno);
            }
        }

        protected static void SendCommonInfoServerCmd(CommonInfoRpcCmd cmd, UInt64 id, List<uint> intArgs, List<string> strArgs)
        {
            SolbeNix.ServerRpc.PlayerCommonInfoServerCmd((uint)cmd, id, intArgs, strArgs);
        }
    }
}
