namespace Game.Map {
    /// <summary>
    /// 地圖編號設定
    /// </summary>
    public static class MapIdDefine {

        /// <summary>
        /// 校長室
        /// </summary>
        public const int Sakara = 1;

        /// <summary>
        /// 圖書館
        /// </summary>
        public const int Library = 2;

        /// <summary>
        /// 音樂教室
        /// </summary>
        public const int Music = 3;

        /// <summary>
        /// 體操室
        /// </summary>
        public const int Dance = 4;

        /// <summary>
        /// 食堂
        /// </summary>
        public const int Restaurant = 5;
        
        /// <summary>
        /// 宿舍
        /// </summary>
        public const int Dormitory = 6;
        
        /// <summary>
        /// 教室
        /// </summary>
        public const int Classroom = 7;
        
        /// <summary>
        /// 事務所
        /// </summary>
        public const int Administration = 8;
        
        /// <summary>
        /// 社團室
        /// </summary>
        public const int StudentClub = 9;
        
        /// <summary>
        /// 健身房
        /// </summary>
        public const int Training = 10;
        
        /// <summary>
        /// 馬廄
        /// </summary>
        public const int Stable = 11;

        /// <summary>
        /// 校園休息區
        /// </summary>
        public const int Lounge = 12;

        /// <summary>
        /// 運動場
        /// </summary>
        public const int Playground = 13;

        /// <summary>
        /// 網球場
        /// </summary>
        public const int TenninsCourt = 14;

        /// <summary>
        /// 游泳池
        /// </summary>
        public const int SwimmingPool = 15;

        /// <summary>
        /// 保健室
        /// </summary>
        public const int Hospital = 16;

        /// <summary>
        /// 奧黛莉路
        /// </summary>
        public const int HelensRoad = 18;

        /// <summary>
        /// 下午茶
        /// </summary>
        public const int TarteTime = 19;

        /// <summary>
        /// 蕾蒂絲的木屋
        /// </summary>
        public const int Demeter = 20;

        /// <summary>
        /// 商店巷子
        /// </summary>
        public const int Shop = 21;

        /// <summary>
        /// 競技台
        /// </summary>
        public const int Arena = 22;

        /// <summary>
        /// 大水族館
        /// </summary>
        public const int Aquarium = 23;

        /// <summary>
        /// 丘山公園
        /// </summary>
        public const int HillPark = 24;

        /// <summary>
        /// 未央的家
        /// </summary>
        public const int MioHome = 25;

        /// <summary>
        /// 艾拉的家
        /// </summary>
        public const int ElasHome = 26;

        /// <summary>
        /// 馬堤亞斯的家
        /// </summary>
        public const int MatiasHome = 27;

        /// <summary>
        /// 諾爾的家
        /// </summary>
        public const int NoelHome = 28;

        /// <summary>
        /// 莉莉亞的家
        /// </summary>
        public const int CeliaHome = 29;

        /// <summary>
        /// 貝爾緹的家
        /// </summary>
        public const int BertilleHome = 30;

        /// <summary>
        /// 風車
        /// </summary>
        public const int WindMill = 31;
        /// <summary>
        /// 森林
        /// </summary>
        public const int Forest = 32;

        /// <summary>
        /// 湖畔
        /// </summary>
        public const int Lake = 33;

        /// <summary>
        /// 草地
        /// </summary>
        public const int GrassLand = 34;

        /// <summary>
        /// 山岳
        /// </summary>
        public const int Mountain = 35;
    }
}
