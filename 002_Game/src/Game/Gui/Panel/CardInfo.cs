/*
 * Keeps one int on a game object; PanelGacha stores each icon slot's result index here.
 */
using UnityEngine;

namespace Game.Gui.Panel
{
    public class CardInfo : MonoBehaviour
    {
        private int openCard;

        public int Card
        {
            get { return openCard; }
            set { openCard = value; }
        }
    }
}
