/*
 * Holds the scene references for one store entry: item icon, price, name, count and info labels,
 * the priceDel, soldOut and shader objects, preview button and coin icon.
 */
using UnityEngine;

using Game.Core.Common;
using Game.Gui.Component;

namespace Game.Shop
{
    public class StoreItem : MonoBehaviour
    {
        public ItemIcon itemIcon;
        public UILabel priceNormal;
        public UILabel priceSpecial;
        public UILabel itemName;
        public UILabel itemCount;
        public UILabel itemInfo;

        public GameObject priceDel;
        public GameObject soldOut;
        public GameObject shader;

        public UIButton previewBtn;

        public UISprite coinIcon;
    }
}
