/*
 * Holds up to five slots, each a target id with an event id and a CG id, read from keys such as
 * target1, event_id1 and cg_id1. The parse override fills all fifteen ints slot by slot. It
 * converts each present value with Convert.ToInt32 and leaves 0 for absent keys. The slots are
 * plain fields, not an array, so code reading them must name each numbered field.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class IATargetDesignData : DesignData
    {
        /// <summary>
        /// The digit in each field name matches the row key suffix, so slot 3 comes from target3,
        /// event_id3 and cg_id3.
        /// </summary>
        public int target1;
        public int eventId1;
        public int cgId1;

        public int target2;
        public int eventId2;
        public int cgId2;
        
        public int target3;
        public int eventId3;
        public int cgId3;
        
        public int target4;
        public int eventId4;
        public int cgId4;
        
        public int target5;
        public int eventId5;
        public int cgId5;
        
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // An absent key leaves 0, and that is the only empty-slot marker this parser produces.
            // For example, a row with only target1 and target2 yields slots 3 to 5 all zero.
            this.target1 = jsonRowData.ContainsKey("target1") ? Convert.ToInt32(jsonRowData["target1"]) : 0;
            this.eventId1 = jsonRowData.ContainsKey("event_id1") ? Convert.ToInt32(jsonRowData["event_id1"]) : 0;
            this.cgId1 = jsonRowData.ContainsKey("cg_id1") ? Convert.ToInt32(jsonRowData["cg_id1"]) : 0;

            this.target2 = jsonRowData.ContainsKey("target2") ? Convert.ToInt32(jsonRowData["target2"]) : 0;
            this.eventId2 = jsonRowData.ContainsKey("event_id2") ? Convert.ToInt32(jsonRowData["event_id2"]) : 0;
            this.cgId2 = jsonRowData.ContainsKey("cg_id2") ? Convert.ToInt32(jsonRowData["cg_id2"]) : 0;
            
            this.target3 = jsonRowData.ContainsKey("target3") ? Convert.ToInt32(jsonRowData["target3"]) : 0;
            this.eventId3 = jsonRowData.ContainsKey("event_id3") ? Convert.ToInt32(jsonRowData["event_id3"]) : 0;
            this.cgId3 = jsonRowData.ContainsKey("cg_id3") ? Convert.ToInt32(jsonRowData["cg_id3"]) : 0;
            
            this.target4 = jsonRowData.ContainsKey("target4") ? Convert.ToInt32(jsonRowData["target4"]) : 0;
            this.eventId4 = jsonRowData.ContainsKey("event_id4") ? Convert.ToInt32(jsonRowData["event_id4"]) : 0;
            this.cgId4 = jsonRowData.ContainsKey("cg_id4") ? Convert.ToInt32(jsonRowData["cg_id4"]) : 0;
            
            this.target5 = jsonRowData.ContainsKey("target5") ? Convert.ToInt32(jsonRowData["target5"]) : 0;
            this.eventId5 = jsonRowData.ContainsKey("event_id5") ? Convert.ToInt32(jsonRowData["event_id5"]) : 0;
            this.cgId5 = jsonRowData.ContainsKey("cg_id5") ? Convert.ToInt32(jsonRowData["cg_id5"]) : 0;
        }
    }
}
