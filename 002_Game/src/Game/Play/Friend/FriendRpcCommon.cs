/*
 * Friend commands and reply errors.
 */
namespace Game.Play.Friend
{
    public enum FriendRpcCmd
    {
        //邀请好友
        InviteReq = 0X01,
        /// <summary>
        /// Most requests take an odd value with the reply one above. LoginAcc 0x11, HasInvite 0x12,
        /// SetInviteNotice 0x17 and DisableInviteNotice 0x18 stand alone.
        /// </summary>
        InviteRply = 0X02,
        //拒绝邀请
        RejectReq = 0X03,
        RejectRply = 0X04,
        //同意邀请
        AcceptReq = 0X05,
        AcceptRply = 0X06,
        //删除好友
        RemoveReq = 0X07,
        RemoveRply = 0X08,
        //获取协助队列
        AssistListReq = 0X09,
        AssistListRply = 0X0A,
        //获取好友列表
        FriendListReq = 0X0B,
        FriendListRply = 0X0C,
        //获取邀请列表
        InviteListReq = 0X0D,
        InviteListRply = 0X0E,
        //准备搜索
        SearchReq = 0X0F,
        SearchRply = 0X10,
        LoginAcc = 0X11,
        //新消息
        HasInvite = 0X12,
        //设置协助信息
        SetAssistReq = 0X13,
        SetAssistRply = 0X14,
        //登录后进入的查询是否具有设置协助的行为
        LoginSetAssistReq = 0X15,
        LoginSetAssistRply = 0X16,
        //设置消息提示
        SetInviteNotice = 0X17,
        DisableInviteNotice = 0X18,
        //获取协助奖励
        LoginGetAssistRewardReq = 0X19,
        LoginGetAssistRewardRply = 0X1A,
    }

    public enum FriendRpcErrno
    {
        /// <summary>
        /// Only two values are defined: 0x00 for success and 0xff for cooldown.
        /// </summary>
        Success = 0x00,
        CooldownNotOver = 0xff,
    }
}
