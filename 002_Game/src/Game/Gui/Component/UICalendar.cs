/*
 * Draws a calendar page for a game day from design tables: month, weekday, lesson icon and a
 * two-digit day made of number sprites. SetDesignTable must be called before SetCalendar,
 * otherwise SetCalendar logs an error and draws nothing. SetCalendar looks up the day's date row,
 * then maps the month, weekday and each day digit to an icon id. It does this by position in the
 * MonthIcon, WeekIcon and SilverNumberIcon enums, in Enum.GetValues order, and reads the sprite
 * name from the icon table.
 */
using Game.Common;
using Game.Core.Common;
using Game.Form.Row;
using Game.Form.Table;

using System;
using TitanUtil;
using UnityEngine;

namespace Game.Gui.Component
{
    public class UICalendar : MonoBehaviour
    {
        public UISprite dayUnitsSprite;
        public UISprite dayTensSprite;
        public UISprite monthSprite;
        public UISprite monthSpriteBack;
        public UISprite weekSprite;
        public UISprite weekSpriteBack;
        public UISprite classSprite;

        private DateDesignTable _dateTable;
        private IconDesignTable _iconTable;
        
        public int lessonStringId = 188;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnDestroy()
        {
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }
        }


        /// <summary>
        /// Only the date and icon tables are kept.
        /// </summary>
        public void SetDesignTable(DateDesignTable dateTable, IconDesignTable iconTable, SysMsgDesignTable sysMsgTable)
        {
            _dateTable = dateTable;
            _iconTable = iconTable;
        }

        public void SetCalendar(int day)
        {
            // This guard also makes SetDesignTable a precondition; SetClassSprite has no such
            // check.
            if (_dateTable == null || _iconTable == null)
            {
                Log.Error("Design Table Null");
                return;
            }

            DateDesignData data = _dateTable.GetDesignData(day);

            IconDesignData icon;
            // Month 1 picks the first MonthIcon value, so month must be 1 or more and within the
            // enum's length.
            int id = (int)(Enum.GetValues(typeof(MonthIcon)).GetValue(data.month - 1));
            icon = _iconTable.GetDesignData(id);
            monthSprite.spriteName = icon.iconName;
            monthSprite.MakePixelPerfect();
            // Months 1 to 10 get the first background sprite, and 11 and 12 get the second. Only
            // the month sprites are resized with MakePixelPerfect.
            if (data.month <= 10)
            {
                monthSpriteBack.spriteName = "sprite_month_01";
            }
            else
            {
                monthSpriteBack.spriteName = "sprite_month_02";
            }
            monthSpriteBack.MakePixelPerfect();

            id = (int)(Enum.GetValues(typeof(WeekIcon)).GetValue(data.week - 1));
            icon = _iconTable.GetDesignData(id);
            weekSprite.spriteName = icon.iconName;
            // Weekdays 1 to 5 use the first background and 6 and 7 use the second.
            if (data.week <= 5)
            {
                weekSpriteBack.spriteName = "sprite_week_01";
            }
            else
            {
                weekSpriteBack.spriteName = "sprite_week_02";
            }
            int lesson = data.lesson;
            // Week 7 always gets icon id 105, whatever the lesson. On other days, lesson 1 gives
            // 106, lesson 2 gives 107, and any other value gives 0, which means no lesson icon.
            if (data.week != 7)
            {
                if (lesson == 1)
                {
                    id = 106;
                }
                else if (lesson == 2)
                {
                    id = 107;
                }
                else
                {
                    id = 0;
                }
            }
            else
            {
                id = 105;
            }
            if (id != 0)
            {
                icon = _iconTable.GetDesignData(id);
                classSprite.spriteName = icon.iconName;

            }
            else
            {
                // With no lesson, the sprite name is set to the literal "null", not to a null
                // reference.
                classSprite.spriteName = "null";
            }

            // For example, day 23 gives units 3 and tens 2, and each indexes SilverNumberIcon.
            int day_units = data.day % 10;
            int day_tens = data.day / 10;

            id = (int)(Enum.GetValues(typeof(SilverNumberIcon)).GetValue(day_units));
            icon = _iconTable.GetDesignData(id);
            dayUnitsSprite.spriteName = icon.iconName;

            id = (int)(Enum.GetValues(typeof(SilverNumberIcon)).GetValue(day_tens));
            icon = _iconTable.GetDesignData(id);
            dayTensSprite.spriteName = icon.iconName;

        }

        /// <summary>
        /// Overrides the lesson icon after SetCalendar; iconId must exist in the icon table.
        /// </summary>
        public void SetClassSprite(int iconId)
        {
            IconDesignData icon = _iconTable.GetDesignData(iconId);

            classSprite.spriteName = icon.iconName;
        }
    }
}
