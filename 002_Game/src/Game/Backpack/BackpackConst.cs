using Game.Common;
using Game.Play.Currency;

namespace Game.Backpack
{
    /// <summary>
    /// 背包扩充的设定
    /// </summary>
    public static class ExtendDef
    {
        /// <summary>
        /// Max is the capacity ceiling; each expansion adds Num slots for CurrAmount gems.
        /// </summary>
        public const int Max = 200;
        public const int Num = 5;
        public const CurrencyType CurrType = CurrencyType.Gem;
        public const long CurrAmount = 15;
    }

    /// <summary>
    /// 道具稀有度
    /// </summary>
    public enum ItemRare
    {
        /// <summary>
        /// Higher values are rarer; P marks the plus grade of each letter.
        /// </summary>
        None = 0,
        N = 1,
        NP = 2,
        R = 3,
        RP = 4,
        SR = 5,
        SRP = 6,
    }

    /// <summary>
    /// 背包的道具种类
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// 货币
        /// </summary>
        Currency = 0,

        /// <summary>
        /// 药剂
        /// </summary>
        Potion = 2,

        /// <summary>
        /// 互動
        /// </summary>
        Interaction = 3,

        /// <summary>
        /// 事件
        /// </summary>
        Event = 4,

        /// <summary>
        /// 武器
        /// </summary>
        Weapon = 5,

        /// <summary>
        /// 甲冑
        /// </summary>
        Armor = 6,

        /// <summary>
        /// 裝飾
        /// </summary>
        Decoration = 7,

        /// <summary>
        /// 騎乘
        /// </summary>
        Mount = 8,

        /// <summary>
        /// 戰鬥輔助物品
        /// </summary>
        BattleAid = 9,
        
        /// <summary>
        /// 稱號
        /// </summary>
        Token = 10,
		
		/// <summary>
        /// 服装
        /// </summary>
        Clothes=100,
		
		/// <summary>
        /// 消耗品
        /// </summary>
        Consume = 101,

        STAMINA = 102,
        STAMINA_MAX = 103,
        AUDIOGRAPH_PIECE = 104,
    }

    /// <summary>
    /// 騎乘的种类
    /// </summary>
    public enum MountType
    {
        Power = 1,
        Endurance = 2,
        Agility = 3,
    }

    /// <summary>
    /// 背包的页签群组
    /// </summary>
    public static class ToggleGroup
    {
        /// <summary>
        /// Page-tab group IDs.
        /// </summary>
        public const int NAV = 1;
        public const int EQUIPMENT = 2;
        public const int ITEM = 3;
    }

    /// <summary>
    /// 背包的动画群组
    /// </summary>
    public enum TweenGroup
    {
        /// <summary>
        /// 不属于任何动画群组
        /// </summary>
        None = 0,
        Enter = 1,
        Exit = 2,
        TrashShake = 3,
        TrashProce = 4,
        TrashBtnToggle = 5,
        SkillInfo = 6,
    }
}
