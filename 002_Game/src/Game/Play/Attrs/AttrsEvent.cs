/*
 * Event carrying lists of unsigned integer and string arguments, with ATTRS_ON_CHANGE as its event
 * code; the parameterless constructor leaves both lists null.
 */
using System;
using System.Collections.Generic;

namespace Game.Play.Attrs
{
    public class AttrsEvent : Game.Core.Event.EventBase
    {
        public const int ATTRS_ON_CHANGE = 1;
        
        public AttrsEvent()
        {
        }

        public AttrsEvent(List<UInt32> arg1, List<String> arg2)
        {
            intArg = arg1;
            strArg = arg2;
        }

        public List<UInt32> intArg { get; private set; }

        public List<String> strArg { get; private set; }
    }
}
