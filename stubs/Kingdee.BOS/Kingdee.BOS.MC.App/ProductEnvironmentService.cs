// Stand-in for the host platform: the management centre's environment: its system date is this
// machine's date.
using System;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MC.App
{
    public class ProductEnvironmentService
    {
        public DateTime GetSysDate(Context ctx)
        {
            return TimeServiceHelper.GetSystemDateTime(ctx).Date;
        }
    }
}
