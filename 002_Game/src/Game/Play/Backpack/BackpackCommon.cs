/*
 * Shared constants for backpack data. They cover which backpack a request targets, the string keys
 * of fields in a backpack RPC payload, the positions of fields inside one item record, and the
 * client exception numbers for backpack calls.
 */
namespace Game.Play.Backpack
{
    //背包类型
    public enum BackpackType
    {
        Equipment = 0x01,   //装备
        BattleAid = 0x02,   //战斗道具
        ElseItem = 0x03,    //其他道具
    }

    //各个字段的含义
    public static class RpcDataPatter
    {
        public const string Capacity = "1";
        public const string Count = "2";
        public const string ItemList = "3";
        public const string CarriesList = "4";
        public const string AddItems = "11";
        public const string BackpackExtend = "20";
    }

    //道具数据的字段
    public enum RpcItemPattern
    {
        /// <summary>
        /// Values are zero-based positions in one item record, from sid at 0 to isCarry at 9, so a
        /// record has ten fields in this order.
        /// </summary>
        sid = 0,
        iid = 1,
        amount = 2,
        newest = 3,
        level = 4,
        maxLevel = 5,
        exp = 6,
        evolve = 7,
        locked = 8,
        isCarry = 9,
    }

    public static class BackpackRpcExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_DECODE_ERROR = 34;
        public const int RPC_REFINE_INVALIDE_FEEDS = 35;
    }
}
