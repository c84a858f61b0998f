/*
 * Static wrappers get an IFoodsService for the given context, pass the contact info to its GetData
 * or PostData call, and return its ResponseInfo, releasing the service afterwards.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
namespace IxbeNo.DE.POS.Web
{
    public class FoodsServiceHelper
    {
        public static ResponseInfo GetData(Context ctx, ContactInfo contactInfo)
        {
            var serviceProvider = ServiceFactory.GetService<IFoodsService>(ctx);
            try
            {
                ResponseInfo response = serviceProvider.GetData(ctx, contactInfo);
                return response;
            }
            finally
            {
                // Runs whether the call returns or throws, so each obtained service reaches
                // CloseService.
                ServiceFactory.CloseService(serviceProvider);
            }
        }
        public static ResponseInfo PostData(Context ctx, ContactInfo contactInfo)
        {
            var serviceProvider = ServiceFactory.GetService<IFoodsService>(ctx);
            try
            {
                ResponseInfo response = serviceProvider.PostData(ctx, contactInfo);
                return response;
            }
            finally
            {
                // Same release as in GetData, after the post succeeds or fails.
                ServiceFactory.CloseService(serviceProvider);
            }
        }
    }
}
