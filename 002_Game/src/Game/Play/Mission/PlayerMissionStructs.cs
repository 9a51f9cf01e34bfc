/*
 * Plain data classes that Json.NET fills from the mission server's JSON strings by matching public
 * field names. JobInfo and JobAvg are instead filled by PlayerMission from integer reply
 * arguments.
 */
using System;
using System.Collections.Generic;
using Game.Common;

namespace Game.Play.Mission
{

    public class MissionInfo
    {
        public Int32 id;
        public Int32 prog;
        /// <summary>
        /// Holds a MissionStatus value as an int, compared by casting the enum.
        /// </summary>
        public Int32 status;
        public Int32 start;
        public Int32 deadline;
        public Int32 type;
        public Int32 goal;
    }

    public class RewardAttr
    {
        public Int32 id;
        public Int32 amount;
    }

    public class RewardItem
    {
        public Int32 id;
        public Int32 amount;
    }

    public class PokeInfo
    {
        public Int32 count;
        /// <summary>
        /// The initializers give non-null defaults, so a PokeInfo built by its constructor, or from
        /// JSON that lacks these keys, still has usable objects and lists.
        /// </summary>
        public RewardItem gp = new RewardItem();
        public List<Int32> slot = new List<int>();
        public List<RewardItem> item = new List<RewardItem>();
    }
    public class JobInfo
    {
        public bool abortable;
        public bool refreshable;
        public bool complete;
        public Int32 id;
        public Int32 start;

    }

    public class JobAvg
    {
        public bool complete;
        public Int32 id;
    }

}
