using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Event;
using Xunit;

namespace Tests
{
    /// <summary>A logged-in game for the routine's models: waits for their requests and records their events.</summary>
    public abstract class RoutineGame : LoggedInGame
    {
        /// <summary>Steps frames until the request is done and gives it back.</summary>
        protected static T Done<T>(T request) where T : AsyncOpBase
        {
            Until(() => request.IsDone, request.GetType().Name);
            return request;
        }

        /// <summary>Records each event of the given types, in order.</summary>
        protected static List<KeyValuePair<int, T>> Record<T>(EventDispatcher<T> dispatcher, params int[] types) where T : EventBase
        {
            var events = new List<KeyValuePair<int, T>>();
            foreach (int type in types)
            {
                dispatcher.AddListener(type, e => events.Add(new KeyValuePair<int, T>(type, e)));
            }
            return events;
        }
    }
}
