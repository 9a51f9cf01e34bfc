/*
 * Serializable profile record of another player. It holds appearance and clothes, account, name
 * and level; counts for finales, achievement points, unlocked CG, championships and victories;
 * four equipment slots; attack, precision, dodge, luck and horse values; and rank. It has no
 * methods.
 */
using UnityEngine;

namespace Game
{
    namespace Friend
    {
        [System.Serializable]
        public class FriendInfoData
        {
            public int character;
            public int clothesId;
            public string acc;
            public string name;
            public int lv;
            public int finaleCount;
            public int achievementPoints;
            public int unlockCG;
            public int championTimes;
            public int victoryTimes;
            public int srEquipCount;
            public int raceVictoryTimes;

            public int equipment_1;
            public int equipment_2;
            public int equipment_3;
            public int equipment_4;
            public int attack;
            public int precision;
            public int dodge;
            public int luck;
            public int horse;

            public int rank;
        }
    }
}
