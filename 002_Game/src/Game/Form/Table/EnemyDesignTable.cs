/*
 * Enemy table that picks an enemy's assist id for a given battle round.
 */
using Game.Form.Row;

namespace Game.Form.Table
{
    public class EnemyDesignTable : DesignTable<EnemyDesignData>
    {
        public EnemyDesignTable()
        {
            this.fileName = "enemy";
        }

        public int GetEnemyAssistId(int enemy, int round)
        {
            int assistId = 0;
            if (designMap.ContainsKey(enemy))
            {
                EnemyDesignData data = designMap[enemy] as EnemyDesignData;
                // Only rounds 1 to 3 map to assist1 through assist3. Any other round, or an
                // unknown enemy, gives 0.
                switch (round)
                {
                    case 1:
                        assistId = data.assist1;
                        break;
                    case 2:
                        assistId = data.assist2;
                        break;
                    case 3:
                        assistId = data.assist3;
                        break;
                    default:
                        break;
                }
            }

            return assistId;
        }
    }
}
