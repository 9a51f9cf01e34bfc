/*
 * Bridges the mail module and the RPC layer. PlayerMailClientCmd forwards each incoming command to
 * the Player singleton's PlayerMail. MailRpcReq sends a command with its op id and holds the
 * result as a MailException. An exception set by Done is returned as is. Otherwise an internal
 * error is converted on first read: number 4 becomes a timeout, and anything else a generic error
 * with its text.
 */
using System;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;

using SolbeNix;

namespace SolbeNix
{
    public sealed class PlayerMailClientCmd : PlayerMailClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            // The uint command code is cast to MailRpcCmd; p2 is the op id used to complete the
            // request.
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerMail.OnClientCmdReceived((Game.Play.Mail.MailRpcCmd)p1, p2, p3, p4);
        }
    }
} // namespace

namespace Game.Play.Mail
{
    /// <summary>
    /// Mail Rpc 请求
    /// </summary>
    public class MailRpcReq : AsyncOpBase
    {
        // 异步操作超时的内部错误号
        private const int AsyncOpTimeoutNo = 4;

        private MailException _MailException = null;

        public MailRpcReq(UInt64 id, float timeout)
            : base(id, timeout)
        {
        }

        protected override void OnExecute(params object[] args)
        {
            MailRpcCmd cmd = (MailRpcCmd)args[0];
            List<uint> intArgs = args[1] as List<uint>;
            // The string list carries the uid for a single claim and is null for the other mail
            // requests.
            List<string> strArgs = args[2] as List<string>;
            SendMailServerCmd(cmd, Id, intArgs, strArgs);
        }

        public MailException MailException
        {
            get
            {
                if (_MailException == null && InternalError != null)
                {
                    if (InternalError.No == AsyncOpTimeoutNo)
                        _MailException = new MailException(MailExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                    else
                        _MailException = new MailException(MailExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                }
                return _MailException;
            }
        }

        public override ExceptionBase Error
        {
            get { return this.MailException; }
        }

        public void Done(MailException mailException)
        {
            _MailException = mailException;
            base.Done(null);
        }

        public static MailException ToMailException(MailRpcErrno errno, params object[] args)
        {
            // Errnos such as BackpackIsFull or MailExpired fall to the default case and become
            // unknown-error exceptions, after PlayerMail has already shown its own message for
            // them.
            switch (errno)
            {
                case MailRpcErrno.Success:
                    return null;
                case MailRpcErrno.CooldownNotOver:
                    return new MailException(MailExceptionNo.RPC_COOLDOWN_NOT_OVER);
                default:
                    return new MailException(MailExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendMailServerCmd(MailRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            ServerRpc.PlayerMailServerCmd((uint)cmd, id, intArgs, strArgs);
        }
    } // class
} // namespace
