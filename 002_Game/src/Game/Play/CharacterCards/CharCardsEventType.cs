/*
 * Event ids for character card updates, taking the values 1, 3, 5, 6, 7 and 8.
 */
namespace Game.Play.CharacterCards
{
    public static class CharCardsEventType
    {
        public const int GET_PANEL_NEED_DATA = 0x01;            //卡牌基本信息就绪
        public const int EXPAND_SLOT = 0x03;                    //水晶扩充完成
        public const int DELETE_CARD = 0x05;                    //竞技场卡牌删除完成
        public const int SAVE_CHAR = 0X06;                      //卡牌存入成功
        /// <summary>
        /// CLIENT_DELETE_CARD and CLIENT_EXPAND_SLOT are separate ids from DELETE_CARD and
        /// EXPAND_SLOT.
        /// </summary>
        public const int CLIENT_DELETE_CARD = 0x07;             //窗口关闭删除卡牌
        public const int CLIENT_EXPAND_SLOT = 0x08;             //客户端扩充
    }
}
