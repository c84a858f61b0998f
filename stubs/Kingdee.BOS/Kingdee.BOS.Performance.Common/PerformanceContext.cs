// Stand-in for the host platform: the performance trace a request carries (its transaction id);
// the stand-in traces nothing.
using System;

namespace Kingdee.BOS.Performance.Common
{
    public class PerformanceContext
    {
        public string UserTransactionId { get; set; }

        public static PerformanceContext Create()
        {
            return new PerformanceContext();
        }
    }
}
