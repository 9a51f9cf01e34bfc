// Stand-in for the game's server: the Event module (index 55), story events triggered one at a time until the client finishes them.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The result JSON ({"avg": id, "acts": [{"id": action, "args": [...]}], "stop": bool}) of each event
        /// the server can trigger; the events due, which a poll hands out in turn; and the one being played.</summary>
        public Dictionary<uint, string> EventResults = new Dictionary<uint, string>();
        public Queue<uint> DueEvents = new Queue<uint>();
        public uint TriggeringEventId = 0;
        public string TriggeringEventUid = string.Empty;
        private uint _eventUids = 0;

        public string NewEventUid()
        {
            return "event-" + ++_eventUids;
        }
    }

    public static partial class PlayerModules
    {
        // Event: requests are [cmd] [eventId] ["uid"]; replies [cmd] [eventId] ["uid"] ["result JSON"], Result 33 or Empty 34.
        // Poll 17 -> the event being played, else the next one due; Trigger 49 [eventId] -> that event when it has a result;
        // Finish 18 ["uid"] ends the event being played, with no reply. Starting an event takes its actions: InvokeBattle 7
        // [enemy] starts the battle, InvokeInteraction 8 [character, target, ending, success story, fail story, attribute]
        // offers the interaction.
        private static rpc.Rpc Event(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 17:
                    if (p.TriggeringEventUid.Length == 0 && p.DueEvents.Count > 0)
                    {
                        StartEvent(p, p.DueEvents.Dequeue());
                    }
                    return EventReply(p);
                case 49:
                    if (p.TriggeringEventUid.Length == 0 && req.Ints.Count > 0)
                    {
                        StartEvent(p, req.Ints[0]);
                    }
                    return EventReply(p);
                case 18:
                    if (req.Strings.Count > 0 && System.Text.Encoding.ASCII.GetString(req.Strings[0]) == p.TriggeringEventUid)
                    {
                        p.TriggeringEventId = 0;
                        p.TriggeringEventUid = string.Empty;
                    }
                    return null;
                default:
                    return null;
            }
        }

        private static void StartEvent(PlayerState p, uint eventId)
        {
            string result;
            if (p.EventResults.TryGetValue(eventId, out result))
            {
                p.TriggeringEventId = eventId;
                p.TriggeringEventUid = p.NewEventUid();
                foreach (JsonNode act in JsonNode.Parse(result)["acts"].AsArray())
                {
                    uint[] args = act["args"].AsArray().Select(a => (uint)a).ToArray();
                    switch ((uint)act["id"])
                    {
                        case 7:
                            StartStoryBattle(p, args[0]);
                            break;
                        case 8:
                            OfferInteraction(p, args);
                            break;
                    }
                }
            }
        }

        private static rpc.Rpc EventReply(PlayerState p)
        {
            if (p.TriggeringEventUid.Length == 0)
            {
                return new rpc.Rpc { index = 56 }.U32(34).U32(0).Str(string.Empty).Str(string.Empty);
            }
            return new rpc.Rpc { index = 56 }.U32(33).U32(p.TriggeringEventId).Str(p.TriggeringEventUid)
                .Str(p.EventResults[p.TriggeringEventId]);
        }
    }
}
