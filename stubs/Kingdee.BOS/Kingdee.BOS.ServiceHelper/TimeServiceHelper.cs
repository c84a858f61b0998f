// Stand-in for the host platform: the platform's time helper.
using System;

namespace Kingdee.BOS.ServiceHelper
{
    public static class TimeServiceHelper
    {
        public static DateTime GetUserDateTime(Context ctx)
        {
            return DateTime.Now;
        }

        public static DateTime GetSystemDateTime(Context ctx)
        {
            return DateTime.Now;
        }
    }
}
