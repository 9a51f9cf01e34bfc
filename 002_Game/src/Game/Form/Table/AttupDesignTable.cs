/*
 * Attribute-up table that, for one group, maps each attribute type to the midpoint of its min and
 * max.
 */
using System.Collections.Generic;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class AttupDesignTable : DesignTable<AttupDesignData>
    {
        public AttupDesignTable()
        {
            this.fileName = "attup";
        }

        public Dictionary<int, float> GetAttupByGroupId(int group) 
        {
            Dictionary<int, float> attupMap = new Dictionary<int, float>();
            foreach(int id in designMap.Keys)
            {
                AttupDesignData data = this.designMap[id] as AttupDesignData;
                if(data.group == group)
                {
                    if(!attupMap.ContainsKey(data.type))
                    {
                        // Only the first row met for each type counts. Example: min 10 and max 15
                        // give 12.5, and dividing by 2f keeps the half.
                        attupMap.Add(data.type, (data.min + data.max) / 2f);
                    }
                }
            }
            return attupMap;
        }
    }
}
