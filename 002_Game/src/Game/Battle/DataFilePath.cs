// ArtModel使用之Resources內的Define

namespace Game.Battle
{
    // StreamingAssets下的路徑
    public static class BattleDataPath
    {
        /// <summary>
        /// With string.Format, {0} takes a name, so "scene_b01" gives "art/scene/scene_b01".
        /// </summary>
        public const string FieldModel = "art/scene/{0}";
        public const string Direction = "art/battle_info";
        public const string FieldEffect = "data/batscene_data/fieldeffect_info";
        public const string Skill = "data/batscene_data/skill_info";
        public const string Headshot = "data/batscene_data/headshot_info";
    }
    // 檔名
    public static class BattleDataName
    {
        public const string Direction = "_battle";
        public const string FieldEffect = "fieldeffect_info";
        public const string Headshot = "headshot_info";
    }
    // 預設Model
    public static class BattleDefaultModel
    {
        public const string Field = "scene_b01";
        /// <summary>
        /// Same name as KnightName.bat_mio01_body, which has value 7.
        /// </summary>
        public const string Knight = "bat_mio01_body";
        /// <summary>
        /// Same name as BattleCharBase.Horse and HorseName.rid_00000_body.
        /// </summary>
        public const string Horse = "rid_00000_body";
        /// <summary>
        /// Same name as WeaponName.weapon_01, which has value 3.
        /// </summary>
        public const string Weapon = "weapon_01";
    }
    // BattleDirectorEvent
    public static class BattleDirectionPath
    {
        /// <summary>
        /// Filling {0} with 1 gives the child path "charPoint01/charPoint01_1"; player points are
        /// under charPoint01 and enemy points under charPoint02.
        /// </summary>
        public const string Player = "charPoint01/charPoint01_{0}";
        public const string Enemy = "charPoint02/charPoint02_{0}";
        /// <summary>
        /// Appends "_end" to a name, so "run_1" becomes "run_1_end".
        /// </summary>
        public const string End = "{0}_end";
    }
    // 特效附掛點
    public static class BattleEffectParent
    {
        public const string BatCamera = "Camera";
        /// <summary>
        /// Suffix 1 marks the own side and suffix 2 the enemy, matching charPoint01 and charPoint02
        /// in BattleDirectionPath.
        /// </summary>
        public const string KnightSelf = "Knight1";
        public const string KnightEnemy = "Knight2";
        public const string HorseSelf = "Horse1";
        public const string HorseEnemy = "Horse2";
        public const string WeaponSelf = "Weapon1";
        public const string WeaponEnemy = "Weapon2";
        public const string Other = "Other";
    }
    // ProcessEvent
    public static class BattleScriptEventType
    {
        public const int ON_CLIP_START_TO_PLAY = 1;// 播放動畫時
        public const int ON_WOUND_TRIGGERED = 2;// 受傷－方向2使用
    }
    // 方向
    public static class BattleSide
    {
        public const int Player = 0;
        public const int Enemy = 1;
    }
    // 動畫名子
    [System.Serializable]
    public enum AnimationName
    {
        /// <summary>
        /// Values are implicit and follow declaration order, from appear_1 = 0 to atk_skill_6 = 21,
        /// so inserting or reordering names changes the numbers that serialized fields hold.
        /// </summary>
        appear_1,
        appear_2,
        charge,
        run_1,
        run_2,
        atk_norm_1,
        atk_norm_2,
        atk_skill_1,
        atk_skill_2,
        atk_skill_3_rdn_1,
        atk_skill_3_rdn_2,
        win_fall_1,
        win_fall_2,
        win_norm,
        victory,
        loss_fall_1,
        loss_fall_2,
        loss_norm,
        loss,
        atk_skill_4,
        atk_skill_5,
        atk_skill_6,
    }
    // 動畫相機切換
    public static class BattleCameraClip
    {
        /// <summary>
        /// These strings match AnimationName member names; AssistSelect and PlayerStg name the same
        /// clip, appear_1.
        /// </summary>
        public const string AssistSelect = "appear_1";
        public const string HorseCharge = "charge";
        public const string DefaultCharge = "run_2";
        public const string LossFalling = "loss_fall_2";
        public const string Victory = "victory";
        public const string Loss = "loss";
        public const string PlayerStg = "appear_1";
        public const string EnemyStg = "appear_2";
    }
    // 背景
    [System.Serializable]
    public enum BackGroundName
    {
        /// <summary>
        /// None takes 0, so scene_b01 is 1 and scene_b08 is 8; the member names have the same form
        /// as BattleDefaultModel.Field.
        /// </summary>
        None,
        scene_b01,// 教指所
        scene_b02, //KanOfle
        scene_b03,// 洞穴
        scene_b04,// 草原
        scene_b05,// 原野
        scene_b06,// 草原
        scene_b07,// 斯佩拉
        scene_b08,// 平原
    }
    // 騎士ModelState
    public static class BattleCharBase
    {
        /// <summary>
        /// Differs from BattleDefaultModel.Knight; this base name is KnightName value 0.
        /// </summary>
        public const string Knight = "bat_00000_body";
        public const string Horse = "rid_00000_body";
    }
    public static class BattleCharType
    {
        /// <summary>
        /// These prefixes begin the model names, as in "bat_00000_body" and "rid_00000_body".
        /// </summary>
        public const string Knight = "bat";
        public const string Horse = "rid";
    }
    public static class BattleCharController
    {
        public const string Knight = "bat_controller_00";
        public const string Horse = "rid_controller_00";
    }
    public static class BattleCharHardPoint
    {
        public const string KnightBody = "HP_Body";
        public const string KnightHead = "HP_Head";
        public const string KnightFeather = "HP_feather";

        public const string HorseRoot = "HP_Root";
    }
    // ModelName
    [System.Serializable]
    public enum KnightName
    {
        /// <summary>
        /// Values are explicit and run from 0 to 10 in declaration order.
        /// </summary>
        bat_00000_body = 0,
        bat_aka01_body = 1,
        bat_ali01_body = 2,
        bat_ber01_body = 3,
        bat_bro01_body = 4,
        bat_fio01_body = 5,
        bat_mia01_body = 6,
        bat_mio01_body = 7,
        bat_miz01_body = 8,
        bat_noe01_body = 9,
        bat_ris01_body = 10,
    }
    [System.Serializable]
    public enum HorseName
    {
        rid_00000_body = 0,
    }
    // Weapon
    [System.Serializable]
    public enum WeaponName
    {
        /// <summary>
        /// Training weapons take 0 to 2 and the weapon names start at 3; the numbers are explicit
        /// rather than taken from the names, so weapon_17 is 11.
        /// </summary>
        training_08 = 0,
        training_21 = 1,
        training_26 = 2,
        weapon_01 = 3,
        weapon_02 = 4,
        weapon_05 = 5,
        weapon_08 = 6,
        weapon_10 = 7,
        weapon_11 = 8,
        weapon_13 = 9,
        weapon_14 = 10,
        weapon_17 = 11,
        weapon_19 = 12,
    }
}
