/*
 * Constants for the education module. They cover client exception numbers, event ids, reply
 * errors, commands, the integer field positions of one result entry, and the string keys of
 * top-level reply fields.
 */
namespace Game.Play.Edu
{
    public static class EduExcptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        /// <summary>
        /// Several of these share names with reply errors but not values; for example,
        /// CLIENT_DAY_NOT_MATCH is 38 while ClientDayNotMatch is 6.
        /// </summary>
        public const int LAST_DAY_RESULT_NOT_OVER = 33;
        public const int RESULT_IS_NULL = 34;
        public const int RPC_UNKNOWN_ERROR = 35;
        public const int CLIENT_DAY_LESSON_ERROR = 36;
        public const int LESSON_RESULTS_IS_NULL = 37;
        public const int CLIENT_DAY_NOT_MATCH = 38;
        public const int LAST_EDU_NOT_OVER = 39;       //发送Edu消息时，上一个Edu还未结束；
        public const int GET_WRONG_SCHEDULE_ID = 40;   //错误的Edu ID
        public const int NOT_SAVE_RESULT = 41;         //当前ID的教育结果还没被保存
        ///GM Exception
        public const int NOT_EXECUTE_SCHEDULE = 48;    //对没有执行的Schedule发送了GM消息
        public const int WITHDRAW_FAILURE = 49;        //提取道具失败
        public const int REMOVE_ITEM_FAILURE = 50;     //删除今日道具失败
    }

    public static class EduEventType
    {
        public const int GET_EDU_DATA = 0x01;
        public const int LESSONES_EXECUTED = 0x03;  //今天课程已经开始执行
        public const int TODAY_OVER = 0x05;         //花房柚子的教育结束
        public const int LESSON_RESULTS = 0x06;     //本周课程结果
        public const int START_LESSON_GET_DAY_OVER = 0x08;
    }

    public enum EduRpcErrno
    {
        Success,
        /// <summary>
        /// Members without explicit values count up from Success at 0, so ResultsIsNull is 5 and
        /// NotSaveResult is 9. The GM block restarts at 0x10, which makes WithdrawFailure 0x11 and
        /// RemoveItemFailure 0x12.
        /// </summary>
        LastDayResultNotRemove, 
        ClientDayLessonError,   
        AddAttributesError,     
        DepositError,
        ResultsIsNull,         //本周课程结果为空
        ClientDayNotMatch,     
        LastEduNotOver,        //发送Edu消息时，上一个Edu还未结束；
        GetWrongScheduleId,    //错误的Edu ID
        NotSaveResult,         //没有保存当前ID的HanadaResult
        ///GM Exception
        NotExecuteSchedule = 0x10,
        WithdrawFailure,
        RemoveItemFailure,
        CooldownNotOver = 0xff,
    }

    public enum EduRpcCmd
    {
        /// <summary>
        /// Commands pair an odd request with the next even reply, for example TodayOverReq 0x05
        /// with TodayOverReply 0x06.
        /// </summary>
        GetEduDataReq = 0x01,
        GetEduDataReply = 0x02,
        WeekEduOverReq = 0x03,
        WeekEduOverReply = 0x04,
        TodayOverReq = 0x05,
        TodayOverReply = 0x06,
        LessonResultReq = 0x07,
        LessonResultReply = 0x08,
    }

    //tou.side字段的模式，结合日程，课程，属性
    public static class ResultPattern
    {
        /// <summary>
        /// Integer positions 0 to 8 within one result entry, with Skip at 8 as the last.
        /// </summary>
        public const int Day = 0;               //第几天
        public const int Schedule = 1;          //日程对应的捷报内容
        public const int Lesson = 2;            //课程结束后的内容
        public const int State = 3;             //花房柚子的状态
        public const int BeforeFatigue = 4;     //消费体力前疲劳度
        public const int Attrs = 5;             //附加属性
        public const int ShowOver = 6;          //该捷报结束标志
        public const int FriendBounds = 7;      //友情点数
        public const int Skip = 8;              //课程取消标志
    }

    //各个字段的含义
    public static class RpcDataPattern
    {
        /// <summary>
        /// String keys "1" to "6" for top-level reply fields. These are separate from the integer
        /// positions in ResultPattern.
        /// </summary>
        public const string ErrorNo = "1";
        public const string Result = "2";
        public const string EduTimes = "3";
        public const string Lessones = "4";
        public const string Day = "5";
        public const string DayOver = "6";
    }
}
