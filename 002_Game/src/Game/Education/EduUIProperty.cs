/*
 * Drives one attribute row in the education UI. Show looks the property up in ValueDesignTable,
 * fills in its name and icon, shows an up or down arrow by the sign of the change, and spells the
 * magnitude with digit sprites. The five-argument Show also adds a friend-bonus overlay when the
 * friend's bonus property matches the row. Every Show starts with Clear, which runs Init lazily,
 * so a row can be filled before OnEnable fires. Hide is only Clear.
 */
using System;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play.Achievement;

namespace Game.Education
{
    public class EduUIProperty : MonoBehaviour
    {

        [SerializeField]
        private UISprite     iconSpr;
        [SerializeField]
        private UILabel      attrNameLbl;
        [SerializeField]
        private GameObject   arrowUp;
        [SerializeField]
        private GameObject   arrowDown;
        [SerializeField]
        private GameObject   friendHelp;
        [SerializeField]
        private UISprite     friendIcon;
        [SerializeField]
        private UILabel      friendUp;
        [SerializeField]
        private UISprite[]   numSprs        = new UISprite[2];
        private AssignAtlasCtrl _iconCtrl;
        private AssignAtlasCtrl _friendIconCtrl;

        private const string NUM_SPRITE_NAME = "nbr_{0}";

        private bool        _initDone;
        /// <summary>
        /// Tweens found on friendHelp are fetched once and kept across UnInit, so later Init calls
        /// skip fetching them again.
        /// </summary>
        private UITweener[] tws;

        private void OnEnable()
        {
            Init();
        }

        private void OnDestroy()
        {
            UnInit();
        }

        private void Init()
        {
            if (_initDone)
            {
                return;
            }

            _initDone = true;
            _iconCtrl = iconSpr.gameObject.GetAddComponent<AssignAtlasCtrl>();
            if (friendHelp != null)
            {
                if (tws == null || tws.Length == 0)
                {
                    // friendHelp is switched on before its tweeners are read; Clear hides it
                    // again.
                    friendHelp.SetActive(true);
                    tws = friendHelp.GetComponents<UITweener>();
                }
            }
            if (friendIcon != null && _friendIconCtrl == null)
            {
                _friendIconCtrl = friendIcon.gameObject.GetAddComponent<AssignAtlasCtrl>();
            }
        }

        private void UnInit()
        {
            if (_initDone)
            {
                // Only the icon controller and the flag are reset. tws and _friendIconCtrl stay,
                // so the next Init re-fetches just the icon controller.
                _iconCtrl = null;
                _initDone = false;
            }
        }

        private void Clear()
        {
            Init();
            _iconCtrl.gameObject.SetActive(false);
            arrowUp.SetActive(false);
            arrowDown.SetActive(false);
            attrNameLbl.text = string.Empty;
            for(int i=0;i< numSprs.Length;i++)
            {
                numSprs[i].gameObject.SetActive(false);
            }

            if (tws != null)
            {
                for(int i=0;i<tws.Length;i++)
                {
                    // Rewinds the friend tweens so the next Play(true) starts from the first
                    // frame.
                    tws[i].ResetToBeginning();
                }
            }
            if (friendHelp != null)
            {
                friendHelp.SetActive(false);
            }
        }

        public void Hide()
        {
            Clear();
        }

        public void Show(int propertyID,int val,int friendBID, int bVal, int charIcon)
        {
            // The two-argument Show clears the row first, so the overlay below is rebuilt on every
            // call.
            Show(propertyID, val);
            if (friendBID == propertyID)
            {
                if (friendHelp != null)
                {
                    friendHelp.SetActive(true);
                }
                if (_friendIconCtrl != null)
                {
                    // A charIcon of 0 hides the character sprite instead of leaving the previous
                    // icon visible.
                    if(charIcon!=0)
                    {
                        _friendIconCtrl.SetIconAtlasById(charIcon);
                        friendIcon.gameObject.SetActive(true);
                    }
                    else
                    {
                        friendIcon.gameObject.SetActive(false);
                    }
                   
                }
                if (friendUp != null)
                {
                    // The bonus always carries a plus sign: bVal 5 and -5 both give "+5".
                    friendUp.text = string.Format("+{0}", Math.Abs(bVal));
                    friendUp.gameObject.SetActive(true);
                }
                for (int i = 0; tws != null && i < tws.Length; i++)
                {
                    tws[i].Play(true);
                }
            }
        }

        public void Show(int propertyID, int val)
        {
            Clear();
            ValueDesignTable table = SingletonBase<Core.Form.DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>();
            // An unknown ID leaves the row fully cleared by Clear above.
            if (!table.IsIDExist(propertyID))
            {
                return;
            }
            ValueDesignData valueData = table.GetDesignData(propertyID);
            attrNameLbl.text = valueData.name;
            int iconID = valueData.icon;
            if (iconID > 0)
            {
                _iconCtrl.SetIconAtlasById(iconID);
                _iconCtrl.gameObject.SetActive(true);
            }
            // A val of 0 shows neither arrow but still shows the digit 0.
            if (val > 0)
            {
                arrowUp.SetActive(true);
            }
            else if (val < 0)
            {
                arrowDown.SetActive(true);
            }
            // The arrows carry the sign, so only the magnitude is spelled. For example, -35 gives
            // "35", which becomes the sprites "nbr_3" and "nbr_5".
            string valStr = Math.Abs(val).ToString();
            for (int i = 0; i < valStr.Length && i < numSprs.Length; i++)
            {
                numSprs[i].spriteName = string.Format(NUM_SPRITE_NAME, valStr[i]);
                numSprs[i].gameObject.SetActive(true);
            }
        }
    }
}
