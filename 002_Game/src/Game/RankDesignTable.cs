/*
 * Rank table loaded from "rank". GetRankUpAvgId scans every row and returns the avgId of the first
 * row whose charId and rank both match.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// УДњУЅ▓Уљйтю░УАе
            /// </summary>
            public class RankDesignTable : DesignTable<RankDesignData>
            {
                public RankDesignTable()
                {
                    fileName = "rank";
                }

                public int GetRankUpAvgId(int charId, int rank)
                {
                    var ids = GetAllID();
                    foreach(var id in ids)
                    {
                        var data = GetDesignData(id);
                        if (data.charId == charId && data.rank == rank)
                        {
                            return data.avgId;
                        }
                    }
                    // 0 means no row matches this character and rank.
                    return 0;
                }
            }
        }
    }
}
