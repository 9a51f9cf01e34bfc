/*
 * Start menu sub-scene event numbers 1 to 5, covering clicks, statistics, mail, rank and assist
 * missions.
 */
namespace Game.Scene.SubScene
{
    public static class SubSceneStartMenuEventType
    {
        public const int MENU_ON_CLICK = 1;
        public const int CLOSE_STATISTIC_UI = 2;
        public const int GOT_NEW_MAIL = 3;
        public const int RANK_UP = 4;
        public const int ASSIST_MISSION = 5;
    }
}
