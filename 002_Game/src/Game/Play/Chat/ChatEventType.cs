/*
 * Event id 1 signals a newly received chat message.
 */
namespace Game.Play.Chat
{
    //事件类型
    public static class ChatEventType
    {
        public const int NEW_CHAT_MESSAGE = 0x01;     //收到新消息
    }
}
