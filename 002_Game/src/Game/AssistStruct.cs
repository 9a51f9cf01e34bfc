/*
 * Serializable data record for one assist entry: account, name, level, appearance and battle-aid
 * ids, friendship points, and the invited and npc flags.
 */
using UnityEngine;

namespace Game
{
    namespace Friend
    {
        [System.Serializable]
        public class AssistStruct
        {
            public string acc;
            public string name;
            public int lv;
            public int character;
            public int clothes;
            public int battle_aid;
            public int friendship_point;
            public int design_id;
            public bool invited;
            public bool npc;
        }
    }
}
