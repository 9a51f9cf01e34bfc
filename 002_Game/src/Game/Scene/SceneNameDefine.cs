/*
 * Scene name strings: six top-level scenes under MAIN_SCENE_ and thirty sub-scenes under
 * SUB_SCENE_, all lowercase with underscores.
 */
namespace Game.Scene
{
    public static class SceneNameDefine
    {
        /// <summary>
        /// Being const, these strings are copied into each calling assembly at compile time, so a
        /// changed value reaches callers only after they are rebuilt.
        /// </summary>
        public const string MAIN_SCENE_HOME = "home";
        public const string MAIN_SCENE_INIT = "init";
        public const string MAIN_SCENE_LOGIN = "login";
        public const string MAIN_SCENE_PRELOGIN = "prelogin";
        public const string MAIN_SCENE_ROUTINE = "routine";
        public const string MAIN_SCENE_FINALE = "finale";

        /// <summary>
        /// Most values echo the constant name in lowercase; SUB_SCENE_EDU is the exception, holding
        /// "education".
        /// </summary>
        public const string SUB_SCENE_ACHIEVEMENT = "achievement";
        public const string SUB_SCENE_ALBUM = "album";
        public const string SUB_SCENE_ASSIST = "assist";
        public const string SUB_SCENE_AVG = "avg";
        public const string SUB_SCENE_BACKPACK = "backpack";
        public const string SUB_SCENE_BATTLE = "battle";
        public const string SUB_SCENE_BILLING = "billing";
        public const string SUB_SCENE_DRESSING_ROOM = "dressing_room";
        public const string SUB_SCENE_DOWNLOAD = "download";
        public const string SUB_SCENE_CHAR_CARDS = "char_cards";
        public const string SUB_SCENE_CHAR_INFO = "char_info";
        public const string SUB_SCENE_CHATROOM = "chatroom";
        public const string SUB_SCENE_COMPETITION = "competition";
        public const string SUB_SCENE_COMMERCIAL = "commercial";
        public const string SUB_SCENE_EDU = "education";
        public const string SUB_SCENE_FRIEND = "friend";
        public const string SUB_SCENE_INTERACTION = "interaction";
        public const string SUB_SCENE_JOB = "job";
        public const string SUB_SCENE_MAILBOX = "mailbox";
        public const string SUB_SCENE_MALL = "mall"; 
        public const string SUB_SCENE_MAP = "map";
        public const string SUB_SCENE_POKE = "poke";
        public const string SUB_SCENE_PROLOGUE = "prologue";
        public const string SUB_SCENE_REDEEM_CODE = "redeem_code";
        public const string SUB_SCENE_SCHEDULE = "schedule";
        public const string SUB_SCENE_START_MENU = "start_menu";
        public const string SUB_SCENE_STORE = "store";
        public const string SUB_SCENE_VIP = "vip";
        public const string SUB_SCENE_TUTORIAL = "tutorial";
        public const string SUB_SCENE_VOLUME = "volume";
    }
}
