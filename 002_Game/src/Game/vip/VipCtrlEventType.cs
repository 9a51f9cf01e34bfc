/*
 * Single VIP controller event number, for opening its scene.
 */
namespace Game.vip
{
    public static class VipCtrlEventType
    {
        public const int OPEN_SCENE=1;
    }
}
