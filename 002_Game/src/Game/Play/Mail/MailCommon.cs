/*
 * String keys for mail payloads, mailbox limits, event ids and client exception numbers.
 */
namespace Game.Play.Mail
{
    //邮件相关的键值
    public struct MailDataPattern
    {
        /// <summary>
        /// Keys run from "1" to "7". The last three, Attachments, AttachmentType and
        /// AttachmentQuantity, describe attachments.
        /// </summary>
        public const string MailFormat = "1";
        public const string MailUid = "2";
        public const string Content = "3";
        public const string Timestamp = "4";
        public const string Attachments = "5";
        public const string AttachmentType = "6";
        public const string AttachmentQuantity = "7";
    }

    public struct MailDefine
    {
        /// <summary>
        /// Two fixed limits: uperLimit is 50 and validTime is 1209600.
        /// </summary>
        public const int uperLimit = 50;
        public const int validTime = 1209600;
    }

    //事件类型
    public static class MailEventType
    {
        public const int RECEIVE_MAIL_LIST = 0x01; //收到邮件列表
        public const int RECEIVE_ATTACHMENT = 0x02;//收到附件
        public const int RECEIVE_ALL_ATTACHMENTS = 0x03;//收到全部附件
        public const int CHANGE_MAIL_COUNT = 0x4;//邮件数量发生变化
    }

    public static class MailExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
