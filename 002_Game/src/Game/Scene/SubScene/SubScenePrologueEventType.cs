/*
 * Single event number for the prologue sub-scene, SUB_SCENE_ACTIVE.
 */
namespace Game.Scene.SubScene
{
    public static class SubScenePrologueEventType
    {
        public const int SUB_SCENE_ACTIVE = 1;
    }
}
