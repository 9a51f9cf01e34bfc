/*
 * Represents one equippable stash item whose stats come from design tables. The item row, looked
 * up by id in OnIdChange, supplies base stats, rarity and refine group. The level row, looked up
 * whenever lv is set, supplies rarity-indexed percentage bonuses, exp thresholds and feed values.
 * Both paths call UpdateAttrString, which builds the display string only once both rows are
 * loaded, so whichever arrives second fills it in. Equip, lock and new-flag changes are announced
 * through Event, and RefineConsumable and CanEvolve decide which items may be fed into another.
 */
using Game.Backpack.Event;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using UnityEngine;

namespace Game.Backpack.Stash
{
    public class VrItem : Item
    {
        /// <summary>
        /// Hard cap on evolution level applied by maxEvolve, whatever the design row allows.
        /// </summary>
        private const int PROTECTED_MAX_EVOLVE = 8;
        /// <summary>
        /// Receives IS_CARRY_CHANGE, LOCKED_CHANGE and NEWEST_CHANGE from the matching setters;
        /// each assignment dispatches, even when the value does not change.
        /// </summary>
        public EventDispatcher<VrItemEvent> Event = new EventDispatcher<VrItemEvent>();
        private int _lv;
        private bool _isCarry;
        private bool _locked;
        private bool _newest;
        /// <summary>
        /// Cached display text of positive stats, rebuilt by UpdateAttrString; it stays null until
        /// both design rows are present.
        /// </summary>
        private string _attrStr;

        /// <summary>
        /// Sets lv before the other values, so the level design row is loaded during construction;
        /// newest goes through its setter and so dispatches NEWEST_CHANGE inside the constructor.
        /// </summary>
        public VrItem(int iid, int amount, int lv, int maxLv, int exp, int evolve, bool newest)
            : base(iid, amount)
        {
            this.lv = lv;
            this.maxLv = maxLv;
            this.exp = exp;
            this.evolve = evolve;
            this.newest = newest;
        }

        /// <summary>
        /// 進化等級
        /// </summary>
        public int evolve { get; private set; }

        /// <summary>
        /// 強化經驗值
        /// </summary>
        public int exp { get; private set; }

        /// <summary>
        /// 強化等級上限
        /// </summary>
        public int maxLv { get; private set; }

        /// <summary>
        /// 道具設計資料
        /// </summary>
        public ItemDesignData itemDesignData { get; private set; }

        /// <summary>
        /// 對應等級設計資料
        /// </summary>
        public RefineOtherDesignData lvDesignData { get; private set; }

        /// <summary>
        /// 對應能力設計資料
        /// </summary>
        public RefineAbilityDesignData abilityDesignData { get; private set; }

        /// <summary>
        /// 強化等級
        /// </summary>
        public int lv
        {
            get { return _lv; }
            // Private, so every level change passes through here and lvDesignData and attrStr stay
            // in step with _lv.
            private set
            {
                _lv = value;
                RefineOtherDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<RefineOtherDesignTable>();
                // May be null for a level missing from the table; the stat and exp getters then
                // fall back to base stats or zero.
                lvDesignData = table.GetDesignData(_lv);
                UpdateAttrString();
            }
        }

        /// <summary>
        /// 裝備狀態
        /// </summary>
        public bool isCarry
        {
            get { return _isCarry; }
            set
            {
                _isCarry = value;
                Event.Dispatch(VrItemEvent.IS_CARRY_CHANGE, new VrItemEvent(this));
            }
        }

        /// <summary>
        /// 鎖定狀態
        /// </summary>
        public bool locked
        {
            get { return _locked; }
            set
            {
                _locked = value;
                Event.Dispatch(VrItemEvent.LOCKED_CHANGE, new VrItemEvent(this));
            }
        }

        /// <summary>
        /// 新獲得的旗標
        /// </summary>
        public bool newest
        {
            get { return _newest; }
            set
            {
                _newest = value;
                Event.Dispatch(VrItemEvent.NEWEST_CHANGE, new VrItemEvent(this));
            }
        }

        /// <summary>
        /// <para>等級下限經驗值</para>
        /// <para>以此道具等級為主下限</para>
        /// </summary>
        public int minExp
        {
            // Exp threshold of the previous level, used as the lower bound for the current one.
            // Example: at lv 3 it reads row 2's GetLvUp for this rarity; at lv 1 or below there is
            // no previous row and the result is 0.
            get
            {
                RefineOtherDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<RefineOtherDesignTable>();
                RefineOtherDesignData lastLvDesignData = _lv - 1 > 0 ? table.GetDesignData(_lv - 1) : null;
                int min = 0;
                int rare = itemDesignData.rare;
                if (lastLvDesignData != null)
                {
                    min = lastLvDesignData.GetLvUp(rare);
                }
                return min;
            }
        }

        /// <summary>
        /// 等級上限經驗值
        /// </summary>
        public int maxExp
        {
            // Threshold read from the current level's row for this rarity; 0 when that row is
            // missing.
            get
            {
                int max = 0;
                int rare = itemDesignData.rare;
                if (lvDesignData != null)
                {
                    max = lvDesignData.GetLvUp(rare);
                }
                return max;
            }
        }

        /// <summary>
        /// Design evolveMax clamped to PROTECTED_MAX_EVOLVE; evolveMax 10 gives 8, evolveMax 5
        /// gives 5.
        /// </summary>
        public int maxEvolve
        {
            get
            {
                return Mathf.Min(itemDesignData.evolveMax, PROTECTED_MAX_EVOLVE);
            }
        }

        /// <summary>
        /// 提供強化時吸收的經驗值大小
        /// </summary>
        public int refineConsumeExp
        {
            // Exp this item gives when fed: the level row's feed exp for its rarity, plus the
            // design row's v1 only when itemCase is 301. Without a level row the result is 0, and
            // the v1 offset is not added either.
            get
            {
                int resultExp = 0;
                int rare = itemDesignData.rare;
                int itemCaseOffsetExp = 0;

                if (itemDesignData.itemCase == 301)
                {
                    itemCaseOffsetExp = itemDesignData.v1;
                }

                if (lvDesignData != null)
                {
                    resultExp = lvDesignData.GetFeedExp(rare) + itemCaseOffsetExp;
                }
                return resultExp;
            }
        }

        /// <summary>
        /// 提供強化時吸收花費的金錢
        /// </summary>
        public int refineConsumeMoney
        {
            // Money cost of feeding this item, read from the level row by rarity; 0 without a
            // level row.
            get
            {
                int resultMoney = 0;
                int rare = itemDesignData.rare;
                if (lvDesignData != null)
                {
                    resultMoney = lvDesignData.GetFeedMoney(rare);
                }
                return resultMoney;
            }
        }

        /// <summary>
        /// 攻擊力
        /// </summary>
        public int attack
        {
            // Base attack scaled by the level row's percentage for this rarity, then floored.
            // Example: base 33 with a 10 percent bonus gives 33 * 1.1 = 36.3, returned as 36; with
            // no level row the base value is returned unchanged.
            get
            {
                float total = itemDesignData.attack;
                int rare = itemDesignData.rare;
                if (lvDesignData != null)
                {
                    total *= (1.0f + lvDesignData.GetAtk(rare) / 100.0f);
                }
                total = Mathf.Floor(total);
                return (int)total;
            }
        }

        /// <summary>
        /// 命中率
        /// </summary>
        public int precision
        {
            // Same scaling as attack, using the hit base value and the GetHit percentage.
            get
            {
                float total = itemDesignData.hit;
                int rare = itemDesignData.rare;
                if (lvDesignData != null)
                {
                    total *= (1.0f + lvDesignData.GetHit(rare) / 100.0f);
                }
                total = Mathf.Floor(total);
                return (int)total;
            }
        }

        /// <summary>
        /// 迴避
        /// </summary>
        public int dodge
        {
            // Same scaling as attack, using the dodge base value and the GetDodge percentage.
            get
            {
                float total = itemDesignData.dodge;
                int rare = itemDesignData.rare;
                if (lvDesignData != null)
                {
                    total *= (1.0f + lvDesignData.GetDodge(rare) / 100.0f);
                }
                total = Mathf.Floor(total);
                return (int)total;
            }
        }

        /// <summary>
        /// 幸運
        /// </summary>
        public int luck
        {
            // Same scaling as attack, using the luck base value and the GetLuck percentage.
            get
            {
                float total = itemDesignData.luck;
                int rare = itemDesignData.rare;
                if (lvDesignData != null)
                {
                    total *= (1.0f + lvDesignData.GetLuck(rare) / 100.0f);
                }
                total = Mathf.Floor(total);
                return (int)total;
            }
        }

        public string attrStr
        {
            get { return _attrStr; }
        }

        /// <summary>
        /// Reloads the item design row for the current id. When the id has no row it reports
        /// INVALID_ITEM and leaves the other data untouched. Otherwise it picks the refine ability
        /// row for the item's refine group, using null when the group is 0, and rebuilds attrStr.
        /// </summary>
        protected override void OnIdChange() 
        {
            ItemDesignTable itemDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            itemDesignData = itemDesignTable.GetDesignData(id);
            if (itemDesignData == null)
            {
                GetError(ItemExceptionNo.INVALID_ITEM, id);
                return;
            }
            
            // reset ability if necessary
            if (itemDesignData.refineGroup != 0)
            {
                RefineAbilityDesignTable refineAbilityDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<RefineAbilityDesignTable>();
                abilityDesignData = refineAbilityDesignTable.GetDesignData(itemDesignData.refineGroup);
            }
            else
            {
                abilityDesignData = null;
            }

            UpdateAttrString();
        }

        /// <summary>
        /// Writes 'name+value ' for each positive stat in the order attack, dodge, precision, luck,
        /// with names taken from the value table keyed by BattleAttrType. The third entry written
        /// starts a new line, so four positive stats give two per line, while attack plus luck
        /// alone stay on one line. Every entry keeps a trailing space.
        /// </summary>
        public void UpdateAttrString()
        {
            // Both rows are needed because the stat getters read the base values and the level
            // bonus; the previous string is kept in that case.
            if (itemDesignData == null || lvDesignData == null)
            {
                return;
            }
            ValueDesignTable valueDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>();
            ValueDesignData valueData = null;
            // Counts entries already written; the value 2 triggers the line break.
            int attrIdx = 0;
            // Reset before appending so a rebuild never keeps entries from a previous level or id.
            _attrStr = string.Empty;

            if (this.attack > 0)
            {
                valueData = valueDesignTable.GetDesignData((int)(Play.Attrs.BattleAttrType.Attack));
                _attrStr = string.Format("{0}{1}+{2} ", _attrStr, valueData.name, this.attack);
                attrIdx++;
            }
            if (this.dodge > 0)
            {
                valueData = valueDesignTable.GetDesignData((int)(Play.Attrs.BattleAttrType.Dodge));
                _attrStr = string.Format("{0}{1}+{2} ", _attrStr, valueData.name, this.dodge);
                attrIdx++;
            }
            if (this.precision > 0)
            {
                valueData = valueDesignTable.GetDesignData((int)(Play.Attrs.BattleAttrType.Precision));
                if (attrIdx == 2)
                {
                    _attrStr = string.Format("{0}\n{1}+{2} ", _attrStr, valueData.name, this.precision);
                }
                else 
                {
                    _attrStr = string.Format("{0}{1}+{2} ", _attrStr, valueData.name, this.precision);
                }
                attrIdx++;
            }
            if (this.luck > 0)
            {
                valueData = valueDesignTable.GetDesignData((int)(Play.Attrs.BattleAttrType.Luck));
                if (attrIdx == 2)
                {
                    _attrStr = string.Format("{0}\n{1}+{2} ", _attrStr, valueData.name, this.luck);
                }
                else
                {
                    _attrStr = string.Format("{0}{1}+{2} ", _attrStr, valueData.name, this.luck);
                }
                attrIdx++;
            }
        }

        /// <summary>
        /// Only items that are neither equipped nor locked may be fed into another item.
        /// </summary>
        public bool RefineConsumable()
        {
            return !isCarry && !locked;
        }

        /// <summary>
        /// A feed qualifies when it has the same item id as the source, or when its design row has
        /// itemCase 302 and v1 is either 0, meaning any type, or equal to the source's type;
        /// everything else is refused.
        /// </summary>
        public static bool CanEvolve(VrItem source, VrItem feed)
        {
            if (source.id == feed.id)
            {
                return true;
            }

            if (feed.itemDesignData.itemCase == 302)
            {
                if (feed.itemDesignData.v1 == 0)
                {
                    return true;
                }
                if (feed.itemDesignData.v1 == source.itemDesignData.type)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
