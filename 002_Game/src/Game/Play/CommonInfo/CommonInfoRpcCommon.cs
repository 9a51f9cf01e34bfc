/*
 * Command and error codes for common-info RPCs.
 */
namespace Game.Play.CommonInfo
{
    public enum CommonInfoRpcCmd
    {
        //1：gameserver -> playerserver：角色信息（通关，成就等等）
        CommonInfoReq = 0X01,
        CommonInfoReply = 0X02,
        //2：gameserver -> playerserver：设置个⼈人信息（上次选择了谁，自己叫什么名字。。。
        SetNewCharacterReq = 0X03,
        /// <summary>
        /// Members without a value take the previous value plus one, so SetNewCharacterReply is
        /// 0x04 and EventHintReply is 0x0E.
        /// </summary>
        SetNewCharacterReply,
        //3：gameserver -> playerserver：记录信息（通关，成就等等）
        RecordDataReq = 0X05,
        RecordDataReply,
        //4：gameserver -> playerserver：羁绊信息（主角和sakura的羁绊值）
        RelationDataReq = 0X07,
        RelationDataReply,
        //5：gameserver -> playerserver：悔棋
        RevertToLastWeekReq = 0X09,
        RevertToLastWeekReply,
        //6：gameserver -> playerserver：成就信息
        AchievementInfoReq = 0X0B,
        AchievementInfoReply,
        //7: gameserver -> playerserver: 小闹钟
        EventHintReq = 0X0D,
        EventHintReply,
    }

    public enum CommonInfoRpcErrno
    {
        /// <summary>
        /// Revert errors 0x03 to 0x07 split a failed revert by cause: day, phase, item, gem or
        /// other.
        /// </summary>
        Success = 0X00,
        CheckCharIdIllegal = 0X01,
        CheckSdClothesIdIllegal = 0X02,
        RevertDayError = 0X03,
        RevertPhaseError = 0X04,
        RevertItemError = 0X05,
        RevertGemError = 0X06,
        RevertOtherError = 0X07,
        CooldownNotOver = 0xFF,
    }
}
