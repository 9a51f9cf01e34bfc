/*
 * Login bonus request 1 and reply 2, with success and cooldown errors.
 */
namespace Game.Play.LoginBonus
{
    public enum LoginBonusRpcCmd
    {
        //资源领取请求
        LoginBonusReq = 1,
        //资源领取回应
        LoginBonusRply = 2,
    }

    public enum LoginBonusRpcErrno
    {
        Success, //成功
        CooldownNotOver = 0xFF, //错误码 - 冷却事件未到
    }
}
