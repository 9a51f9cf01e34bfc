/*
 * Holds a character interaction row: a character id, a term, a condition with a comparison code
 * and a value, and three numbered sets of face, voice and dialogue ids. Every field is an int
 * converted with Convert.ToInt32 when its key is present, and it stays 0 when the key is absent.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class HInterActiveDesignData : DesignData
    {
        public int char_id;
        public int term;
        public int condition;
        public int compare;
        public int value;
        public int char_face1;
        public int char_voice1;
        /// <summary>
        /// The dialogue ids are filled from the row keys string1, string2 and string3, not from
        /// char_dialogueN keys, so the data file must use those column names.
        /// </summary>
        public int char_dialogue1;
        public int char_face2;
        public int char_voice2;
        public int char_dialogue2;
        public int char_face3;
        public int char_voice3;
        public int char_dialogue3;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Convert.ToInt32 throws FormatException on a present value that is not a number, such
            // as "abc" or an empty cell. It throws OverflowException on a value outside the int
            // range. Either way, one bad cell stops parsing of the whole row.
            this.char_id = jsonRowData.ContainsKey("char_id") ? Convert.ToInt32(jsonRowData["char_id"]) : 0;
            this.term = jsonRowData.ContainsKey("term") ? Convert.ToInt32(jsonRowData["term"]) : 0;
            this.condition = jsonRowData.ContainsKey("condition") ? Convert.ToInt32(jsonRowData["condition"]) : 0;
            this.compare = jsonRowData.ContainsKey("compare") ? Convert.ToInt32(jsonRowData["compare"]) : 0;
            this.value = jsonRowData.ContainsKey("value") ? Convert.ToInt32(jsonRowData["value"]) : 0;
            this.char_face1 = jsonRowData.ContainsKey("char_face1") ? Convert.ToInt32(jsonRowData["char_face1"]) : 0;
            this.char_face2 = jsonRowData.ContainsKey("char_face2") ? Convert.ToInt32(jsonRowData["char_face2"]) : 0;
            this.char_face3 = jsonRowData.ContainsKey("char_face3") ? Convert.ToInt32(jsonRowData["char_face3"]) : 0;
            this.char_voice1 = jsonRowData.ContainsKey("char_voice1") ? Convert.ToInt32(jsonRowData["char_voice1"]) : 0;
            this.char_voice2 = jsonRowData.ContainsKey("char_voice2") ? Convert.ToInt32(jsonRowData["char_voice2"]) : 0;
            this.char_voice3 = jsonRowData.ContainsKey("char_voice3") ? Convert.ToInt32(jsonRowData["char_voice3"]) : 0;
            this.char_dialogue1 = jsonRowData.ContainsKey("string1") ? Convert.ToInt32(jsonRowData["string1"]) : 0;
            this.char_dialogue2 = jsonRowData.ContainsKey("string2") ? Convert.ToInt32(jsonRowData["string2"]) : 0;
            this.char_dialogue3 = jsonRowData.ContainsKey("string3") ? Convert.ToInt32(jsonRowData["string3"]) : 0;
        }
    }
}
