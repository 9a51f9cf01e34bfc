/*
 * Chat commands and reply errors. ExceedMaxLength takes 1, right after Success.
 */
namespace Game.Play.Chat
{
    public enum ChatRpcCmd
    {
        SendChat = 0x01,
        ReceiveChat = 0x02,
    }

    public enum ChatRpcErrno
    {
        Success,
        ExceedMaxLength,
        CooldownNotOver = 0xFF,
    }
}
