/*
 * Reads one schedule entry row. The integer fields come through the base helper with zero passed
 * as fallback: icon id, type, three character conditions, sort order, education scene, four class
 * levels, deadline, use count, and the day and weekday work values. The name and info text are
 * then read straight from the row. Several fields come from columns with different names, so a
 * column rename must be matched in the key strings here.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class ScheduleDesignData : DesignData
    {
        public string name;
        public int type;
        public int charCond1;
        public int charCond2;
        public int charCond3;
        public int sort;
        public int eduScene;
        public int classLevel1;
        public int classLevel2;
        public int classLevel3;
        public int classLevel4;
        public int iconId;
        public string info;
        public int deadline;
        public int useTimes;
        public int workInDay;
        public int workInWeekday1;
        public int workInWeekday2;
        public int workInWeekday3;
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // iconId is read from the icon column.
            this.iconId = DesignData.GetValueFromJsonRowData<int>(jsonRowData,"icon", 0);
            this.type = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "type", 0);
            this.charCond1 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "char_cond1", 0);
            this.charCond2 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "char_cond2", 0);
            this.charCond3 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "char_cond3", 0);
            this.sort = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "sort", 0);
            this.eduScene = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "edu_scene", 0);
            this.classLevel1 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "class_level1", 0);
            this.classLevel2 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "class_level2", 0);
            this.classLevel3 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "class_level3", 0);
            this.classLevel4 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "class_level4", 0);
            this.deadline = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "deadline", 0);
            // useTimes is read from the times column and workInDay from work_one_day; the weekday
            // fields read work_weekday1 to work_weekday3.
            this.useTimes = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "times", 0);
            this.workInDay = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "work_one_day", 0);
            this.workInWeekday1 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "work_weekday1", 0);
            this.workInWeekday2 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "work_weekday2", 0);
            this.workInWeekday3 = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "work_weekday3", 0);

            // The text cells are read without the helper; info takes the class_info column, and a
            // missing key gives an empty string.
            this.name = jsonRowData.ContainsKey("name") ? jsonRowData["name"] : string.Empty;
            this.info = jsonRowData.ContainsKey("class_info") ? jsonRowData["class_info"] : string.Empty;

        }
    }
}
