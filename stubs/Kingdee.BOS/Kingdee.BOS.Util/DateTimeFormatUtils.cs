// Stand-in for the host platform: a date as a SQL literal.
using System;

namespace Kingdee.BOS.Util
{
    public static class DateTimeFormatUtils
    {
        public static string ToKSQlFormat(DateTime value)
        {
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }
    }
}
