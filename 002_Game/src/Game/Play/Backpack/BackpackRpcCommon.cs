/*
 * Command and reply-error codes for backpack RPC messages.
 */
namespace Game.Play.Backpack
{
    public enum BackpackRpcCmd
    {
        /// <summary>
        /// Each request is paired with a reply one value higher, for example EquipmentLockReq 0x13
        /// with EquipmentLockRply 0x14 and RefineRollbackReq 0x63 with RefineRollbackRply 0x64.
        /// BackpackChange 0x91 and BackpackExtended 0x92 have no paired request.
        /// </summary>
        EquipmentLockReq = 0x13,
        EquipmentLockRply = 0x14,
        EquipmentCarryReq = 0x15,
        EquipmentCarryRply = 0x16,
        EquipmentTrashReq = 0x17,
        EquipmentTrashRply = 0x18,
        BattleAidCarryReq = 0x25,
        BattleAidCarryRply = 0x26,
        BackpackExtendReq = 0x41,
        BackpackExtendRply = 0x42,
        BackpackReq = 0x51,
        BackpackRply = 0x52,
        RefineReq = 0x61,
        RefineRply = 0x62,
        RefineRollbackReq = 0x63,
        RefineRollbackRply = 0x64,
        ClearNewReq = 0x71,
        ClearNewRply = 0x72,
        BackpackChange = 0x91,
        BackpackExtended = 0x92,
    }

    /// <summary>
    /// Item and slot errors run 10 to 33, currency errors take 200 and 201, stash failure is 500,
    /// and cooldown is 0xff (255).
    /// </summary>
    public enum BackpackRpcError
    {
        Success,
        UnknowBpType = 10,
        UnknowItem = 11,
        UnknowSlot = 12,
        NoMoreExtendSlot = 19,
        InvalidCarry = 21,
        NoEnoughItem = 23,
        RefineFault = 32,
        RefineInvalidFeeds = 33,
        CurrNotEnough = 200,
        CurrWithdrawFault = 201,
        CooldownNotOver = 0xff,
        StashError = 500,
    }
}
