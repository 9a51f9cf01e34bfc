/*
 * Event payload for player common info changes. The constants are the event ids PlayerCommonInfo
 * dispatches, and the optional lists carry raw reply arguments.
 */
using System.Collections.Generic;
using Game.Core.Event;
namespace Game.Play.CommonInfo
{
    public class CommonInfoEvent : EventBase
    {
        public const int LEVEL_UP = 1;
        public const int LEVEL_ON_CHANGE = 2;
        public const int EXP_ON_CHANGE = 3;
        public const int CHAR_ON_CHANGE = 4;
        public const int CLOTHES_ON_CHANGE = 5;
        public const int RELATIONSHIP_ON_CHANGE = 6;
        public const int SET_INFO_COMPLETE = 7;
        public const int FIRST_TIME_CHANGE = 8;
        public const int SET_CHAR_ID_COMPLETE = 9;
        public const int SD_CLOTHES_ON_CHANGE = 16;
        public const int RANK_UP = 17;

        /// <summary>
        /// Leaves intArg and strArg null; only the list constructor sets them, and callers must
        /// check for null.
        /// </summary>
        public CommonInfoEvent()
        {
        }

        public CommonInfoEvent(List<uint> arg1, List<string> arg2)
        {
            intArg = arg1;
            strArg = arg2;
        }

        public List<uint> intArg
        {
            get;
            private set;
        }

        public List<string> strArg
        {
            get;
            private set;
        }
    }
}
