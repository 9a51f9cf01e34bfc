/*
 * Event number for a click that closes the chatroom sub-scene.
 */
namespace Game.Scene.SubScene
{
    public static class SubSceneChatroomEventType
    {
        public const int CLOSE_ON_CLICK = 1;
    }
}
