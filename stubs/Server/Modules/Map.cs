// Stand-in for the game's server: the Map module (index 39), the outdoor day's map entry and the maps' lock states.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>Lock state by map id: 0 Locked, 1 Unlocked; a map missing here does not exist.</summary>
        public Dictionary<uint, uint> MapLocks = new Dictionary<uint, uint>();
        /// <summary>The day a map was entered and the map; 0 is none.</summary>
        public uint MapEntryDay;
        public uint MapEntryId;

        /// <summary>The schedule planned for a day; 0 when none is.</summary>
        public uint ScheduleOf(uint day)
        {
            uint id;
            return Plan.TryGetValue(day, out id) ? id : 0;
        }
    }

    public static partial class PlayerModules
    {
        /// <summary>ScheduleIdDefine.Outdoor.</summary>
        public const uint ScheduleOutdoor = 0x16;

        // MapRpcErrno.
        private const uint MapProgressError = 1;
        private const uint MapScheduleError = 2;
        private const uint MapReentranceError = 3;
        private const uint MapEntryExistError = 4;
        private const uint MapLockStatusError = 5;

        // Map: replies [errno, ...] plus one string.
        // LogInVerifyReq 0x01 -> 0x02 [errno, entered (1/0), day, map]: today must be outdoor (else ProgressError, day);
        // ScheduleVerifyReq 0x11 -> 0x12 [errno]: the next day must be outdoor (else ScheduleError, day), and it starts;
        // MapIdSelectedReq 0x21 [map] -> 0x22 [errno, day, map]: once a day (ReentranceError), an existing (EntryExistError,
        // map) and unlocked (LockStatusError, map) map, on an outdoor day (ProgressError, day);
        // EntryVerifyReq 0x31 -> 0x32 [errno, map]: today's map, 0 for none, on an outdoor day;
        // GetEntryInfoReq 0x41 -> 0x42 [errno] ["{map: lock state}"].
        private static rpc.Rpc Map(PlayerState p, Request req)
        {
            bool outdoorToday = p.ScheduleOf(p.Day) == ScheduleOutdoor;
            bool enteredToday = p.MapEntryDay == p.Day && p.MapEntryId != 0;
            switch (req.Cmd)
            {
                case 0x01:
                    if (!outdoorToday)
                    {
                        return Reply(req, 0x02).U32(MapProgressError, p.Day).Str(string.Empty);
                    }
                    return Reply(req, 0x02).U32(enteredToday ? new uint[] { Success, 1, p.Day, p.MapEntryId } : new uint[] { Success, 0 })
                        .Str(string.Empty);
                case 0x11:
                    if (p.ScheduleOf(p.Day + 1) != ScheduleOutdoor)
                    {
                        return Reply(req, 0x12).U32(MapScheduleError, p.Day + 1).Str(string.Empty);
                    }
                    p.SetDay(p.Day + 1);
                    return Reply(req, 0x12).U32(Success).Str(string.Empty);
                case 0x21:
                    uint mapId = req.Ints[0];
                    uint lockStatus;
                    if (!outdoorToday)
                    {
                        return Reply(req, 0x22).U32(MapProgressError, p.Day).Str(string.Empty);
                    }
                    if (enteredToday)
                    {
                        return Reply(req, 0x22).U32(MapReentranceError).Str(string.Empty);
                    }
                    if (!p.MapLocks.TryGetValue(mapId, out lockStatus))
                    {
                        return Reply(req, 0x22).U32(MapEntryExistError, mapId).Str(string.Empty);
                    }
                    if (lockStatus != 1)
                    {
                        return Reply(req, 0x22).U32(MapLockStatusError, mapId).Str(string.Empty);
                    }
                    p.MapEntryDay = p.Day;
                    p.MapEntryId = mapId;
                    return Reply(req, 0x22).U32(Success, p.Day, mapId).Str(string.Empty);
                case 0x31:
                    if (!outdoorToday)
                    {
                        return Reply(req, 0x32).U32(MapProgressError, p.Day).Str(string.Empty);
                    }
                    return Reply(req, 0x32).U32(Success, enteredToday ? p.MapEntryId : 0).Str(string.Empty);
                case 0x41:
                    return Reply(req, 0x42).U32(Success).Str(RoutineJson.Map(p.MapLocks));
                default:
                    return null;
            }
        }
    }
}
