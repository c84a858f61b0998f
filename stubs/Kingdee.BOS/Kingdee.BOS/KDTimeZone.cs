// Stand-in for the host platform: a time zone of the platform (the system's or a user's); converts
// times between zones, and the earliest and latest dates the platform stores.
using System;

namespace Kingdee.BOS
{
    [Serializable]
    public class KDTimeZone
    {
        /// <summary>The earliest date the platform stores.</summary>
        public static readonly DateTime MinSystemDateTime = new DateTime(1900, 1, 1);

        /// <summary>The latest date the platform stores (an open end date).</summary>
        public static readonly DateTime MaxSystemDateTime = new DateTime(9999, 12, 31);

        public KDTimeZone(TimeZoneInfo zone)
        {
            Zone = zone ?? TimeZoneInfo.Local;
        }

        public TimeZoneInfo Zone { get; private set; }

        /// <summary>The time given in this zone, as the same moment in the target zone.</summary>
        public DateTime ConvertTime(DateTime dateTime, KDTimeZone target)
        {
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), Zone, target == null ? Zone : target.Zone);
        }
    }
}
