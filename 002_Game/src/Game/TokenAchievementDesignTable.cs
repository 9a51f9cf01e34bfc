/*
 * Token achievement table loaded from "token_achievement", which also groups its rows by token.
 * ConvertDesign fills designMap by id and tokenToData by token from the loaded _designList, then
 * clears the list. GetDatasByTokenID reads that grouping, so ConvertDesign must have run first.
 */
using System.Collections.Generic;

using Game.Form.Row;

using UnityEngine;
using TitanUtil;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// С╗цуЅїТѕљтІ▒У«ЙУ«АУАе:
            /// сђљСИ╗жћ«use_id, С╗цуЅїID№╝їproject_name┬Д, share_key, name, done_cond, Reward_Item, Reward_Item_Num№╝ЏсђЉ
            /// </summary>
            public class TokenAchievementDesignTable : DesignTable<TokenAchievementDesignData>
            {
                public TokenAchievementDesignTable()
                {
                    fileName = "token_achievement";
                }

                /// <summary>
                /// Null until ConvertDesign runs with data present.
                /// </summary>
                private Dictionary<int, List<TokenAchievementDesignData>> tokenToData;

                public List<TokenAchievementDesignData> GetDatasByTokenID(int tokenID)
                {
                    // An unknown token gets a new empty list. A known token gets the stored list
                    // itself, so any change the caller makes alters the table's grouping.
                    return tokenToData.ContainsKey(tokenID) ? tokenToData[tokenID] : new List<TokenAchievementDesignData>();
                }

                protected override void ConvertDesign()
                {
                    if (_designList == null)
                    {
                        // With no data, neither map is filled and tokenToData stays null.
                        Log.Warn("table '{0}' data missing.", fileName);
                        return;
                    }

                    tokenToData = new Dictionary<int, List<TokenAchievementDesignData>>();
                    for (int i = 0; i < _designList.Count; i++)
                    {
                        TokenAchievementDesignData tokenAchievementData = _designList[i];
                        designMap.Add(tokenAchievementData.id, tokenAchievementData);
                        if(!tokenToData.ContainsKey(tokenAchievementData.token))
                        {
                            tokenToData[tokenAchievementData.token] = new List<TokenAchievementDesignData>();
                        }
                        // Within each token's list, rows keep their order from the file.
                        tokenToData[tokenAchievementData.token].Add(tokenAchievementData);
                    }
                    // Emptied once its rows have been copied into both maps.
                    _designList.Clear();
                }
            }
        }
    }
}
