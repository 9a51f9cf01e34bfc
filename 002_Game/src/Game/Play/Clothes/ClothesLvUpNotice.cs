/*
 * Level-up notice for one clothes item: the item, whether max level was reached, and an optional
 * given item and amount.
 */
using Game.Clothes;
namespace Game.Play.Clothes
{
    public class ClothesLvUpNotice
    {
        public int itemId;
        public bool isMaxLv;
        public int giveItemId;
        public int giveAmount;
        public ClothesLvUpNotice(int id, bool max)
        {
            itemId = id;
            isMaxLv = max;
        }
    }
}
