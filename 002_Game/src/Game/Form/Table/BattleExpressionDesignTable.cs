/*
 * Battle expression table, searched by animation clip name to find a motion id and that motion's
 * charge or swap flag.
 */
using Game.Form.Row;

namespace Game.Form.Table
{
    public class BattleExpressionDesignTable : DesignTable<BattleExpressionDesignData>
    {
        public BattleExpressionDesignTable()
        {
            this.fileName = "battle_expression";
        }

        /// <summary>
        /// Scans every id in a linear pass. It returns the first matching id in key order, or 0 if
        /// no row's clip equals the name.
        /// </summary>
        public int GetMotionIdByClip(string clip)
        {
            var artIds = GetAllID();
            for (int i = 0; i < artIds.Length; i++)
            {
                var data = GetDesignData(artIds[i]);
                if (clip == data.clip)
                {
                    return artIds[i];
                }
            }
            return 0;
        }

        public bool IsChargeClip(string clip)
        {
            int motionId = GetMotionIdByClip(clip);
            // A miss gives 0 from GetMotionIdByClip, so this check returns false unless a row with
            // id 0 exists.
            if (designMap.ContainsKey(motionId))
            {
                BattleExpressionDesignData data = this.designMap[motionId] as BattleExpressionDesignData;
                return data.charge;
            }

            return false;
        }

        public bool IsSwapClip(string clip)
        {
            int motionId = GetMotionIdByClip(clip);
            // Same lookup as IsChargeClip, but it reads the swap flag.
            if (designMap.ContainsKey(motionId))
            {
                BattleExpressionDesignData data = this.designMap[motionId] as BattleExpressionDesignData;
                return data.swap;
            }

            return false;
        }
	}
}
