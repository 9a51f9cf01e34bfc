/*
 * Client exception numbers for character card RPCs.
 */
namespace Game.Play.CharacterCards
{
    public static class CharCardsExcptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_UNKNOWN_ERROR = 18;
        /// <summary>
        /// Values 289 to 297 are each reply error from 0x01 to 0x09 plus 288, in the same order.
        /// For example, GoldNotEnough 0x03 lines up with GOLD_NOT_ENOUGH 291.
        /// </summary>
        public const int RPC_COOLDOWN_NOT_OVER = 288;
        public const int SLOT_IS_FULL = 289;           //卡牌栏已满
        public const int DESIGN_ERROR = 290;           //设计不能为空
        public const int GOLD_NOT_ENOUGH = 291;        //金币不足
        public const int UID_NOT_FIND = 292;           //卡牌uid不正确
        public const int GEM_NOT_ENOUGH = 293;         //宝石不足
        public const int MAX_SLOTS = 294;              //卡槽已达到上限
        public const int DONT_HAVE_CG = 295;           //服装没有所有权
        public const int SAVED = 296;                  //已经保存过
        public const int WITHDRAW_FAILURE = 297;       //提取失败
    }
}
