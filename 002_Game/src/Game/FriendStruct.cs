/*
 * Serializable record for one friend row. last_login_time is a double, while every other numeric
 * field is an int.
 */
using UnityEngine;

namespace Game
{
    namespace Friend
    {
        [System.Serializable]
        public class FriendStruct
        {
            public string acc;
            public string name;
            public int lv;
            public int battle_aids;
            public int score;
            public int ending;
            public int character;
            public double last_login_time;
        }
    }
}
