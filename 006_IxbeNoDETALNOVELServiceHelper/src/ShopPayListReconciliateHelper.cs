/*
 * Passes a ContactInfo to IShopPayListReconciliate.Process and returns its ResponseInfo, closing
 * the service in a finally block. The alias makes ServiceFactory mean the TALNOVEL contracts type.
 */
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class ShopPayListReconciliateHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            var service = ServiceFactory.GetService<IShopPayListReconciliate>(ctx);
            try
            {
                return service.Process(ctx, contact);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
