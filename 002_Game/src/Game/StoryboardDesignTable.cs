/*
 * Storyboard table loaded from "storyboard". GetGroupClips collects the storyboard names of one
 * group that apply to a given round.
 */
using System.Collections.Generic;

using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// Тјбу«ЌТ«хУљйтю░УАе
            /// </summary>
            public class StoryboardDesignTable : DesignTable<StoryboardDesignData>
            {
                public StoryboardDesignTable()
                {
                    fileName = "storyboard";
                }

                public List<string> GetGroupClips(int group, int round)
                {
                    List<string> list = new List<string>();
                    if(designMap == null)
                    {
                        // A missing designMap yields an empty list, not null.
                        return list;
                    }
                    // The result follows the dictionary's key enumeration order.
                    foreach(int key in designMap.Keys)
                    {
                        StoryboardDesignData data = (StoryboardDesignData)designMap[key];
                        var restrict = data.restrict;
                        // restrict 0 means the row applies to any round; any other value must
                        // equal round. Example: for round 2, rows with restrict 0 or 2 pass and
                        // restrict 1 is skipped.
                        if (restrict != 0 && restrict != round)
                        {
                            continue;
                        }
                        if (data.group == group)
                        {
                            list.Add(data.storyboard_name);
                        }
                    }
                    return list;
                }
            }
        }
    }
}
