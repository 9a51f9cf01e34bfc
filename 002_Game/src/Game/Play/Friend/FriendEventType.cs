/*
 * Event ids 1 to 11 (0x01 to 0x0B) for friend list, invite, search, removal and assist updates,
 * plus the system menu notice.
 */
namespace Game.Play.Friend
{
    public static class FriendEventType
    {
        //获取好友列表
        public const int GET_FRIEND_LIST = 0x01;
        //获取邀请列表
        public const int GET_INVITE_LIST = 0X02;
        //搜索完毕
        public const int SEARCH_DONE = 0X03;
        //发送邀请完毕
        public const int INVITE_DONE = 0X04;
        //删除完毕
        public const int REMOVE_DONE = 0X05;
        //接受邀请完毕
        public const int ACCEPT_DONE = 0X06;
        //拒绝邀请
        public const int REJECT_DONE = 0X07;
        //有新消息
        public const int HAS_INVITE = 0X08;
        //获取当前协助信息
        public const int GET_ASSIST_LIST = 0X09;
        //设置协助信息
        public const int SET_ASSIST = 0X0A;
        //可以呼出好友申请界面
        public const int SYSTEM_MENU_NOTICE = 0X0B;
    }
}
