using System;
using System.Linq;
using Game.Backpack.Stash;

namespace Game.Backpack
{
    /// <summary>
    /// Backpack items handed to the list views. Sorting is stable, so equal items keep their
    /// order.
    /// </summary>
    public class BPItemInfos
    {
        /// <summary>
        /// Sort orders. Low puts the smallest value first and High the largest; Newest puts new
        /// items first. The refine popup maps its buttons to these in child order from 1.
        /// </summary>
        public enum ComparisonType
        {
            RareLow = 1,
            LevelLow,
            LevelHigh,
            AttackLow,
            AttackHigh,
            PrecisionLow,
            PrecisionHigh,
            DodgeLow,
            DodgeHigh,
            LuckLow,
            LuckHigh,
            CostLow,
            CostHigh,
            Newest,
        }

        private VrItem[] _items;

        public BPItemInfos(VrItem[] items)
        {
            _items = items;
        }

        public int Length
        {
            get { return _items.Length; }
        }

        public VrItem this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// Null when no item has the uid.
        /// </summary>
        public VrItem GetItemByUid(string uid)
        {
            for (int i = 0; i < _items.Length; i++)
            {
                if (_items[i].uid == uid)
                {
                    return _items[i];
                }
            }
            return null;
        }

        public void Sort(ComparisonType type)
        {
            switch (type)
            {
                case ComparisonType.RareLow: SortBy(i => i.itemDesignData.rare, false); break;
                case ComparisonType.LevelLow: SortBy(i => i.lv, false); break;
                case ComparisonType.LevelHigh: SortBy(i => i.lv, true); break;
                case ComparisonType.AttackLow: SortBy(i => i.attack, false); break;
                case ComparisonType.AttackHigh: SortBy(i => i.attack, true); break;
                case ComparisonType.PrecisionLow: SortBy(i => i.precision, false); break;
                case ComparisonType.PrecisionHigh: SortBy(i => i.precision, true); break;
                case ComparisonType.DodgeLow: SortBy(i => i.dodge, false); break;
                case ComparisonType.DodgeHigh: SortBy(i => i.dodge, true); break;
                case ComparisonType.LuckLow: SortBy(i => i.luck, false); break;
                case ComparisonType.LuckHigh: SortBy(i => i.luck, true); break;
                case ComparisonType.CostLow: SortBy(i => i.itemDesignData.cost, false); break;
                case ComparisonType.CostHigh: SortBy(i => i.itemDesignData.cost, true); break;
                case ComparisonType.Newest: SortBy(i => i.newest ? 1 : 0, true); break;
            }
        }

        private void SortBy(Func<VrItem, int> key, bool high)
        {
            _items = high ? _items.OrderByDescending(key).ToArray() : _items.OrderBy(key).ToArray();
        }
    }
}
