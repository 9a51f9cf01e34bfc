/*
 * Builds, once at construction, a snapshot of every schedule in the design table, resolving each
 * to the current character's lesson, costs and level-up progress through the design tables and the
 * Player singleton, and caching owned counts for the items those lessons need. Every later query
 * reads only that snapshot: GetScheduleListByType filters and sorts, IsAvailable checks type and
 * item ownership, and GetOwnItem returns the cached counts. Changes to the player's lessons or
 * backpack after construction are not seen until a new instance is created.
 */
using System;
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Form;
using Game.Play;
using Game.Form.Row;
using Game.Form.Table;

namespace Game.Schedule
{

    /// <summary>
    /// 日程所用数据
    /// </summary>
    public class ScheduleData
    {
        /// <summary>
        /// One entry per design table id, in table order.
        /// </summary>
        private ScheduleItem[] _scheduleList;
        /// <summary>
        /// Item id to owned count, captured at load time only for items that some resolved lesson
        /// requires.
        /// </summary>
        private Dictionary<int, int> _ownItem;

        public ScheduleData()
        {
            LoadDesignData();
        }

        /// <summary>
        /// 按类型获取日程 type为ScheduleDesignData中的type字段
        /// </summary>
        public List<ScheduleItem> GetScheduleListByType(int type)
        {
            List<ScheduleItem> list = new List<ScheduleItem>();
            for (int i = 0; i < _scheduleList.Length; i++)
            {
                // When type 1 or 2 is requested, entries with no resolved lesson, or whose
                // required item is not owned, are dropped; other requested types skip this check.
                if (type == 1 || type == 2)
                {
                    int lessonId = _scheduleList[i].lessonId;
                    if (lessonId == 0)
                        continue;
                    if (_scheduleList[i].itemId != 0)
                    {
                        int count = GetOwnItem(_scheduleList[i].itemId);
                        if (count <= 0)
                            continue;
                    }
                }

                
                //        资质面板的type 包含了日程面板的type
                if ((type == 2) && (_scheduleList[i].type == 5))
                {
                    // Example: requesting type 2 returns the filtered entries of type 2 and of
                    // type 5, while requesting 5 returns only type 5.
                    list.Add(_scheduleList[i]);
                } else if (_scheduleList[i].type == type)
                {
                    list.Add(_scheduleList[i]);
                }
            }

            // Sorts ascending by sort through ScheduleItem.CompareTo; List.Sort is not stable, so
            // entries with equal sort values may come back in any order.
            list.Sort();
            return list;
        }

        public bool IsAvailable(int scheduleId)
        {
            ScheduleItem item;
            item = GetScheduleItem(scheduleId);
            // Type 4 is never available; for other types, a lesson that needs an item requires at
            // least one owned.
            if (item.type == 4)
                return false;
            if (item.itemId != 0)
            {
                if (GetOwnItem(item.itemId) <= 0)
                    return false;
            }
            return true;
        }

        public ScheduleItem GetScheduleItem(int scheduleId)
        {
            // Linear search returning the first match, or null when the id is absent.
            for (int i = 0; i < _scheduleList.Length; i++)
            {
                if (_scheduleList[i].scheduleId == scheduleId)
                {
                    return _scheduleList[i];
                }
            }
            return null;
        }

        public int GetOwnItem(int itemId)
        {
            // Ids not in the cache count as zero.
            if (_ownItem.ContainsKey(itemId))
            {
                return _ownItem[itemId];
            }
            else
            {
                return 0;
            }
        }

        private void LoadDesignData()
        {
            ScheduleDesignTable scheduleDesignTable = SingletonBase<DesignTableManager>.Instance
                .GetDesignTable<ScheduleDesignTable>();
            LessonDesignTable lessonDesignTable = SingletonBase<DesignTableManager>.Instance
                .GetDesignTable<LessonDesignTable>();

            int[] allId = scheduleDesignTable.GetAllID();

            _scheduleList = new ScheduleItem[allId.Length];
            _ownItem = new Dictionary<int, int>();

            for (int i = 0; i < allId.Length; i++)
            {
                ScheduleDesignData scheduleDesignData = scheduleDesignTable.GetDesignData(allId[i]);
                LessonDesignData lessonDesignData = null;

                //读取数据表
                //判断日程在问题表中对应的课程ID
                int lessonId = 0;
                bool canDoIt = true;

                // Schedules the current character cannot do still get an entry, but with lesson id
                // 0 and no lesson data, so type 1 and type 2 queries drop them.
                if (!scheduleDesignTable.CharCanDoThisSchedule(allId[i],
                    Core.Common.SingletonBase<Player>.Instance.PlayerCommonInfo.CharId))
                {
                    canDoIt = false;
                }

                if (canDoIt)
                {
                    // Type 5 schedules also need a job entry in the player's schedule; without one
                    // they are treated like schedules the character cannot do.
                    if (scheduleDesignData.type == 5) // 副业日程需要felt
                    {
                        if (!Core.Common.SingletonBase<Player>.Instance.PlayerSchedule
                            .HaveJobSchedule(scheduleDesignData.id))
                        {
                            canDoIt = false;
                        }
                        else
                        {
                            lessonId = Core.Common.SingletonBase<Player>.Instance.PlayerEdu
                                .GetCurLesson(scheduleDesignData.id);
                        }
                    }
                    else if (scheduleDesignData.type == 1)
                    {
                        lessonId = Core.Common.SingletonBase<Player>.Instance.PlayerEdu
                            .GetCurLesson(scheduleDesignData.id);
                    }
                }

                // A usable schedule with no current lesson falls back to its classLevel1 lesson.
                if (canDoIt && lessonId == 0)
                {
                    lessonId = scheduleDesignData.classLevel1;
                }

                lessonDesignData = lessonId != 0 ? lessonDesignTable.GetDesignData(lessonId) : null;

                _scheduleList[i] = new ScheduleItem();

                //ScheduleDesignData
                _scheduleList[i].name = lessonDesignData != null
                    ? lessonDesignData.name
                    : scheduleDesignData.name;
                _scheduleList[i].info = scheduleDesignData.info;
                _scheduleList[i].type = scheduleDesignData.type;
                _scheduleList[i].scheduleId = scheduleDesignData.id;
                
                //lessonDesignData
                _scheduleList[i].lessonId = lessonDesignData != null ? lessonDesignData.id : 0;
                _scheduleList[i].iconId = scheduleDesignData.iconId;
                _scheduleList[i].fatigue = lessonDesignData != null ? lessonDesignData.fatigue : 0;
                _scheduleList[i].itemCost = lessonDesignData != null ? lessonDesignData.itemCost : 0;
                _scheduleList[i].itemId = lessonDesignData != null ? lessonDesignData.itemId : 0;
                _scheduleList[i].sort = scheduleDesignData.sort;
                _scheduleList[i].data = lessonDesignData;

                if (lessonDesignData != null)
                {
                    // The sign of moneyCost decides the side: -50 gives moneyCost 50 and moneyGet
                    // 0, while 30 gives moneyCost 0 and moneyGet 30.
                    _scheduleList[i].moneyCost = lessonDesignData.moneyCost < 0 ? -lessonDesignData.moneyCost : 0;
                    _scheduleList[i].moneyGet = lessonDesignData.moneyCost > 0 ? lessonDesignData.moneyCost : 0;    
                    if (lessonDesignData.firstFac == 1) //需要晋级
                    {
                        int times = Core.Common.SingletonBase<Player>.Instance.PlayerEdu.GetScheduleUseTimes(scheduleDesignData.id);
                        int nextLessonId = 0;
                        // The next lesson is the class level after the one matching the current
                        // lesson; a match on classLevel4, or on none, leaves nextLessonId at 0 and
                        // timesToLevelUp at 0.
                        if (scheduleDesignData.classLevel1 == lessonId)
                        {
                            nextLessonId = scheduleDesignData.classLevel2;
                        }
                        else if (scheduleDesignData.classLevel2 == lessonId)
                        {
                            nextLessonId = scheduleDesignData.classLevel3;
                        }
                        else if (scheduleDesignData.classLevel3 == lessonId)
                        {
                            nextLessonId = scheduleDesignData.classLevel4;
                        }

                        if (nextLessonId != 0)
                        {
                            LessonDesignData data = lessonDesignTable.GetDesignData(nextLessonId);
                            int levelUp = data.firstFacV1;
                            // Remaining uses, clamped at zero: firstFacV1 of 10 on the next lesson
                            // with 7 uses so far gives 3, and 12 uses gives 0.
                            _scheduleList[i].timesToLevelUp = levelUp - times > 0 ? levelUp - times : 0;
                        }
                    }
                }

                if (_scheduleList[i].itemId != 0)
                {
                    int itemId = _scheduleList[i].itemId;
                    // Several schedules sharing an item write the same count for it.
                    _ownItem[itemId] = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(itemId);
                }
            }
        }
    }
    #region Item

    /// <summary>
    /// 日程细节
    /// 对应面板上每一日程
    /// </summary>
    public class ScheduleItem : IComparable<ScheduleItem>
    {
        public string name;
        public string info;
        public int type;
        public int scheduleId;
        public int lessonId;
        public int iconId;
        public int fatigue;
        public int moneyCost;
        public int moneyGet;
        public int itemCost;
        public int itemId;
        public int sort;
        /// <summary>
        /// Uses still needed to reach the next class level; stays 0 when no next level applies.
        /// </summary>
        public int timesToLevelUp;
        

        /// <summary>
        /// The resolved lesson row, or null when no lesson applies.
        /// </summary>
        public LessonDesignData data;

        /// <summary>
        /// Orders by sort ascending; a null item sorts before any non-null one.
        /// </summary>
        public int CompareTo(ScheduleItem scheduleItem)
        {
            if (scheduleItem == null)
            {
                return 1;
            }

            return sort.CompareTo(scheduleItem.sort);
        }
    }

    #endregion
}
