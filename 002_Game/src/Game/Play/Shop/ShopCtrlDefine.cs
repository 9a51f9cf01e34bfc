/*
 * Codes for shop panels, limits, buy and gacha results, events, exceptions, ids, list and reply
 * positions, and RPC commands.
 */
using System;

namespace Game.Play.Shop
{
    public enum Limited
    {
        /// <summary>
        /// Limits start at 1, so a default enum value of 0 matches no member.
        /// </summary>
        none = 1,
        week = 2,
        once_per_round = 3,
        once = 4
    }

    public enum PanelType
    {
        Mall = 1,
        Store = 2,
        Token = 3
    }

    public enum PickupType
    {
        One=1,
        Ten=2
    }

    public enum ShopBuyErrno
    {
        /// <summary>
        /// Members without values count 0 to 16 by position, Success to CanNotBuy; adding one in
        /// the middle shifts every later code, while NonItemInfo stays at 0x100, decimal 256.
        /// </summary>
        Success,
        NotInShopList,
        NotEnoughAmount,
        WrongPrice,
        WrongCurrencyType,
        NotEnoughMoney,
        NotOpen,
        ListExpired,
        WrongShopId,
        BackpackOverflow,
        AddItemError,
        InLimitList,
        DecMoneyError,
        NotEnoughToken,
        NotTokenId,
        DecTokenError,
        CanNotBuy,
        NonItemInfo = 0x100
    }

    public static class ShopEventType
    {
        /// <summary>
        /// No constant has the value 4.
        /// </summary>
        public const int SET_LIST_COMPLETE = 1;
        public const int BUY_REPLY = 2;
        public const int GACHA_REPLY = 3;
        public const int CLOSE_GACHA = 5;
        public const int RESTART_GACHA =6;
        public const int SKIP_GACHA =7;
    }

    public static class ShopExceptionNo
    {
        //Shop RPC exceptions
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;

        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;

    }

    public enum ShopGachaErrno
    {
        /// <summary>
        /// These codes differ from ShopBuyErrno for similar names: NotEnoughMoney is 2 here and 5
        /// there.
        /// </summary>
        Success = 0,
        NotEnable = 1,
        NotEnoughMoney = 2,
        WrongPickupType = 3,
        BackpackOverflow = 4,
        ItemError = 5,
        DecMoneyError = 6,
    }

    public enum ShopId
    {
        /// <summary>
        /// Shop ids run 1 to 8 without gaps.
        /// </summary>
        Global = 1,
        Map = 2,
        Gift = 3,
        Clothes = 4,
        Activity = 5,
        Relationship = 6,
        Vip = 7,
        Random = 8,
    }

    public enum ShopListDataIdx
    {
        /// <summary>
        /// Positions in a list entry: the id at 0 and the amount at 1.
        /// </summary>
        idxID = 0,
        idxAmount = 1
    }

    /// <summary>
    /// Positions in a buy or gacha reply. Integer 0 is the ShopRpcErrno, so the shop errno is integer 1
    /// and the ids follow in request order; REWARD indexes the string arguments.
    /// </summary>
    public enum ShopReadIndex
    {
        REWARD = 0,
        ERROR_ID = 1,
        SHOP_ID = 2,
        PRODUCT_ID = 3,
        AMOUNT = 4
    }

    public enum ShopRpcCmd
    {
        /// <summary>
        /// Each reply is its request plus 1.
        /// </summary>
        OpenReq = 1,
        OpenReply = 2,
        BuyReq = 3,
        BuyRply = 4,
        GachaReq = 5,
        GachaRply = 6,
    }

    public enum ShopRpcErrno
    {
        Success = 0x00,
        BuyError = 0x01,
        CooldownNotOver = 0xFF
    }
}
