/*
 * Turns account error numbers into English messages. The four numbers defined in AccExceptionNo
 * get their own text. Every other number, including the 16 and 19 raised by the account requests,
 * falls through to the WebApiException base message.
 */
namespace Game.Play.Acc
{
    /// <summary>
    /// 账户相关错误异常
    /// </summary>
    public sealed class AccException : Core.WebApi.WebApiException
    {
        public AccException(int no, params object[] args) : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case AccExceptionNo.WEB_API_ACC_NOT_FOUND:
                    return "Account not found";

                case AccExceptionNo.WEB_API_ACC_OR_CODE_NOT_FOUND:
                    return "Account or redeem code not found";

                case AccExceptionNo.WEB_API_ACC_BLOCKED:
                    return "The given account has been blocked for account redemption";

                case AccExceptionNo.WEB_API_DUID_BLOCKED:
                    return "The given device UID has been blocked for account redemption";

                default:
                    return base.ToMessage(no, args);
            }
        }
    }
}
