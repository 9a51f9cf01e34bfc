/*
 * Client exception numbers for login bonus calls, and event id 1 for receiving a bonus.
 */
namespace Game.Play.LoginBonus
{
    public static class LoginBonusExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }

    public static class LoginBonusEventType
    {
        public const int RECEIVE_LOGIN_BONUS = 1;     //收到登录奖励
    }
}
