using Game.Core.WebApi;

namespace Game.Play.Acc
{
    /// <summary>
    /// 和账户模型相关错误编号
    /// </summary>
    public class AccExceptionNo : WebApiExceptionNo
    {
        /// <summary>
        /// 账户不存在
        /// </summary>
        public const int WEB_API_ACC_NOT_FOUND = 33;
        /// <summary>
        /// 兑换码不存在
        /// </summary>
        public const int WEB_API_ACC_OR_CODE_NOT_FOUND = 34;
        /// <summary>
        /// 帐号已经被封禁，不能创建或更新
        /// </summary>
        public const int WEB_API_ACC_BLOCKED = 35;

        /// <summary>
        /// 设备已经封禁，不能创建或更新
        /// </summary>
        public const int WEB_API_DUID_BLOCKED = 36;

    }
}
