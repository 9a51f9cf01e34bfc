namespace Game.Play.Map
{
    /// <summary>
    /// Map IDs skip 17; home maps use 25 to 30 and field maps 31 to 35.
    /// </summary>
    public enum MapIdDefine
    {
        None = 0, //无 
        Sakara = 1,//艺能科
        Library = 2,//图书⻢
        Music = 3,//⾳⻉⻜
        Dance = 4,//实验楼 
        Restaurant = 5,//学⽣园
        Dormitory = 6, //男⽣女寮 
        Classroom = 7,//教学楼 
        Administration = 8,//总长楼
        StudentClub = 9,//ユアンズ美⻝村
        Training = 10,//养成室楼
        Stable = 11,//厩房
        Lounge = 12,//⾳⻄⻜实⾏委员室
        Playground = 13,//校园
        TenninsCourt = 14,//网球场
        SwimmingPool = 15,//游泳馆
        Hospital = 16,//保健室
        HelensRoad = 18,//布丁神社
        TarteTime = 19,//糕点⻋⻋队
        Demeter = 20,//出租屋
        Shop = 21,//商店
        Arena = 22,//竞技场
        Aquarium = 23,//水族园
        HillPark = 24,//丘陵公园
        //角⾊塔塔复刻地图
        MioHome = 25,
        ElasHome = 26,
        MatiasHome = 27,
        NoelHome = 28,
        CeliaHome = 29,
        BertilleHome = 30,
        //野外地图
        WindMill = 31,//风车丘
        Forest = 32,//枕木森林
        Lake = 33,//溧溋⽔池
        GrassLand = 34,//云⻘草原
        Mountain = 35,//⽕⼭
    }

    //地图相关
    public static class MapEventType
    {
        public const int OPEN_SCENE = 0x01;             //场景已经开启
        public const int SET_IS_DONE = 0x02;            //日程地图数据设置完成
        public const int ENTRY_VERIFIED = 0x03;         //日程地图入场校验
        public const int GET_RPC_ERROR = 0x04;          //RPC请求的时候出现异常
        public const int LOCK_STATUS_CHANGED = 0x05;    //锁状态修改
    }

    //错误码
    public static class MapExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_PROGRESS_ERROR = 34;
        public const int RPC_SCHEDULE_ERROR = 35;
        public const int RPC_REENTRANCE_ERROR = 36;        //重复进入事件
        public const int RPC_ENTRYEXIST_ERROR = 37;        //地图不存在
        public const int RPC_LOCKSTATUS_ERROR = 38;        //锁状态错误
    }

    //锁状态
    public enum LockStatus
    {
        Locked,     //已被锁定
        Unlocked,   //已经解开
    }
}
