/*
 * Shows one refine ability of an item as a row with a localized description, a level label and a
 * disabled overlay. The description goes through a UILabelString text id and its format
 * parameters, chosen from the ability's type. Attribute abilities use the value's name and amount,
 * and skill abilities use the skill's name. An ability that is null or has no table data gets id 0
 * and no parameters.
 */
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using UnityEngine;

namespace Game.Backpack
{
    public class BPUIEquipmentAbility : MonoBehaviour
    {
        /// <summary>
        /// Produces for example "LV5" for level 5.
        /// </summary>
        private const string LV_FORMAT = "LV{0}";
        [SerializeField]
        private UILabel descLbl;
        [SerializeField]
        private UILabel lvLbl;
        [SerializeField]
        private UISprite disableSpr;

        private UILabelString _descLbl;
        private bool _initDone = false;

        #region Main
        #endregion

        #region Public
        #endregion

        #region Protected
        #endregion

        #region Private

        private void Init()
        {
            if (_initDone)
            {
                return;
            }
            _initDone = true;
            // Without an assigned label, the UILabel on this same object is used.
            if (descLbl == null)
            {
                descLbl = GetComponent<UILabel>();
            }
            _descLbl = descLbl.gameObject.GetAddComponent<UILabelString>();
        }

        private void SetDesc(RefineAbilityDesignData.AbilityDetail ability)
        {
            ValueDesignTable valueDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>();
            SkillDesignTable skillDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SkillDesignTable>();
            // These stay 0 and null unless one of the branches below finds table data.
            int id = 0;
            object[] param = null;
            if (ability != null && ability.type == RefineAbilityDesignData.AbilityType.attr)
            {
                ValueDesignData valueData = null;
                if (valueDesignTable != null)
                {
                    valueData = valueDesignTable.GetDesignData(ability.group);
                }
                if (valueData != null)
                {
                    // For an attribute the text id is chosen by v1, and the parameters are the
                    // value's name and v2. Example: v1 1, v2 15 gives id 302 with parameters
                    // {name, 15}. Any v1 other than 1 or 2 keeps id 0 but still sets parameters.
                    if (ability.v1 == 1) //正数，需要加+号
                    {
                        id = 302;
                    }
                    else if (ability.v1 == 2) //负数，直接赋值，自带-号
                    {
                        id = 303;
                    }
                    param = new object[] { valueData.name, ability.v2 };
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
                    // Skill abilities use one fixed text id with the skill's name as their only
                    // parameter.
                    id = 301;
                    param = new object[] { skillData.name };
                }
            }
            _descLbl.SetNewIdAndChangeText(id, param);
        }
        #endregion

        #region Data
        #endregion

        /// <summary>
        /// Shorthand for level 0 and not enabled, so the disabled overlay shows.
        /// </summary>
        public void Set(RefineAbilityDesignData.AbilityDetail ability)
        {
            Set(ability, 0, false);
        }
        public void Set(RefineAbilityDesignData.AbilityDetail ability, int lv, bool enable)
        {
            if (!_initDone)
            {
                Init();
            }

            SetDesc(ability);
            if (lvLbl != null)
            {
                lvLbl.text = string.Format(LV_FORMAT, lv);
            }
            if (disableSpr != null)
            {
                // The overlay is visible when the ability is not enabled.
                disableSpr.enabled = !enable;
            }
        }

        /// <summary>
        /// Clears the description to id 0, shows "LV0" and shows the disabled overlay, so an unused
        /// ability slot reads as empty.
        /// </summary>
        public void Reset()
        {
            Set(null, 0, false);
        }
    }
}
