/*
 * One node in an achievement tree, holding state flags, the design row and a child list that
 * InsertChild keeps sorted by ID without duplicates.
 */
using System.Collections.Generic;

namespace Game.Play.Achievement
{
    /// <summary>
    /// 成就
    /// </summary>
    public sealed class Achievement
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int ID;
        /// <summary>
        /// 状态
        /// </summary>
        public bool IsAchieved;
        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsOpened;
        
        /// <summary>
        /// 是否可领奖
        /// </summary>
        public bool IsUnrewarded;
        /// <summary>
        /// 配置数据
        /// </summary>
        public Form.Row.AchievementDesignData Design;
        /// <summary>
        /// 拥有的子成就
        /// </summary>
        public List<Achievement> Children;

        /// <summary>
        /// 获取是否有父亲
        /// </summary>
        public bool HasParent
        {
            // Reads the design row, so Design must be set before this is used. A ParentID of 0 or
            // less means the node is a root.
            get { return Design.ParentID > 0; }
        }
        /// <summary>
        /// 获取是否有子孙
        /// </summary>
        public bool HasChildren
        {
            get { return Children != null && Children.Count > 0; }
        }

        /// <summary>
        /// 插入新的子成就
        /// </summary>
        public void InsertChild(Achievement child)
        {
            if (Children == null)
            {
                Children = new List<Achievement>();
            }
            // With children [3, 7], inserting 5 passes 3, finds 7 greater and inserts at index 1,
            // giving [3, 5, 7]. Inserting 7 returns and keeps the existing node, and inserting 9
            // falls through to Add. This holds only while Children is changed through this method,
            // since the field is public.
            for (int i = 0; i < Children.Count; ++i)
            {
                if (Children[i].ID == child.ID)
                {
                    return;
                }
                if (Children[i].ID > child.ID)
                {
                    Children.Insert(i, child);
                    return;
                }
            }

            Children.Add(child);
        }
    }
}
