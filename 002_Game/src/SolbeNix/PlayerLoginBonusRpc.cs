/*
 * Links the login bonus module to the RPC layer. PlayerLoginBonusClientCmd forwards server
 * commands to the Player's login bonus module, reached through PLayerLoginBonus. LoginBonusRpcReq
 * sends a command tagged with the op id and later exposes the result as a LoginBonusException. An
 * exception stored by Done takes priority. Otherwise an internal error of the base op is converted
 * on first read, with number 4 becoming a timeout.
 */
using System;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using SolbeNix;

namespace SolbeNix
{
    public sealed class PlayerLoginBonusClientCmd : PlayerLoginBonusClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            // The id in p2 lets OnClientCmdReceived complete the matching LoginBonusRpcReq.
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PLayerLoginBonus.OnClientCmdReceived((Game.Play.LoginBonus.LoginBonusRpcCmd)p1, p2, p3, p4);
        }
    }
} // namespace

namespace Game.Play.LoginBonus
{
    /// <summary>
    /// LoginBonus Rpc 请求
    /// </summary>
    public class LoginBonusRpcReq : AsyncOpBase
    {
        // 异步操作超时的内部错误号
        private const int AsyncOpTimeoutNo = 4;

        private LoginBonusException _loginBonusException = null;

        public LoginBonusRpcReq(UInt64 id, float timeout)
            : base(id, timeout)
        {
        }

        protected override void OnExecute(params object[] args)
        {
            // Reads the command, int list and string list by position; the login bonus request
            // passes null for both lists.
            LoginBonusRpcCmd cmd = (LoginBonusRpcCmd)args[0];
            List<uint> intArgs = args[1] as List<uint>;
            List<string> strArgs = args[2] as List<string>;
            SendLoginBonusServerCmd(cmd, Id, intArgs, strArgs);
        }

        public LoginBonusException LoginBonusException
        {
            get
            {
                // Built lazily and cached, so repeated reads return the same object.
                if (_loginBonusException == null && InternalError != null)
                {
                    if (InternalError.No == AsyncOpTimeoutNo)
                        _loginBonusException = new LoginBonusException(LoginBonusExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                    else
                        _loginBonusException = new LoginBonusException(LoginBonusExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                }
                return _loginBonusException;
            }
        }

        public override ExceptionBase Error
        {
            get { return this.LoginBonusException; }
        }

        public void Done(LoginBonusException loginBonusException)
        {
            _loginBonusException = loginBonusException;
            base.Done(null);
        }

        public static LoginBonusException ToLoginBonusException(LoginBonusRpcErrno errno, params object[] args)
        {
            // Only Success yields null. CooldownNotOver gives the cooldown exception, and any
            // other errno becomes the argument of an unknown-error exception.
            switch (errno)
            {
                case LoginBonusRpcErrno.Success:
                    return null;
                case LoginBonusRpcErrno.CooldownNotOver:
                    return new LoginBonusException(LoginBonusExceptionNo.RPC_COOLDOWN_NOT_OVER);
                default:
                    return new LoginBonusException(LoginBonusExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendLoginBonusServerCmd(LoginBonusRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            // The command enum is sent as its uint value together with the op id, which the
            // server's reply carries back.
            ServerRpc.PlayerLoginBonusServerCmd((uint)cmd, id, intArgs, strArgs);
        }
    } // class
} // namespace
