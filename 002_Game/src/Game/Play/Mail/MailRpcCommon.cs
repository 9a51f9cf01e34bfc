/*
 * Mail commands and reply errors.
 */
namespace Game.Play.Mail
{
    public enum MailRpcCmd
    {
        //邮件列表
        MailListReq = 1,
        /// <summary>
        /// Requests are odd and each reply is the next even number, covering 1 to 8.
        /// </summary>
        MailListRply = 2,
        //附件领取
        ReceiveReq = 3,
        ReceiveRply= 4,
        //全部附件领取
        ReceiveAllReq = 5,
        ReceiveAllRply = 6,
        //邮件计数
        MailCountReq = 7,
        MailCountRply = 8,
    }

    /// <summary>
    /// Failures start at 0x11, with UnknownError at 0x99 and cooldown at 0xFF set apart.
    /// </summary>
    public enum MailRpcErrno
    {
        //成功
        Success,
        //道具栏满
        BackpackIsFull = 0x11,
        //邮件超时
        MailExpired = 0x12,
        //没有找到对应邮件
        MailDoesntExist = 0x13,
        //未知错误
        UnknownError = 0x99,
        //错误码 - 冷却事件未到
        CooldownNotOver = 0xFF,
    }
}
