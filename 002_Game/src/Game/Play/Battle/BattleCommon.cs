/*
 * Zero-based index constants into the base, perform and reward sections of a battle message. The
 * file also holds the battle exception numbers and the event identifiers raised while a battle
 * request and its performance run.
 */
namespace Game.Play.Battle
{
    //BaseInfo的字段
    public static class BattleBasePattern
    {
        /// <summary>
        /// BaseInfo positions run from 0 to 6. Each pattern class numbers its own section from 0,
        /// so the same index means a different field in another section.
        /// </summary>
        public const int Enemy = 0;
        public const int Point = 1;
        public const int FriendAssist = 2;
        public const int UsedSelfAssist = 3;
        public const int UsedFriendAssist = 4;
        public const int UsableSkill = 5;
        public const int BuffedAttrs = 6;
    }

    //PerformInfo的字段
    public static class BattlePerformPattern
    {
        /// <summary>
        /// PerformInfo positions run from 0 to 8. Result at index 0 and Skill at index 1 sit in
        /// this section, not in BaseInfo.
        /// </summary>
        public const int Result = 0;            //战斗结果
        public const int Skill = 1;             //技能点数
        public const int PlayerStrategy = 2;    //玩家策略
        public const int EnemyStrategy = 3;     //敌人策略
        public const int PlayerDamage = 4;      //玩家伤害
        public const int EnemyDamage = 5;       //敌人伤害
        public const int Restraint = 6;         //战斗相克
        public const int AttackEva = 7;         //战斗评价
        public const int Assist = 8;            //助手帮助
    }

    //RewardInfo的字段
    public static class BattleRewardPattern
    {
        /// <summary>
        /// RewardInfo positions run from 0 to 3.
        /// </summary>
        public const int Score = 0;             //评价分数
        public const int Rank = 1;              //评价等级
        public const int Item = 2;              //掉落道具
        public const int Attr = 3;              //属性奖励
    }

    public static class BattleExceptionNo
    {
        /// <summary>
        /// Values 16 and 17 are for timeouts and failed async calls. Values 34 to 37 carry the same
        /// names as the reply errors ProgressError to ModeError, which are 1 to 4.
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_PROGRESS_ERROR = 34;
        public const int RPC_ENEMY_ERROR = 35;
        public const int RPC_ASSIST_ERROR = 36;
        public const int RPC_MODE_ERROR = 37;
    }

    //事件类型
    public static class BattleEventType
    {
        /// <summary>
        /// The event ids are plain ints from 0x01 to 0x04, in the order a battle moves through
        /// them, with the RPC error event last.
        /// </summary>
        public const int SET_INFO_COMPLETE = 0x01;  //战斗信息请求完成
        public const int START_PERFORM = 0x02;      //开始战斗表演
        public const int SET_IS_DONE = 0x03;        //战斗（们）全部执行完成
        public const int GET_RPC_ERROR = 0x04;      //RPC请求的时候出现异常
    }
}
