/*
 * Sends one DynamicObject to IPosFoodService.UpdateAllocatePicture and returns its int result. The
 * service is closed in a finally block, and the alias pins ServiceFactory to the TALNOVEL
 * contracts type.
 */
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class PosFoodServiceHelper
    {
        public static int UpdateAllocatePicture(Context ctx, DynamicObject dy)
        {
            var service = ServiceFactory.GetService<IPosFoodService>(ctx);
            try
            {
                return service.UpdateAllocatePicture(ctx, dy);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
