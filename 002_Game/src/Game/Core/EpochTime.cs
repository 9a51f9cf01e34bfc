/*
 * Reads the system clock in UTC on every access, and caches nothing.
 */
using System;

namespace Game.Core
{
    public static class EpochTime
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long Current
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }
    }
}
