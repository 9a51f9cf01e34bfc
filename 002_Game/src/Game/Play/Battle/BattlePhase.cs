/*
 * Battle commands and reply errors. StatusVerifyReq 0x01 pairs with StatusVerifyRply 0x02,
 * AssistSelectedReq 0x11 pairs with AssistSelectedRply 0x12, and GMStart stands alone.
 */
namespace Game.Play.Battle
{
    public enum BattleRpcCmd
    {
        StatusVerifyReq = 0x01,
        StatusVerifyRply = 0x02,
        AssistSelectedReq = 0x11,
        AssistSelectedRply = 0x12,
        GMStart = 0x21,
    }

    public enum BattleRpcErrno
    {
        Success,
        ProgressError,
        EnemyError,
        AssistError,
        ModeError,
        UnknownRpcCmd = 0x91,
        CooldownNotOver = 0xff,
    }
}
