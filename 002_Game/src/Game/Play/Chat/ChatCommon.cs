/*
 * Chat limits, the string keys of a chat message payload, and client exception numbers for chat.
 */
namespace Game.Play.Chat
{
    public struct ChatDefine
    {
        //聊天内容存储的最大条数
        public const int MAX_DATA_NUM = 100;
    }

    //通话前后台通信
    public struct ChatDataPattern
    {
        /// <summary>
        /// Keys "1" to "6" give one field each, from ChatType first to Timestamp last.
        /// </summary>
        public const string ChatType = "1";
        public const string CharID = "2";
        public const string Name = "3";
        public const string Account = "4";
        public const string Message = "5";
        public const string Timestamp = "6";
    }

    public static class ChatExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
