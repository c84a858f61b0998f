// Stand-in for the host platform: the clock service: this machine's time.
using System;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.Host
{
    public class PlatformTimeService : ITimeService
    {
        public DateTime GetSystemDateTime(Context ctx)
        {
            return DateTime.Now;
        }
    }
}
