/*
 * Forwards a revise request for one organization and shop day to IDateChangeLogEditService and
 * returns its boolean result.
 */
using System;
using Kingdee.BOS;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    public class DateChangeLogEditServiceHelper
    {
        public static bool Revise(Context ctx, int orgId, DateTime shopDay)
        {
            IDateChangeLogEditService service = ServiceFactory.GetService<IDateChangeLogEditService>(ctx);
            try
            {
                return service.Revise(ctx, orgId, shopDay);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
