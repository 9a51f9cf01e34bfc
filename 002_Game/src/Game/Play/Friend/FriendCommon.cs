/*
 * Friend limits, friendship points, panel kinds, result codes and client exception numbers.
 */
namespace Game.Play.Friend
{
    /// <summary>
    /// The friend list cap is 30.
    /// </summary>
    public static class FriendDefine
    {
        //人数上限
        public const int MaxFriend = 30;
    }
    /// <summary>
    /// 10 points for a friend against 5 for a stranger, so a friend counts double.
    /// </summary>
    public static class FriendshipPoint
    {
        //友情点数
        public const int Friend = 10;
        public const int Stranger = 5;
    }

    public enum PanelType
    {
        List = 0X01,
        Invite = 0X02,
        Search = 0X03,
    }

    public enum FriendErrno
    {
        /// <summary>
        /// Codes run from 0x00 to 0x0D, fourteen in all, with no gaps.
        /// </summary>
        Success = 0X00,             //成功
        FriendbookNotReady = 0X01,  //玩家未获取到friendbook信息
        FriendbookFetchError = 0X02,//获取玩家friendbook时出错
        FriendAlreadyExist = 0X03,  //该玩家已在bookmark中
        FriendNotExist = 0X04,      //该玩家不在bookmark中
        SelfOverflow = 0X05,        //玩家的friendbook已超上限
        FriendOverflow = 0X06,      //目标的friendbook已超上限
        AddSelf = 0X07,             //邀请成功
        SelfEmpty = 0X08,           //添加列表已满
        FriendEmpty = 0X09,         //被添加列表已满
        FindTargetNotExist = 0X0A,  //被查找玩家不在
        InviteSelf = 0X0B,          //添加自己为好友
        AlreadyIsFriend = 0X0C,     //已经具备好友资格
        AddFriendshipPointError = 0X0D,//增加友情点出现异常
    }

    public static class FriendExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
