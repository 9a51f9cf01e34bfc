/*
 * Event payload for PlayerTokenSystem. It carries the request's exception, which is null on
 * success, and optionally a value such as the reward id.
 */
using System;
using Game.Core.Common;
using Game.Core.Event;

namespace Game.Play.TokenSystem
{
    public class TokenSystemEvent : EventBase
    {
        public TokenSystemEvent()
        {
            Exception = null;
        }
        public TokenSystemEvent(TokenSystemException exception)
        {
            Exception = exception;
        }
        public TokenSystemEvent(TokenSystemException exception,object o)
        {
            Exception = exception;
            Value = o;
        }

        public TokenSystemException Exception { get; private set; }
        public object Value { get; private set; }
    }
}
