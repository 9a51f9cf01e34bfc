/*
 * Holds the player's account identity and starts the account web requests. Acc lives only in
 * memory, Auid is read and written straight through ClientPrefs.LoginAuid on every access, and
 * Duid comes from Unity's device identifier. Each Ask or Submit method creates a managed request
 * through AsyncOpManager with timeout 7f. It runs the request with its arguments only if creation
 * reported no error, and returns it so the caller can follow the outcome.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Game.Core.Async;
using Game.Core.Common;
using Game.Conf;

namespace Game.Play.Acc
{
    /// <summary>
    /// 玩家账号模型
    /// </summary>
    public sealed class PlayerAcc
    {
        public PlayerAcc()
        {
            this.Acc = string.Empty;
        }

        /// <summary>
        /// 用户帐号
        /// </summary>
        public string Acc
        {
            get;
            set;
        }

        /// <summary>
        /// 用户账户ID
        /// </summary>
        public string Auid
        {
            get
            {
                // Nothing is cached in this class; each get and set goes to ClientPrefs.
                return ClientPrefs.LoginAuid;
            }

            set
            {
                ClientPrefs.LoginAuid = value;
            }
        }

        /// <summary>
        /// 设备全局ID
        /// </summary>
        public string Duid
        {
            get
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// 请求创建一个新账户
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="duid"></param>
        public AskLoginAccRequest AskLoginAcc(int sid, string duid)
        {
            AskLoginAccRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AskLoginAccRequest>(7f);
            // When creation already set Error, the request comes back unsent with that Error, so
            // the caller sees the failure on the same object it would read results from.
            if (request.Error == null)
            {
                // Arguments go in the order AskLoginAccRequest.OnExecute reads them: sid first as
                // an int, then duid.
                request.Execute(sid, duid);
            }

            return request;
        }

        /// <summary>
        /// 请求账户对应的验证令牌
        /// </summary>
        /// <param name="sid">服务器ID</param>
        /// <param name="auid">账户ID</param>
        /// <param name="duid">设备UID</param>
        public AskLoginTokenRequest AskLoginToken(int sid, string auid, string duid)
        {
            AskLoginTokenRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AskLoginTokenRequest>(7f);
            if (request.Error == null)
            {
                // The order sid, auid, duid must match the indices that
                // AskLoginTokenRequest.OnExecute reads.
                request.Execute(sid, auid, duid);
            }

            return request;
        }


        /// <summary>
        /// 请求账户兑换码
        /// </summary>
        public AskRedeemCodeRequest AskRedeemCode(string auid, string duid)
        {
            AskRedeemCodeRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AskRedeemCodeRequest>(7f);
            if (request.Error == null)
            {
                request.Execute(auid, duid);
            }

            return request;
        }

        /// <summary>
        /// 请求当前账户兑换码状态
        /// </summary>
        /// <param name="auid"></param>
        /// <param name="duid"></param>
        /// <returns></returns>
        public AskRedeemCodeStatusRequest AskRedeemCodeStatus(string auid, string duid)
        {
            AskRedeemCodeStatusRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AskRedeemCodeStatusRequest>(7f);
            if (request.Error == null)
            {
                request.Execute(auid, duid);
            }

            return request;
        }

        /// <summary>
        /// 发送兑换请求
        /// </summary>
        /// <param name="acc">以前账户的账户名</param>
        /// <param name="code">当前账户的兑换码</param>
        /// <param name="duid">当前设备UID</param>
        public SubmitRedeemCodeRequest SubmitRedeemCode(string acc, string code, string duid)
        {
            SubmitRedeemCodeRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<SubmitRedeemCodeRequest>(7f);
            if (request.Error == null)
            {
                // The order is acc, code, duid. SubmitRedeemCodeRequest.OnExecute reads them by
                // position, so swapping two strings would compile but fill the wrong JSON fields.
                request.Execute(acc, code, duid);
            }

            return request;
        }
    }
}
