// Stand-in for the game's server: the Avg module (index 3), the story that waits to be played and the record of those played.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The story the player has still to see, 0 for none, and whether it belongs to an event.</summary>
        public uint AvgPending;
        public bool AvgPendingIsEvent;
        /// <summary>Each record sent: [from an event (1/0), avg id, in the routine (1/0)].</summary>
        public List<uint[]> AvgRecords = new List<uint[]>();
    }

    public static partial class PlayerModules
    {
        // Avg: RecoredReq 0x01 [from an event, avg, in the routine] gets no reply; recording the waiting story clears it.
        // DataReq 0x11 -> DataRply 0x12 [errno] ["{"id": avg, "is_event": bool}"], id 0 when none waits.
        private static rpc.Rpc Avg(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    p.AvgRecords.Add(req.Ints.ToArray());
                    if (req.Ints[1] == p.AvgPending)
                    {
                        p.AvgPending = 0;
                        p.AvgPendingIsEvent = false;
                    }
                    return null;
                case 0x11:
                    return Reply(req, 0x12).U32(Success).Str(string.Format("{{\"id\":{0},\"is_event\":{1}}}",
                        p.AvgPending, RoutineJson.Bool(p.AvgPendingIsEvent)));
                default:
                    return null;
            }
        }
    }
}
