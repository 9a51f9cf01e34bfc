/*
 * Mall sub-scene events: exit is 1 and closing the gacha is 2.
 */
namespace Game.Scene.SubScene
{
    public static class SubSceneMallEventType
    {
        public const int EXIT = 1;
        public const int CLOSE_GACHA = 2;
    }
}
