/*
 * Commands, reply errors and saved-card types for character card RPCs.
 */
namespace Game.Play.CharacterCards
{
    //CharCards中的协议号
    public enum CharCardsRpcCmd
    {
        /// <summary>
        /// Each request has an odd value and its reply the next even value, for example
        /// ExpandSlotReq 0x03 and ExpandSlotReply 0x04.
        /// </summary>
        SaveCharReq = 0x01,                 //保存卡牌请求
        SaveCharReply = 0x02,               //保存卡牌回应
        ExpandSlotReq = 0x03,               //扩充卡牌槽数量请求
        ExpandSlotReply = 0x04,             //扩充卡牌槽数量回应
        DeleteCardReq = 0x05,               //竞技场删除卡牌请求
        DeleteCardReply = 0x06,             //竞技场删除卡牌回应
        GetCardsDataReq = 0x07,             //获取卡牌面板数据请求（gem和cards的数量）
        GetCardsDataReply = 0x08,           //获取卡牌面板数据回应
    }
    /// <summary>
    /// Errors 0x00 to 0x09 have no gaps, and cooldown sits apart at 0xFF.
    /// </summary>
    public enum CharCardsRpcErrno
    {
        Success = 0x00,                 //成功
        CardsSlotsIsFull = 0x01,        //卡牌栏已满
        DesignError = 0x02,             //设计不能为空
        GoldNotEnough = 0x03,           //金币不足
        UidNotFind = 0x04,              //卡牌uid不正确
        GemNotEnoughToExpand = 0x05,    //宝石不足
        MaxSlots = 0x06,                //卡槽已达到上限
        DontHaveCgOwnership = 0x07,     //服装没有所有权
        Saved = 0x08,                   //已经保存过
        WithdrawFailure = 0x09,         //提取失败
        CooldownNotOver = 0xFF,         //错误码：冷却事件未到
    }
    /// <summary>
    /// Values are distinct powers of two (1, 2 and 4), so OR-ing them stays unambiguous: Raw |
    /// Clothes gives 5.
    /// </summary>
    public enum SaveCardType
    {
        Raw = 1,                        //普通卡
        Equipment = 2,                  //装备卡
        Clothes = 4,                    //服装卡
    }
}
