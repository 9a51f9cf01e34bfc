/*
 * Chat types; only public chat, with value 1, is defined.
 */
namespace Game.Play.Chat
{
    public struct ChatType
    {
        public const int TYPE_PUBLIC = 1;
    }
}
