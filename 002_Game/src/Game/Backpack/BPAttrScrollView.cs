/*
 * Binds a list of AttrItem to the rows that already sit in the grid, and makes no new rows. On its
 * first call DataBind looks up the scroll view and grid. It gives RowDataBind to the grid as
 * onDragChangeItem, so the grid can rebind rows from the same list. Each row is then filled and
 * shown, or hidden when it has no item, and the layout and scroll position are reset.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using UnityEngine;

namespace Game.Backpack
{
    /// <summary>
    /// The list of changed attributes in the equipment panel: one row of the UICustomGrid below
    /// per attribute, its label showing name, value and change, e.g. "Strength 120 (+5)".
    /// </summary>
    public class BPAttrScrollView : MonoBehaviour
    {
        /// <summary>
        /// The three sections format positive, negative and zero changes: diff 5 gives "+5", -3
        /// gives "-3" and 0 gives "0".
        /// </summary>
        private const string ROW_FORMAT = "{0} {1} ({2:+0;-0;0})";

        private List<AttrItem> _items = new List<AttrItem>();
        private UICustomScrollView _scrollView;
        private UICustomGrid _grid;

        public void DataBind(List<AttrItem> items)
        {
            // The lookups run only once, because a found grid skips them. The scroll view may be
            // missing.
            if (_grid == null)
            {
                _scrollView = GetComponent<UICustomScrollView>();
                _grid = GetComponentInChildren<UICustomGrid>(true);
                _grid.onDragChangeItem = RowDataBind;
            }

            // The list is kept by reference, so later rebinds from the grid read this same list.
            _items = items;
            List<UICustomScrollViewItem> rows = _grid.GetChildList();
            for (int i = 0; i < rows.Count; i++)
            {
                // Rows past the list's end are hidden. With 3 items and 5 rows, rows 3 and 4 turn
                // off.
                rows[i].gameObject.SetActive(RowDataBind(i, rows[i]));
            }
            _grid.Reposition();
            if (_scrollView != null)
            {
                _scrollView.ResetPosition();
            }
        }

        /// <summary>
        /// False for an index outside the list.
        /// </summary>
        private bool RowDataBind(int idx, UICustomScrollViewItem row)
        {
            if (idx < 0 || idx >= _items.Count)
            {
                return false;
            }
            AttrItem item = _items[idx];
            ValueDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>();
            ValueDesignData data = table.GetDesignData(item.attrID);
            UILabel label = row.GetComponentInChildren<UILabel>(true);
            // Without design data the name is empty, giving a label such as " 120 (+5)".
            label.text = string.Format(ROW_FORMAT, data != null ? data.name : string.Empty, item.value, item.diff);
            return true;
        }
    }
}
