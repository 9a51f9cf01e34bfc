/*
 * A backpack sub-panel that, each time it is entered, fills its scroll view with the player's
 * items of the first tab's types.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Backpack
{
    public sealed class PanelBackpackItem : BPSubPanelBase
    {
        [SerializeField]
        private BPUIScrollView itemScrollView;
        /// <summary>
        /// Item types per tab; only the first entry, potions and interaction items, is read.
        /// </summary>
        private readonly List<ItemType[]> _tabItemTypes = new List<ItemType[]> {new []{ItemType.Potion, ItemType.Interaction}};
        private bool isEnter
        {
            get { return state == State.Entered; }
        }
        protected override void OnInit()
        {
           
        }

        protected override void OnUnInit()
        {
        }

        protected override void OnEnter()
        {
            InitUI();
        }

        protected override void OnExit()
        {
          
        }

        void InitUI()
        {
            // With no backpack, binding is skipped.
            if (playerBackpack != null)
            {
                itemScrollView.DataBind(playerBackpack.GetElseItemList(_tabItemTypes[0]));
            }
        }
    }
}
