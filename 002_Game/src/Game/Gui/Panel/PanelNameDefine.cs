namespace Game.Gui.Panel {
    /// <summary>
    /// 面板名稱定義
    /// </summary>
    public static class PanelNameDefine {

        /// <summary>
        /// 成就
        /// </summary>
        public const string PANEL_ACHIEVEMENT = "panel_achievement";

        /// <summary>
        /// 相簿
        /// </summary>
        public const string PANEL_ALBUM = "panel_album";

        /// <summary>
        /// 對話
        /// </summary>
        public const string PANEL_AVG = "panel_avg";

		/// <summary>
		/// 寶物庫
		/// </summary>
		public const string PANEL_BACKPACK = "panel_backpack";

        /// <summary>
        /// 戰鬥支援
        /// </summary>
        public const string PANEL_BACKPACK_BATTLEAID = "panel_backpack_sub_battleaid";

        /// <summary>
        /// 服裝
        /// </summary>
        public const string PANEL_BACKPACK_EQUIPMENT = "panel_backpack_sub_equipment";

        /// <summary>
        /// 道具
        /// </summary>
        public const string PANEL_BACKPACK_ITEM = "panel_backpack_sub_item";

        /// <summary>
        /// 戰鬥
        /// </summary>
        public const string PANEL_BATTLE = "panel_battle";

        /// <summary>
        /// 课金
        /// </summary>
        public const string PANEL_BILLING = "panel_billing";

        /// <summary>
        /// 拍照
        /// </summary>
        public const string PANEL_CAMERA = "panel_camera";

		/// <summary>
		/// 角色資訊面板名稱
		/// </summary>
		public const string PANEL_CHAR_INFO = "panel_charinfo";

		/// <summary>
        /// 角色卡片
        /// </summary>
        public const string PANEL_CHAR_CARDS = "panel_char_cards";

		/// <summary>
        /// 角色卡詳細內容
        /// </summary>
        public const string PANEL_CHAR_CARD_INFO = "panel_char_card_info";

        /// <summary>
        /// 角色卡片選擇
        /// </summary>
        public const string PANEL_CHAR_SELECT_CARDS = "panel_char_select_cards";
        
        /// <summary>
        /// 聊天室
        /// </summary>
        public const string PANEL_CHATROOM = "panel_chatroom";

		/// <summary>
        /// 角色卡片數值選擇
        /// </summary>
        public const string PANEL_CARDS_VALUE_SELECTS = "panel_cards_value_selects";

        /// <summary>
        /// 角色選擇
        /// </summary>
        public const string PANEL_CHAR_SELECT = "panel_charselect_new";

        /// <summary>
        /// 城市地圖
        /// </summary>
        public const string PANEL_CITYMAP = "panel_citymap";

        /// <summary>
        /// 突破
        /// </summary>
        public const string PANEL_CLOTHES_LV_UP = "panel_breakthrough";

		/// <summary>
        /// 競爭者出現場景
        /// </summary>
        public const string PANEL_COMPETITION = "panel_competition";
        
        /// <summary>
        /// 交易所
        /// </summary>
        public const string PANEL_COMMERCIAL = "panel_commercial";        

		/// <summary>
        /// 卡片連接網路畫面
        /// </summary>
        public const string PANEL_CONNECTING = "panel_connecting";
        //-------------------------------------------------------
		/// <summary>
        /// 更衣室 - 橫式
        /// </summary>
        public const string PANEL_DRESSING_ROOM_LANDSCAPE = "panel_dressing_room_1";
		/// <summary>
        /// 更衣室 - 直式
        /// </summary>
        public const string PANEL_DRESSING_ROOM_PORTRAIT = "panel_dressing_room_2";
        

        /// <summary>
        /// 教育
        /// </summary>
        public const string PANEL_EDU = "panel_education";

        /// <summary>
        /// 劇終畫面
        /// </summary>
        public const string PANEL_ENDING = "panel_ending";

        /// <summary>
        /// 友好度
        /// </summary>
        public const string PANEL_FRIEND = "panel_friend";

        /// <summary>
        /// 玩家資訊
        /// </summary>
        public const string PANEL_FRIEND_INFO = "panel_friendinfo";

        /// <summary>
        /// 抽獎
        /// </summary>
        public const string PANEL_GACHA = "panel_gacha";

        /// <summary>
        /// 說明
        /// </summary>
        public const string PANEL_HELP = "panel_help";

        /// <summary>
        /// 互動任務
        /// </summary>
        public const string PANEL_INTERACTION = "panel_interaction";

        /// <summary>
        /// 兼職
        /// </summary>
        public const string PANEL_JOB = "panel_job";

        /// <summary>
        /// 登入
        /// </summary>
        public const string PANEL_LOGIN = "panel_login";

		/// <summary>
		/// 登入禮物
		/// </summary>
		public const string PANEL_LOGIN_BONUS = "panel_login_bonus";

		/// <summary>
        /// 開始選單
        /// </summary>
        public const string PANEL_MAIN = "panel_main";

        /// <summary>
        /// 信箱
        /// </summary>
        public const string PANEL_MAILBOX = "panel_mail";

        /// <summary>
		/// 商城
		/// </summary>
        public const string PANEL_MALL = "panel_mall";

        /// <summary>
        /// 地圖介面
        /// </summary>
        public const string PANEL_MAPUI = "panel_mapui";

        /// <summary>
        /// 為公主命名
        /// </summary>
        public const string PANEL_NAMING = "panel_naming";

        /// <summary>
        /// 紀念物
        /// </summary>
        public const string PANEL_POKE = "panel_poke";

		/// <summary>
        /// 兌換
        /// </summary>
        public const string PANEL_REDEEM = "panel_redeem";

		/// <summary>
        /// 禮物碼
        /// </summary>
        public const string PANEL_REDEEM_CODE = "panel_redeem_code";
        
        /// <summary>
        /// 修煉
        /// </summary>
        public const string PANEL_REFINE = "panel_refine";

		/// <summary>
        /// 行程
        /// </summary>
        public const string PANEL_SCHEDULE = "panel_schedule";

        /// <summary>
        /// 學校地圖
        /// </summary>
        public const string PANEL_SCHOOLMAP = "panel_schoolmap";

        /// <summary>
        /// 商店
        /// </summary>
        public const string PANEL_STORE = "panel_store";

        /// <summary>
        /// 技能
        /// </summary>
        public const string PANEL_SKILL = "panel_skill";

        /// <summary>
        /// 系統公告
        /// </summary>
        public const string PANEL_SYSMSG = "panel_sysmsg";
        
        /// <summary>
        /// 轉場
        /// </summary>
        public const string PANEL_TRANSITIONS = "panel_transitions";
        
        /// <summary>
        /// 轉場
        /// </summary>
        public const string PANEL_TRANSITIONS2 = "panel_transitions2";

        /// <summary>
        /// 獎勵提示視窗
        /// </summary>
        public const string PANEL_TOKEN_BONUS = "panel_tokenbonus";

        /// <summary>
        /// 提示
        /// </summary>
        public const string PANEL_TUTORIAL = "panel_tutorial";

        /// <summary>
        /// ToolTip
        /// </summary>
        public const string PANEL_TOOLTIP = "panel_tooltip";

        /// <summary>
        /// 爵位
        /// </summary>
        public const string PANEL_VIP = "panel_vip";

        /// <summary>
        /// 系統設定
        /// </summary>
        public const string PANEL_VOLUME = "panel_volume";

		/// <summary>
        /// 週報
        /// </summary>
        public const string PANEL_WEEKLY_STATISTIC = "panel_weekly_statistic";
    }

}
