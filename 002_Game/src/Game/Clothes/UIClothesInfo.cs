/*
 * Fills a clothes info panel from design data: an item icon and name, a row of star sprites for
 * the level, and a list of level and description rows in a scroll view. SetDesc drives the rows;
 * for each ability it calls GetDescString, which looks the ability up in the value or skill design
 * table and formats a system message with what it finds. The setters are independent and may be
 * called in any order, and SetDesc also puts the scroll view's drag amount back to zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;

using Game.Gui.Component;
using Game.Form.Row;
using Game.Form.Table;

namespace Game.Clothes
{
    public class UIClothesInfo : MonoBehaviour
    {
        [SerializeField]
        private ItemIcon _itemIcon = null;

        [SerializeField]
        private UILabel _itemLabel = null;

        /// <summary>
        /// Star sprites in display order; SetLevel fills them starting from index 0.
        /// </summary>
        [SerializeField]
        private List<UISprite> _stars = null;

        /// <summary>
        /// Works in parallel with _skillLabelList: row i uses both lists at index i, so the skill
        /// list must be at least as long as this one.
        /// </summary>
        [SerializeField]
        private List<UILabel> _levelLabelList = null;

        [SerializeField]
        private List<UILabel> _skillLabelList = null;

        [SerializeField]
        UICustomScrollView _scrollView = null;


        void Awake()
        {
        }
        void Start()
        {
        }
        // Update is called once per frame
        void Update()
        {
        }

        public void SetItemIcon(int itemId)
        {
            _itemIcon.SetItemID(itemId);
        }

        public void SetItemName(string name)
        {
            _itemLabel.text = name;
        }

        /// <summary>
        /// Lights the first level stars and dims the rest. For example, level 2 with five stars
        /// gives two "sprite_star" and three "sprite_star_bg". Level 0 or less dims every star, and
        /// a level above the count lights every star.
        /// </summary>
        public void SetLevel(int level)
        {
            for (int i = 0; i < _stars.Count; i++)
            {
                if (i < level)
                {
                    _stars[i].spriteName = "sprite_star";
                }
                else
                {
                    _stars[i].spriteName = "sprite_star_bg";
                }
            }
        }

        public void SetDesc(RefineAbilityDesignData data)
        {
            RefineAbilityDesignData.AbilityDetail[] details = null;
            if (data != null)
            {
                details = data.abilities.ToArray();
            }

            // A null data clears every row. With fewer abilities than rows, the extra rows are
            // cleared. Abilities beyond the row count are not shown.
            for (int i = 0; i < _levelLabelList.Count; i++)
            {
                if (details != null && i < details.Length)
                {
                    _levelLabelList[i].text = string.Format("LV.{0}", details[i].level);
                    _skillLabelList[i].text = GetDescString(details[i]);
                }
                else
                {
                    _levelLabelList[i].text = string.Empty;
                    _skillLabelList[i].text = string.Empty;
                }
            }
            // Reset drag
            _scrollView.SetDragAmount(0f, 0f, false);
        }


        /// <summary>
        /// Builds one row's text. An attr ability formats the add or multiply message with the
        /// value's name and v2, and a skill ability formats the skill message with the skill's
        /// name. Returns empty when the value or skill table is missing, or when the message text
        /// is empty or absent.
        /// </summary>
        private string GetDescString(RefineAbilityDesignData.AbilityDetail ability)
        {
            ValueDesignTable valueDesignTable = DesignTableManager.Instance.GetDesignTable<ValueDesignTable>();
            SkillDesignTable skillDesignTable = DesignTableManager.Instance.GetDesignTable<SkillDesignTable>();
            SysMsgDesignTable sysMsgDesignTable = DesignTableManager.Instance.GetDesignTable<SysMsgDesignTable>();
            if (valueDesignTable == null || skillDesignTable == null)
            {
                return string.Empty;
            }

            int msgId = 0;
            object[] textArg = null;

            if (ability != null && ability.type == RefineAbilityDesignData.AbilityType.attr)
            {
                ValueDesignData valueData = null;
                if (valueDesignTable != null)
                {
                    valueData = valueDesignTable.GetDesignData(ability.group);
                }
                if (valueData != null)
                {
                    // Any v1 other than 1 or 2 leaves msgId at 0 while the arguments are still
                    // set, so message 0 is the one looked up.
                    if (ability.v1 == 1)
                    {
                        msgId = (int)SysMsgID.ItemAbilityAttrAdd;
                    }
                    else if (ability.v1 == 2)
                    {
                        msgId = (int)SysMsgID.ItemAbilityAttrMul;
                    }
                    textArg = new object[] { valueData.name, ability.v2 };
                }
            }
            else if (ability != null && ability.type == RefineAbilityDesignData.AbilityType.skill)
            {
                SkillDesignData skillData = null;
                if (skillDesignTable != null)
                {
                    skillData = skillDesignTable.GetDesignData(ability.group);
                }
                if (skillData != null)
                {
                    msgId = (int)SysMsgID.ItemAbilitySkill;
                    textArg = new object[] { skillData.name };
                }
            }
            if (sysMsgDesignTable != null)
            {
                SysMsgDesignData magData = sysMsgDesignTable.GetDesignData(msgId);
                string rawText = (magData != null) ? (magData.text) : (string.Empty);
                // Only non-empty text is formatted, so a missing message yields string.Empty
                // without calling Format.
                string text = (rawText != string.Empty) ? (string.Format(rawText, textArg)) : (rawText);
                return text;
            }
            return string.Empty;
        }
    }
}
