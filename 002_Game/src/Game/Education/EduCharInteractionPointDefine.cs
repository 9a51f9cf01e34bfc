/*
 * Format patterns whose {0} placeholder yields a path under CharPoint or the bare value, plus the
 * positions where effects play.
 */
namespace Game.Education
{
    public static class EduScenePointType
    {
        public const string POINT_CHAR = "CharPoint/{0}";
        public const string POINT_SCENE = "{0}";
    }

    //角色的交互点上特效播放类型
    public enum FxPosition
    {
        Person,
        RightHand,
        LeftHand,
        Scene,
        Mount,
    }
}
