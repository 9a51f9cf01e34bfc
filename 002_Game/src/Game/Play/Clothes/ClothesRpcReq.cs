/*
 * Async RPC request for clothes commands. Execute sends a command to the server tagged with the
 * op's Id, and the reply handler later calls Done with a ClothesException built from the server's
 * errno. Error exposes that exception. When no exception was set, it exposes one derived lazily
 * from the base class's InternalError.
 */
using System;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
namespace Game.Play.Clothes
{
    public class ClothesRpcReq : AsyncOpBase
    {
        private ClothesException _ClothesException;

        public ClothesRpcReq(UInt64 id, float timeout)
            : base(id, timeout)
        {
            _ClothesException = null;
        }

        protected override void OnExecute(params object[] args)
        {
            // Arguments arrive in the order cmd, intArgs, strArgs, matching the Execute call in
            // PlayerClothes.SendServerReq; the as casts leave null lists when null was passed.
            ClothesRpcCmd cmd = (ClothesRpcCmd)args[0];
            List<uint> intArgs = args[1] as List<uint>;
            List<string> strArgs = args[2] as List<string>;
            SendClothesServerCmd(cmd, Id, intArgs, strArgs);
        }

        public ClothesException MailException
        {
            get
            {
                // Built at most once, and an exception already set through Done wins;
                // InternalError number 4 becomes code 16, while any other number becomes code 17
                // carrying the error's text.
                if (_ClothesException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            _ClothesException = new ClothesException(16);
                            break;
                        default:
                            _ClothesException = new ClothesException(17, new object[] { InternalError.ToString() });
                            break;
                    }
                }
                return _ClothesException;
            }
        }

        public override ExceptionBase Error
        {
            get { return MailException; }
        }

        public void Done(ClothesException mailException)
        {
            // Stored before base.Done so Error already returns the server result when the op
            // completes; null means success.
            _ClothesException = mailException;
            base.Done(null);
        }

        public static ClothesException ToClothesException(ClothesRpcErrno errno, params object[] args)
        {
            // Success maps to null, CooldownNotOver to code 32, and every other errno to code 33
            // carrying the errno itself.
            switch (errno)
            {
                case ClothesRpcErrno.Success:
                    return null;
                case ClothesRpcErrno.CooldownNotOver:
                    return new ClothesException(32);
                default:
                    return new ClothesException(33, errno);
            }
        }

        protected static void SendClothesServerCmd(ClothesRpcCmd cmd, UInt64 id, List<uint> intArgs, List<string> strArgs)
        {
            SolbeNix.ServerRpc.PlayerClothesServerCmd((uint)cmd, id, intArgs, strArgs);
        }
    }
}
