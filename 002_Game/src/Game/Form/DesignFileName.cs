using Game.Core.Common;
using Game.Form.Table;

namespace Game.Form {

    /// <summary>
    /// 遊戲設計表檔名定義
    /// </summary>
    public static class DesignFileName {
        //-------------------------------------------------------
        // 需要解析的遊戲數值表
        //-------------------------------------------------------

		/// <summary>
        /// 成就設計表
        /// </summary>
        [GameDesignTable(typeof(AchievementDesignTable))]
        public const string DESIGN_ACHIEVEMENT = "achievement";

        /// <summary>
        /// 相簿設計表
        /// </summary>
        [GameDesignTable(typeof(AlbumDesignTable))]
        public const string DESIGN_ALBUM = "album";

        /// <summary>
        /// 支援對話設計表
        /// </summary>
        [GameDesignTable(typeof(AssistDialogueDesignTable))]
        public const string DESIGN_ASSIST_DIALOGUE = "assist_dialogue";

        /// <summary>
        /// 突破解鎖設計表
        /// </summary>
        [GameDesignTable(typeof(AttupDesignTable))]
        public const string DESIGN_ATTUP = "attup";

        /// <summary>
        /// 角色AVG演出設計表
        /// </summary>
        [GameDesignTable(typeof(AvgPresentDesignTable))]
        public const string DESIGN_AVG_PRESENT = "avg_present";

        /// <summary>
        /// 戰鬥背景設計表
        /// </summary>
        [GameDesignTable(typeof(BackgroundDesignTable))]
        public const string DESIGN_BACKGROUND = "background";

        /// <summary>
        /// 戰鬥勝敗設計表
        /// </summary>
        [GameDesignTable(typeof(BattleVictoryDesignTable))]
        public const string DESIGN_BATTLE_VICTORY = "battle_victory";

        /// <summary>
        /// 戰鬥表情設計表
        /// </summary>
        [GameDesignTable(typeof(BattleExpressionDesignTable))]
        public const string DESIGN_BATTLE_EXPRESSION = "battle_expression";

        /// <summary>
        /// 背景音樂設計表
        /// </summary>
        [GameDesignTable(typeof(BgmDesignTable))]
        public const string DESIGN_BGM = "bgm";
        /// <summary>
        /// 黑名單設計表
        /// </summary>
        [GameDesignTable(typeof(BlacklistDesignTable))]
        public const string DESIGN_BLACKLIST = "blacklist";

        /// <summary>
        /// 角色設計表
        /// </summary>
        [GameDesignTable(typeof(CharacterDesignTable))]
        public const string DESIGN_CHARACTER = "character";

        /// <summary>
        /// 角色選擇畫面設計表
        /// </summary>
        [GameDesignTable(typeof(CharSelectDesignTable))]
        public const string DESIGN_CHARSELECT = "chaselect";

        /// <summary>
        /// 服裝設計表
        /// </summary>
        [GameDesignTable(typeof(ClothDesignTable))]
        public const string DESIGN_CLOTH = "cloth";

        /// <summary>
        /// 戰鬥場景設計表
        /// </summary>
        [GameDesignTable(typeof(CombatSceneDesignTable))]
        public const string DESIGN_COMBAT_SCENE = "combat_scene";

		/// <summary>
        /// 交易所設計表
        /// </summary>
        [GameDesignTable(typeof(CommercialDesignTable))]
        public const string DESIGN_COMMERCIAL = "commercial";

        /// <summary>
        /// 約會場景設計表
        /// </summary>
        [GameDesignTable(typeof(DateDesignTable))]
        public const string DESIGN_DATE = "date";

        /// <summary>
        /// 對話設計表
        /// </summary>
        [GameDesignTable(typeof(DialogueDesignTable))]
        public const string DESIGN_DIALOGUE = "dialogue";

        /// <summary>
        /// 掉寶設計表
        /// </summary>
        [GameDesignTable(typeof(DropItemDesignTable))]
        public const string DESIGN_DROP = "drop";

        /// <summary>
        /// 教育場景設計表
        /// </summary>
        [GameDesignTable(typeof(EduSceneDesignTable))]
        public const string DESIGN_EDUSCENE = "eduscene";

        /// <summary>
        /// 敵人設計表
        /// </summary>
        [GameDesignTable(typeof(EnemyDesignTable))]
        public const string DESIGN_ENEMY = "enemy";

        /// <summary>
        /// 事件設計表
        /// </summary>
        [GameDesignTable(typeof(EventDesignTable))]
        public const string DESIGN_EVENT = "event";

        /// <summary>
        /// 事件提示設計表
        /// </summary>
        [GameDesignTable(typeof(EventHintDesignTable))]
        public const string DESIGN_EVENT_HINT = "event_hint";

        /// <summary>
        /// 角色表情設計表
        /// </summary>
        [GameDesignTable(typeof(ExpressionDesignTable))]
        public const string DESIGN_EXPRESSION = "expression";

		/// <summary>
        /// 劇終字卡設計表
        /// </summary>
        [GameDesignTable(typeof(FinaleTittleDesignTable))]
        public const string DESIGN_FINALE_TITTLE = "finale_tittle";

        /// <summary>
        /// H小遊戲設計表
        /// </summary>
        [GameDesignTable(typeof(HInterActiveDesignTable))]
        public const string DESIGN_HOME_INTERACTIVE = "home_interactive";
       
       /// <summary>
        /// 互動任務加成設計表
        /// </summary>
        [GameDesignTable(typeof(IABonusDesignTable))]
        public const string DESIGN_IA_BONUS = "ia_bonus";

		/// <summary>
        /// H遊戲攝影機設計表
        /// </summary>
        [GameDesignTable(typeof(IACameraDesignTable))]
        public const string DESIGN_IA_CAMERA = "ia_camera";

        /// <summary>
        /// H遊戲操作設計表
        /// </summary>
        [GameDesignTable(typeof(IATargetDesignTable))]
        public const string DESIGN_IA_TARGET = "ia_target";

        /// <summary>
        /// 互動介面接觸部位設計表
        /// </summary>
        [GameDesignTable(typeof(IATouchDesignTable))]
        public const string DESIGN_IA_TOUCH = "ia_touch";

		/// <summary>
        /// 圖示設計表初始化設計表
        /// </summary>
        [GameDesignTable(typeof(IconDesignTable))]
        public const string DESIGN_ICON = "icon";

        /// <summary>
        /// 道具設計表
        /// </summary>
        [GameDesignTable(typeof(ItemDesignTable))]
        public const string DESIGN_ITEM = "item";

        /// <summary>
        /// 道具戰鬥支援設計表
        /// </summary>
        [GameDesignTable(typeof(ItemBattleAidDesignTable))]
        public const string DESIGN_ITEM_BATTLEAID = "assist";

        /// <summary>
        /// 教育設計表
        /// </summary>
        [GameDesignTable(typeof(LessonDesignTable))]
        public const string DESIGN_LESSON = "lesson";

        /// <summary>
        /// 關卡設計表
        /// </summary>
        [GameDesignTable(typeof(LevelDesignTable))]
        public const string DESIGN_LEVEL = "level";

        /// <summary>
        /// 載入提示設計表
        /// </summary>
        [GameDesignTable(typeof(LoadingTipsDesignTable))]
        public const string DESIGN_LOADING_TIPS = "loading_tips";

        /// <summary>
        /// 登入禮物設計表
        /// </summary>
        [GameDesignTable(typeof(LoginBonusDesignTable))]
        public const string DESIGN_LOGIN_BONUS = "login_group";

        /// <summary>
        /// 地圖設計表
        /// </summary>
        [GameDesignTable(typeof(MapDesignTable))]
        public const string DESIGN_MAP = "map";

        /// <summary>
        /// 信件設計表
        /// </summary>
        [GameDesignTable(typeof(MailDesignTable))]
        public const string DESIGN_MAIL = "mail";

		/// <summary>
        /// 商城設計表
        /// </summary>
        [GameDesignTable(typeof(MallDesignTable))]
        public const string DESIGN_MALL = "mall";

        /// <summary>
        /// 任務設計表
        /// </summary>
        [GameDesignTable(typeof(MissionDesignTable))]
        public const string DESIGN_MISSION = "mission";

		/// <summary>
        /// 推播設計表
        /// </summary>
        [GameDesignTable(typeof(PushNotificationDesignTable))]
        public const string DESIGN_PUSH_NOTIFICATION = "push_notification";

		/// <summary>
        /// 段位設計表
        /// </summary>
        [GameDesignTable(typeof(RankDesignTable))]
        public const string DESIGN_RANK = "rank";

        /// <summary>
        /// 修煉能力設計表
        /// </summary>
        [GameDesignTable(typeof(RefineAbilityDesignTable))]
        public const string DESIGN_REFINE_ABILITY = "refine_ability";
        
        /// <summary>
        /// 修煉其他設計表
        /// </summary>
        [GameDesignTable(typeof(RefineOtherDesignTable))]
        public const string DESIGN_REFINEOTHER = "refineother";

		/// <summary>
		/// 場景BGM設計表
		/// </summary>
		[GameDesignTable(typeof(SceneBgmDesignTable))]
		public const string DESIGN_SCENE_BGM = "scene_bgm";

		/// <summary>
		/// 行程設計表
		/// </summary>
		[GameDesignTable(typeof(ScheduleDesignTable))]
		public const string DESIGN_SCHEDULE = "schedule";
		
		/// <summary>
		/// 音效設計表
		/// </summary>
		[GameDesignTable(typeof(SfxDesignTable))]
		public const string DESIGN_SFX = "sfx";

        /// <summary>
        /// 商店設計表
        /// </summary>
        [GameDesignTable(typeof(ShopDesignTable))]
        public const string DESIGN_SHOP = "shop";

		/// <summary>
		/// 技能設計表
		/// </summary>
		[GameDesignTable(typeof(SkillDesignTable))]
		public const string DESIGN_SKILL = "skill";

		/// <summary>
		/// 特殊加權設計表
		/// </summary>
		[GameDesignTable(typeof(SpecialBonusDesignTable))]
		public const string DESIGN_SPECIAL_BONUS = "special_bonus";

		/// <summary>
        /// 劇本設計表
        /// </summary>
        [GameDesignTable(typeof(StoryboardDesignTable))]
        public const string DESIGN_STORYBOARD = "storyboard";

        /// <summary>
        /// 系統訊息設計表
        /// </summary>
        [GameDesignTable(typeof(SysMsgDesignTable))]
        public const string DESIGN_SYSMSG = "sysmsg";

        /// <summary>
        /// 系統消費設計表
        /// </summary>
        [GameDesignTable(typeof(SystemCostDesignTable))]
        public const string DESIGN_SYSTEM_COST = "system_cost";
        
        /// <summary>
        /// 代幣獎勵設計表
        /// </summary>
        [GameDesignTable(typeof(TokenAchievementDesignTable))]
        public const string DESIGN_TOKEN_ACHIEVEMENT = "token_achievement";
        
        /// <summary>
        /// 代幣兌換設計表
        /// </summary>
        [GameDesignTable(typeof(TokenExchangeDesignTable))]
        public const string DESIGN_TOKEN_EXCHANGE = "token_exchange";

        /// <summary>
        /// 數值設計表
        /// </summary>
        [GameDesignTable(typeof(ValueDesignTable))]
        public const string DESIGN_VALUE = "value";

		/// <summary>
        /// 主人升等設計表
        /// </summary>
        [GameDesignTable(typeof(VipDesignTable))]
        public const string DESIGN_VIP = "vip";

        /// <summary>
        /// 角色台詞設計表
        /// </summary>
        [GameDesignTable(typeof(VoiceDesignTable))]
        public const string DESIGN_VOICE = "voice";
    }

}
