/*
 * MapEvent is an EventBase that carries an errno, which is 0 unless the second constructor sets
 * it; DayEntryStatus pairs a day number with a map number.
 */
using Newtonsoft.Json;
using SolbeNix;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Async;
using Game.Form.Table;

using Game.Core.Form;
using Game.Form.Row;
using Newtonsoft.Json.Linq;


namespace Game.Play.Map
{
    public sealed class MapEvent : EventBase
    {
        public int errno = 0;

        public MapEvent()
            : base()
        {
        }

        public MapEvent(int arg1)
            : base()
        {
            errno = arg1;
        }
    }

    /// <summary>
    /// 每日条目类
    /// </summary>
    public class DayEntryStatus
    {
        public int day;
        public int map;
    }
} // end of namespace
