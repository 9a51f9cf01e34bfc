/*
 * Holds one touch interaction row: the character and item involved, which part is touched and how,
 * a threshold, and score, expression, voice and dialogue ids for the success and failed outcomes.
 * All thirteen fields are ints read through the shared DesignData helper with 0 passed as the
 * fallback.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class IATouchDesignData : DesignData
    {
        public int charId;
        public int itemId;
        public int touchPart;
        public int touchType;
        public int threshold;
        /// <summary>
        /// The success and failed groups mirror each other: a key success_X fills successX and a
        /// key failed_X fills failedX.
        /// </summary>
        public int successScore;
        public int successExpression;
        public int successVoice;
        public int successDialogue;
        public int failedScore;
        public int failedExpression;
        public int failedVoice;
        public int failedDialogue;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.charId = GetValueFromJsonRowData<int>(jsonRowData, "char_id", 0);
            this.itemId = GetValueFromJsonRowData<int>(jsonRowData, "item_id", 0);
            this.touchPart = GetValueFromJsonRowData<int>(jsonRowData, "touch_part", 0);
            this.touchType = GetValueFromJsonRowData<int>(jsonRowData, "touch_type", 0);
            // threshold is stored exactly as read; nothing in this class compares it with the
            // scores.
            this.threshold = GetValueFromJsonRowData<int>(jsonRowData, "threshold", 0);
            this.successScore = GetValueFromJsonRowData<int>(jsonRowData, "success_score", 0);
            this.successExpression = GetValueFromJsonRowData<int>(jsonRowData, "success_expression", 0);
            this.successVoice = GetValueFromJsonRowData<int>(jsonRowData, "success_voice", 0);
            this.successDialogue = GetValueFromJsonRowData<int>(jsonRowData, "success_dialogue", 0);
            this.failedScore = GetValueFromJsonRowData<int>(jsonRowData, "failed_score", 0);
            this.failedExpression = GetValueFromJsonRowData<int>(jsonRowData, "failed_expression", 0);
            this.failedVoice = GetValueFromJsonRowData<int>(jsonRowData, "failed_voice", 0);
            this.failedDialogue = GetValueFromJsonRowData<int>(jsonRowData, "failed_dialogue", 0);
        }
    }
}
