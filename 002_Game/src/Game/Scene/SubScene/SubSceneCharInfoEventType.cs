/*
 * Event number for the character info sub-scene: activating the main model.
 */
namespace Game.Scene.SubScene
{
    public static class SubSceneCharInfoEventType
    {
        public const int ACTIVE_MAIN_MODEL = 1;
    }
}
