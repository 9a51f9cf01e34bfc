/*
 * Schedule table loaded from "schedule", plus a check of whether a character may take a given
 * schedule.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// УАїуеІУ«ЙУ«АУАе
            /// </summary>
            public class ScheduleDesignTable : DesignTable<ScheduleDesignData>
            {
                public ScheduleDesignTable()
                {
                    fileName = "schedule";
                }

                /// <summary>
                /// A row lists up to three allowed characters in charCond1 to charCond3; all three
                /// 0 means anyone may take it. Example: conditions 3, 0, 0 allow only charID 3. An
                /// id with no row returns false.
                /// </summary>
                public bool CharCanDoThisSchedule(int id, int charID)
                {
                    ScheduleDesignData tempData = GetDesignData(id);
                    if (tempData == null)
                    {
                        return false;
                    }
                    //уЕ║тљїтцЕуџётљЇтГЌ
                    if (tempData.charCond1 == 0 && tempData.charCond2 == 0 && tempData.charCond3 == 0)
                    {
                        return true;
                    }
                    //ТюЅуЅ╣т«џTCУДњУЅ▓т░▒тЈ»С╗ЦТЅДУАї
                    return (tempData.charCond1 == charID ||
                            tempData.charCond2 == charID ||
                            tempData.charCond3 == charID);
                }
            }
        }
    }
}
