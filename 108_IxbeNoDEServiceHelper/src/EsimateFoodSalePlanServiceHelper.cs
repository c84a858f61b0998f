/*
 * Forwards a ContactInfo payload to IEsimateFoodSalePlanService.Process and returns its
 * ResponseInfo, closing the service in a finally block even if the call throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    public class EsimateFoodSalePlanServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            IEsimateFoodSalePlanService service = ServiceFactory.GetService<IEsimateFoodSalePlanService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
