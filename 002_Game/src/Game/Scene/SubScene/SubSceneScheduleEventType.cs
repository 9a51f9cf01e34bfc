/*
 * Single schedule sub-scene event number, for setting the next sub-scene.
 */
namespace Game.Scene.SubScene
{
    public static class SubSceneScheduleEventType
    {
        public const int SET_NEXT_SUBSCENE = 1;
    }
}
