/*
 * Keeps one product's data and sold-out flag and displays that state by toggling a sold-out marker
 * and a shade object. SetSoldOut and ResetSoldOut are also available on the inspector context
 * menu, and they switch both objects and the flag together. Marking an item sold out this way
 * replays the marker's TweenScale from its start when the marker has one. SetSoldOutItem shows the
 * marker without the tween.
 */
using UnityEngine;
using Game.Play.Shop;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Table;

namespace Game.Shop
{
    public class StoreItemInfo : MonoBehaviour
    {
        public ProductInfo pInfo;
        public bool soldOut;
        public string itemName;

        public GameObject soldOutObj;
        public GameObject shaderObj;


        public StoreItemInfo()
        {
            soldOut = false;
        }

        [ContextMenu("sold out")]
        public void SetSoldOut()
        {
            SetSoldOutSprite(true);
            SetShader(true);
            soldOut = true;
        }
        [ContextMenu("reset sold out")]
        public void ResetSoldOut()
        {
            SetSoldOutSprite(false);
            SetShader(false);
            soldOut = false;
        }
        public void SetSoldOutItem()
        {
            soldOutObj.SetActive(true);
            SetShader(true);
            soldOut = true;
        }
        /// <summary>
        /// The tween is restarted only when showing the marker; hiding it just deactivates the
        /// object.
        /// </summary>
        void SetSoldOutSprite(bool active)
        {
            if(active)
            {
                TweenScale scale = soldOutObj.GetComponent<TweenScale>();
                if(scale)
                {
                    scale.ResetToBeginning();
                    scale.PlayForward();
                }
            }
            soldOutObj.SetActive(active);
        }
        void SetShader(bool active)
        {
            shaderObj.SetActive(active);
        }
    }
}
