// Stand-in for the host platform: a date as a SQL literal.
using System;

namespace Kingdee.BOS.Util
{
    public static class DateTimeFormatUtils
    {
        /// <summary>The day's first moment.</summary>
        public static DateTime BeginDateTimeOfDay(DateTime value)
        {
            return value.Date;
        }

        /// <summary>The day's last second.</summary>
        public static DateTime EndDateTimeOfDay(DateTime value)
        {
            return value.Date.AddDays(1).AddSeconds(-1);
        }

        public static string ToKSQlFormat(DateTime value)
        {
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }
    }
}
