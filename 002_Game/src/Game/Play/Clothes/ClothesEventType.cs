/*
 * Event ids 1 to 4, signalling that a clothes change, a preview, a level-up or a refresh can
 * proceed.
 */
namespace Game.Play.Clothes
{
    public static class ClothesEventType
    {
        public const int CLOTHES_ON_CHANGE = 1;     //可以换服装了
        public const int CLOTHES_PREVIEW = 2;       //可以显示预览了
        public const int CLOTHES_LEVEL_UP = 3;      //可以升级了
        public const int CLOTHES_UPDATE = 4;        //需要刷新服装列表和预览
    }
}
