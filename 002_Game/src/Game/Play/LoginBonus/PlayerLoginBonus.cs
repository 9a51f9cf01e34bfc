/*
 * Tracks the player's login bonus. SendLoginBonusReq marks the bonus as requested and sends the
 * request. The server reply, routed into OnClientCmdReceived, stores the bonus group and login
 * streak, raises RECEIVE_LOGIN_BONUS and finally completes the pending async op. Failed replies
 * change no state and only complete the op with an exception.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Async;
using Game.Form.Table;
using Game.Scene.Global;

namespace Game.Play.LoginBonus
{
    /// <summary>
    /// 登陆奖励；
    /// </summary>
    public sealed class PlayerLoginBonus
    {
        public EventDispatcher<LoginBonusEvent> Event = new EventDispatcher<LoginBonusEvent>();

        /// <summary>
        /// Set to true when the login bonus is requested; nothing in this class clears it.
        /// </summary>
        public bool required = false;
        public bool hasBonus = false;

        // 登录奖励组id
        private int _groupId;
        public int GroupId
        {
            get{return _groupId;}
        }

        // 登录天数
        private int _streak;
        public int Streak
        {
            get { return _streak; }
        }

        /// <summary>
        /// 登陆奖励设置
        /// </summary>
        void SetLoginBonus(List<uint> intArgs)
        {
            // In the reply, index 1 is a bonus flag (1 means a bonus is available), index 2 is the
            // group id and index 3 is the streak.
            _groupId = (int)intArgs[2];
            _streak = (int)intArgs[3];
            // Both branches raise the same event; only a flag of 1 also sets hasBonus. hasBonus is
            // not reset to false when a later reply has no bonus.
            if (intArgs[1] == 1)
            {
                hasBonus = true;
                Event.Dispatch(LoginBonusEventType.RECEIVE_LOGIN_BONUS, new LoginBonusEvent());
            }
            else
            {
                Event.Dispatch(LoginBonusEventType.RECEIVE_LOGIN_BONUS, new LoginBonusEvent());
            }
            SceneGlobal.Instance.ShowAchievementHint();
        }

        /// <summary>
        /// 发送登陆奖励
        /// </summary>
        public LoginBonusRpcReq SendLoginBonusReq()
        {
            required = true;
            var req = SendServerReq(LoginBonusRpcCmd.LoginBonusReq, null, null);
            return req;
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        public LoginBonusRpcReq SendServerReq(LoginBonusRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            // Creates a managed op with a 7-second timeout and sends the command only if the op
            // reports no error at creation; the op is returned either way.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<LoginBonusRpcReq>(7f);
            if (req.Error == null)
                req.Execute(cmd, intArgs, strArgs);
            return req;
        }

        #region RPC Callback
        public void OnClientCmdReceived(LoginBonusRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            var errno = (LoginBonusRpcErrno)intArgs[0];
            if(errno == LoginBonusRpcErrno.Success)
            {
                switch(cmd)
                {
                    case LoginBonusRpcCmd.LoginBonusRply:
                        SetLoginBonus(intArgs);
                        break; 
                }
            }
            // 处理回调
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<LoginBonusRpcReq>(id);
                // Success completes the op without an exception, CooldownNotOver with a cooldown
                // exception, and any other errno with an unknown-error exception.
                req.Done(LoginBonusRpcReq.ToLoginBonusException(errno));
            }
        }


        #endregion
    } // class
} // namespace
