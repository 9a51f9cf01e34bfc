/*
 * Energy commands and reply errors. NotifyChanged, at 16, has no paired request value.
 */
namespace Game.Play.Energy
{
    public enum EnergyRpcCmd
    {
        RefreshRequest = 1,    //体力刷新请求
        RefreshReply = 2,      //体力刷新回应
        NotifyChanged = 16,    //体力已变更通知
    }

    public enum EnergyRpcErrno
    {
        Success,
        CooldownNotOver = 0xFF, //错误码 - 冷却事件未到
    }
}
