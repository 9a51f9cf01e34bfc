/*
 * Parses one character-select entry: the character id, an unlock price, an avg number and integer
 * text ids for the unlock message and profile fields such as seiyu, height, birthday and place.
 * Each field is read with ContainsKey and Convert.ToInt32, so an absent key yields 0.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class CharSelectDesignData : DesignData
    {
        /// <summary>
        /// Character this entry belongs to, read from "char".
        /// </summary>
        public int charID;

        public int unlockStrID;

        /// <summary>
        /// An amount rather than a text id, taken from "unlockprice".
        /// </summary>
        public int unlockPrice;

        public int seiyuStrID;

        public int heightStrID;

        public int measurementsStrID;

        public int birthdayStrID;

        public int jrankStrID;

        public int horseStrID;

        public int interestStrID;

        public int favoriteStrID;

        public int placeStrID;

        public int attrStrID;

        public int infoStrID;

        public int avg;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {

            // Convert.ToInt32 parses "12" to 12. An empty or non-numeric value throws
            // FormatException, which leaves every later field of this row unset.
            charID              =  jsonRowData.ContainsKey("char")                 ? Convert.ToInt32(jsonRowData["char"])                : 0;
						
            // The unlock message id comes from the "unlock" key.
            unlockStrID         =  jsonRowData.ContainsKey("unlock")               ? Convert.ToInt32(jsonRowData["unlock"])              : 0;

            unlockPrice         =  jsonRowData.ContainsKey("unlockprice")          ? Convert.ToInt32(jsonRowData["unlockprice"])         : 0;
						
            seiyuStrID          =  jsonRowData.ContainsKey("seiyu")                ? Convert.ToInt32(jsonRowData["seiyu"])               : 0;
						
            heightStrID         =  jsonRowData.ContainsKey("height")               ? Convert.ToInt32(jsonRowData["height"])              : 0;
						
            measurementsStrID   =  jsonRowData.ContainsKey("measurements")         ? Convert.ToInt32(jsonRowData["measurements"])        : 0;
						
            birthdayStrID       =  jsonRowData.ContainsKey("birthday")             ? Convert.ToInt32(jsonRowData["birthday"])            : 0;
						
            jrankStrID          =  jsonRowData.ContainsKey("jrank")                ? Convert.ToInt32(jsonRowData["jrank"])               : 0;

            horseStrID          =  jsonRowData.ContainsKey("horse")                ? Convert.ToInt32(jsonRowData["horse"])            : 0;

            interestStrID       =  jsonRowData.ContainsKey("interest")             ? Convert.ToInt32(jsonRowData["interest"])            : 0;

            favoriteStrID       =  jsonRowData.ContainsKey("favorite")             ? Convert.ToInt32(jsonRowData["favorite"])            : 0;

            placeStrID          =  jsonRowData.ContainsKey("place")                ? Convert.ToInt32(jsonRowData["place"])               : 0;

            attrStrID           =  jsonRowData.ContainsKey("attr")                 ? Convert.ToInt32(jsonRowData["attr"])                : 0;

            infoStrID           =  jsonRowData.ContainsKey("info")                 ? Convert.ToInt32(jsonRowData["info"])                : 0;

            // avg is a plain integer from "avg", 0 when missing.
            avg                 =  jsonRowData.ContainsKey("avg")                  ? Convert.ToInt32(jsonRowData["avg"])                 : 0;
        }
    };
}
