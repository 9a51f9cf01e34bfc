/*
 * Shared enumerations and constants for build region and platform, asset bundle paths, character,
 * item and clothing ids, icon ids, rank icons and notice flags. Apart from the Flags enum
 * NoticeType and the format string in IconName, each is a plain table of fixed numbers.
 */
using UnityEngine;
using System;
using Game.Play;
using Game.Core.Common;

namespace Game.Common
{
	public enum BuildNationality
	{
		Taiwan = 1,
		Japan = 2
	}

	public enum BuildPlatform
	{
		/// <summary>
		/// The tens digit groups the store family, and the ones digit separates free and paid
		/// builds where both exist, as in 11 and 12.
		/// </summary>
		AndroidFree = 11,
		AndroidPay = 12,
		Mycard = 21,
		IosFree = 31,
		IosPay = 32,
	}

	public enum AssetBundlePathHead
	{
		Android = 1,
		Ios = 2,
	}

	public enum PartyEventType
	{
		MyCard,
		CreateRole
	}

//CharacterDesignTable.cs, CharBoard , CharSelect
    public enum CharacterIdDefine
	{
		/// <summary>
		/// Ids skip 13 to 16, so the values are not positions in a list.
		/// </summary>
		Ala = 1,
		Mio = 2,
		Noe = 3,
		Sui = 4,
		Ris = 5,
		Aka = 6,
		Ber = 7,
		Els = 8,
		Ran = 9,
		Mar = 10,
		Pai = 11,
		Cri = 12,
		Fio = 17,
		Ren = 18,
		Aya = 19,
		Miz = 20,
		Kai = 21,
		Bro = 22,
		Fat = 23,
		Jam = 24,
		Mir = 25,
		Sin = 26,
		Ann = 27,
		Rma = 28,
		Mia = 29,
		Ali = 30,
		Eri = 31,
		Gur = 32,
		May = 33,
	}

    //for sd_clothes.csv, SDClothesDesignTable
    public enum SDClothesIdDefine
    {
        MioDefaultClothe = 1,
    }

    public enum ClassIcon{
		Rest = 104,
		Outdoor =105,
		AM =106,
		PM  =107
	}
	
    /// <summary>
    /// The values are consecutive, so month m from 1 to 12 maps to 81 + m, as in March = 84.
    /// </summary>
    public enum MonthIcon
	{
		January = 82,
		February = 83,
		March = 84,
		April = 85,
		May = 86,
		June = 87,
		July = 88,
		August = 89,
		September = 90,
		October = 91,
		November = 92,
		December = 93
	}
	
	public enum SilverNumberIcon
	{
		/// <summary>
		/// The values are consecutive from 72, so digit d maps to 72 + d, as in number7 = 79.
		/// </summary>
		number0 = 72,
		number1 = 73,
		number2 = 74,
		number3 = 75,
		number4 = 76,
		number5 = 77,
		number6 = 78,
		number7 = 79,
		number8 = 80,
		number9 = 81,
	}

	public enum RankIcon
	{
		SS = 184,
		S = 185,
		A = 186,
		B = 187,
		C = 188,
		/// <summary>
		/// D falls outside the run of the other ranks, 184 to 188, so it cannot be computed from
		/// them.
		/// </summary>
		D = 196
	}

    /// <summary>
    /// Item_Id 各种道具（货币、能力上升物品、药剂、稱號、服装、戰鬥輔助物品等） }
    /// </summary>
    public enum ItemID
    {
        Gem = 1,//钻石
        Gold = 2,//金币

		RegretPill = 10100,	//追加課程券
		AdvancedSchedule = 10101,	//発表会券
		PremiumSchedule = 10102,	//会心発表会券
		/// <summary>
		/// Lesson tickets run consecutively from 10103 to 10112.
		/// </summary>
		LessonTicketSpear = 10103,	//槍修練券
		LessonTicketRiding = 10104,	//騎乗修練券
		LessonTicketFencing = 10105, //剣修練券
		LessonTicketArchery = 10106,	//弓修練券
		LessonTicketCombat = 10107,	//戦闘修練券
		LessonTicketCooking = 10108,	//料理修練券
		LessonTicketChess = 10109,	//ボドゲ修練券
		LessonTicketDancing = 10110,	//舞踏修練券
		LessonTicketMusic = 10111,	//音楽修練券
		LessonTicketManner = 10112,	//礼儀修練券

        BackpackExtend = 30029, //增加背包的道具
    }

    /// <summary>
    /// Item_Case 道具分类 { 1:Gem, 2:Gold, 201:授业券, 202:抽卡, 203:服装進化, 301:吸取做為餌料的经验卡, 302:做為素材主要為了進化的卡}
    /// </summary>
    public enum ItemCase
    {
        /// <summary>
        /// 装备：没有 case 栏的道具读作 0
        /// </summary>
        Equipment = 0,

        LessonTicket = 201,
        GachaTicket = 202,
        ClothesEvolve = 203,

        ExpCard = 301,
        EvolveCard = 302
    }

    public static class IconName
    {
        /// <summary>
        /// string.Format with this string and 7 gives "nbr_7".
        /// </summary>
        public const string Number = "nbr_{0}";
    }

    /// <summary>
    /// Power-of-two values combine: ItemChange | LevelChange is 5, and HasFlag tests one part.
    /// </summary>
    [Flags]
    public enum NoticeType
    {
        ItemChange = 1,
        AttrChange = 2,
        LevelChange = 4,
        RankChange = 8,
    }

    public enum QueryEntering
    {
        Normal = 1,
        Achievement = 3,
    }
}
