using Game.Backpack.Stash;
using Game.Gui.Component;
using UnityEngine;

namespace Game.Backpack
{
    /// <summary>
    /// A backpack list slot; it shows the icon of the item it holds, or an empty icon.
    /// </summary>
    public class BPItem : MonoBehaviour
    {
        private VrItem _sourceItem;
        private ItemIcon _itemIcon;

        public VrItem sourceItem
        {
            get { return _sourceItem; }
            set
            {
                _sourceItem = value;
                if (_itemIcon == null)
                {
                    _itemIcon = GetComponentInChildren<ItemIcon>(true);
                }
                if (_itemIcon == null)
                {
                    return;
                }
                if (_sourceItem == null)
                {
                    _itemIcon.SetEmpty();
                }
                else
                {
                    _itemIcon.SetItemData(_sourceItem.itemDesignData);
                }
            }
        }
    }
}
