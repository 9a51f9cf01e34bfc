/*
 * Turns one flat row of string-keyed table cells into a mission record with nested groups.
 * DetailParseDesignData overrides the DesignData per-row hook. It reads the text and integer
 * cells, then gathers related prefixed keys into a gameday window, one case, three checks and
 * three rewards. Every missing key falls back to an empty string or zero, so a row that leaves out
 * later checks or rewards still yields three entries in each list, filled with zeros. Integer
 * cells go through Convert.ToInt32, so a present cell whose text is not a number throws a
 * FormatException instead of taking the default.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class MissionDesignData : DesignData
    {
        /// <summary>
        /// Filled from the week_begin, week_end and period cells; each field is zero when its key
        /// is absent.
        /// </summary>
        [System.Serializable]
        public class MissionDesignGamedayData
        {
            public int weekBegin;
            public int weekEnd;
            public int period;
        }

        /// <summary>
        /// Filled from the case_type, case_v1 and case_v2 cells of the same row.
        /// </summary>
        [System.Serializable]
        public class MissionDesignCaseData
        {
            public int type;
            public int v1;
            public int v2;
        }

        /// <summary>
        /// One check condition, filled from keys with a c1_, c2_ or c3_ prefix; cmp comes from the
        /// matching _cmp cell.
        /// </summary>
        [System.Serializable]
        public class MissionDesignCheckData
        {
            public int type;
            public int v1;
            public int v2;
            public int cmp;
        }

        /// <summary>
        /// One reward, filled from keys with an r1_, r2_ or r3_ prefix.
        /// </summary>
        [System.Serializable]
        public class MissionDesignRewardData
        {
            public int type;
            public int v1;
            public int v2;
        }

        public string storyDesc;
        public string objDesc;
        public int type;
        public int exp;
        public int avgBegin;
        public int avgEnd;

        /// <summary>
        /// A new instance is assigned on every parse, so this is not null once
        /// DetailParseDesignData has run.
        /// </summary>
        public MissionDesignGamedayData Gameday;

        public MissionDesignCaseData Case;

        /// <summary>
        /// Holds exactly three entries after parsing, in c1, c2, c3 order, so index 0 is the c1
        /// check.
        /// </summary>
        public List<MissionDesignCheckData> CheckList;

        /// <summary>
        /// Holds exactly three entries after parsing, in r1, r2, r3 order.
        /// </summary>
        public List<MissionDesignRewardData> RewardList;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Text cells are copied unchanged; a missing key gives an empty string rather than
            // null.
            this.storyDesc = jsonRowData.ContainsKey("story_desc") ? jsonRowData["story_desc"] : string.Empty;
            this.objDesc = jsonRowData.ContainsKey("obj_desc") ? jsonRowData["obj_desc"] : string.Empty;
            // Example: a type cell of "12" becomes 12 and a missing type key gives 0, but a cell
            // of "abc" makes Convert.ToInt32 throw and ends the parse.
            this.type = jsonRowData.ContainsKey("type") ? Convert.ToInt32(jsonRowData["type"]) : 0;
            this.exp = jsonRowData.ContainsKey("exp") ? Convert.ToInt32(jsonRowData["exp"]) : 0;
            this.avgBegin = jsonRowData.ContainsKey("avg_begin") ? Convert.ToInt32(jsonRowData["avg_begin"]) : 0;
            this.avgEnd = jsonRowData.ContainsKey("avg_end") ? Convert.ToInt32(jsonRowData["avg_end"]) : 0;

            // The gameday cells have no prefix, so week_begin and period are read beside the
            // top-level fields in the same row.
            this.Gameday = new MissionDesignGamedayData()
            {
                weekBegin = jsonRowData.ContainsKey("week_begin") ? Convert.ToInt32(jsonRowData["week_begin"]) : 0,
                weekEnd = jsonRowData.ContainsKey("week_end") ? Convert.ToInt32(jsonRowData["week_end"]) : 0,
                period = jsonRowData.ContainsKey("period") ? Convert.ToInt32(jsonRowData["period"]) : 0
            };

            // Case keys differ from check and reward keys only by the case_ prefix, so renaming a
            // column means editing the matching string here.
            this.Case = new MissionDesignCaseData()
            {
                type = jsonRowData.ContainsKey("case_type") ? Convert.ToInt32(jsonRowData["case_type"]) : 0,
                v1 = jsonRowData.ContainsKey("case_v1") ? Convert.ToInt32(jsonRowData["case_v1"]) : 0,
                v2 = jsonRowData.ContainsKey("case_v2") ? Convert.ToInt32(jsonRowData["case_v2"]) : 0
            };

            // Three entries are built whatever the row holds; an unused check appears as an entry
            // whose type, v1, v2 and cmp are all zero.
            this.CheckList = new List<MissionDesignCheckData>()
            {
                new MissionDesignCheckData()
                {
                    type = jsonRowData.ContainsKey("c1_type") ? Convert.ToInt32(jsonRowData["c1_type"]) : 0,
                    v1 = jsonRowData.ContainsKey("c1_v1") ? Convert.ToInt32(jsonRowData["c1_v1"]) : 0,
                    v2 = jsonRowData.ContainsKey("c1_v2") ? Convert.ToInt32(jsonRowData["c1_v2"]) : 0,
                    cmp = jsonRowData.ContainsKey("c1_cmp") ? Convert.ToInt32(jsonRowData["c1_cmp"]) : 0
                },
                new MissionDesignCheckData()
                {
                    type = jsonRowData.ContainsKey("c2_type") ? Convert.ToInt32(jsonRowData["c2_type"]) : 0,
                    v1 = jsonRowData.ContainsKey("c2_v1") ? Convert.ToInt32(jsonRowData["c2_v1"]) : 0,
                    v2 = jsonRowData.ContainsKey("c2_v2") ? Convert.ToInt32(jsonRowData["c2_v2"]) : 0,
                    cmp = jsonRowData.ContainsKey("c2_cmp") ? Convert.ToInt32(jsonRowData["c2_cmp"]) : 0
                },
                new MissionDesignCheckData()
                {
                    type = jsonRowData.ContainsKey("c3_type") ? Convert.ToInt32(jsonRowData["c3_type"]) : 0,
                    v1 = jsonRowData.ContainsKey("c3_v1") ? Convert.ToInt32(jsonRowData["c3_v1"]) : 0,
                    v2 = jsonRowData.ContainsKey("c3_v2") ? Convert.ToInt32(jsonRowData["c3_v2"]) : 0,
                    cmp = jsonRowData.ContainsKey("c3_cmp") ? Convert.ToInt32(jsonRowData["c3_cmp"]) : 0
                }
            };

            // Like the checks, the three rewards always exist; a missing r3 group gives an entry
            // with type, v1 and v2 all zero.
            this.RewardList = new List<MissionDesignRewardData>()
            {
                new MissionDesignRewardData()
                {
                    type = jsonRowData.ContainsKey("r1_type") ? Convert.ToInt32(jsonRowData["r1_type"]) : 0,
                    v1 = jsonRowData.ContainsKey("r1_v1") ? Convert.ToInt32(jsonRowData["r1_v1"]) : 0,
                    v2 = jsonRowData.ContainsKey("r1_v2") ? Convert.ToInt32(jsonRowData["r1_v2"]) : 0
                },
                new MissionDesignRewardData()
                {
                    type = jsonRowData.ContainsKey("r2_type") ? Convert.ToInt32(jsonRowData["r2_type"]) : 0,
                    v1 = jsonRowData.ContainsKey("r2_v1") ? Convert.ToInt32(jsonRowData["r2_v1"]) : 0,
                    v2 = jsonRowData.ContainsKey("r2_v2") ? Convert.ToInt32(jsonRowData["r2_v2"]) : 0
                },
                new MissionDesignRewardData()
                {
                    type = jsonRowData.ContainsKey("r3_type") ? Convert.ToInt32(jsonRowData["r3_type"]) : 0,
                    v1 = jsonRowData.ContainsKey("r3_v1") ? Convert.ToInt32(jsonRowData["r3_v1"]) : 0,
                    v2 = jsonRowData.ContainsKey("r3_v2") ? Convert.ToInt32(jsonRowData["r3_v2"]) : 0
                }
            };
        }
    }
}
