// Stand-in for the host platform: the platform's time zone helper (only the earliest stored date
// is asked for).
using System;

namespace Kingdee.BOS
{
    public static class KDTimeZone
    {
        /// <summary>The earliest date the platform stores.</summary>
        public static readonly DateTime MinSystemDateTime = new DateTime(1900, 1, 1);
    }
}
