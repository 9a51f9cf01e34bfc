/*
 * Carries an AVG panel event: type constants plus either an avg/event id pair or a shop,
 * background and character set, depending on the constructor. Fields a constructor does not set
 * keep their defaults.
 */
using System;
using Game.Avg;
using Game.Core.Event;
using Game.Play.Shop;
using UnityEngine;

namespace Game.Gui.Panel
{
    public class PanelAvgEvent : EventBase
    {
        public const int PLAY_COMPLETE = 2;
        public const int OPEN_SHOP = 3;

        public PanelAvgEvent()
        {
            this._avgID = this._eventID = 0;
        }
        public PanelAvgEvent(int avgID, int eventID)
        {
            this._avgID = avgID;
            this._eventID = eventID;
        }
        /// <summary>
        /// AvgID and EventID stay 0 for a shop event.
        /// </summary>
        public PanelAvgEvent(ShopId shopID, int bgID, AvgCharCtrl avgChar)
        {
            this._shopID = shopID;
            this._bgID = bgID;
            this._avgChar = avgChar;
        }

        public int AvgID { get { return this._avgID; } }
        public int EventID { get { return this._eventID; } }
        public ShopId ShopID { get { return this._shopID; } }
        public int BgID { get { return this._bgID; } }
        public AvgCharCtrl Char { get { return this._avgChar; } }

        private int _avgID;
        private int _eventID;
        private ShopId _shopID;
        private int _bgID;
        private AvgCharCtrl _avgChar;
    }
}
