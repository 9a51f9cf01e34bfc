/*
 * Stores one expression string per row, copied straight from the "expression" key, or an empty
 * string when the row lacks that key.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class ExpressionDesignData : DesignData
    {
        public string expression;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.expression = jsonRowData.ContainsKey("expression") ? jsonRowData["expression"] : string.Empty;
        }
    }
}
