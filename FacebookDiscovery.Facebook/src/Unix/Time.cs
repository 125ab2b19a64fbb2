using System;

namespace FacebookDiscovery.Facebook.Unix
{
    /// <summary>
    /// Converts Facebook's Unix timestamps to DateTime.
    /// </summary>
    public static class Time
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Converts a Unix timestamp to local time. When seconds is true the value counts seconds since 1970, otherwise milliseconds.
        /// </summary>
        public static DateTime FromUnixTimestamp(long timestamp, bool seconds)
        {
            DateTime utc = seconds ? Epoch.AddSeconds(timestamp) : Epoch.AddMilliseconds(timestamp);
            return utc.ToLocalTime();
        }

        /// <summary>
        /// Converts a DateTime to a Unix timestamp in seconds.
        /// </summary>
        public static long ToUnixTimestamp(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }
}
