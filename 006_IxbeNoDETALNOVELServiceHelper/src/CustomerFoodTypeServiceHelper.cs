/*
 * Wraps the two push calls of ICustomerFoodTypeService, each of which takes the selected ids, a
 * target url and an access token. Every call gets the service from ServiceFactory for the given
 * Context and forwards the four arguments unchanged. It returns the service's bool and closes the
 * service in a finally block, even when the call throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using Kingdee.BOS.Orm.DataEntity;


namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class CustomerFoodTypeServiceHelper
    {
        /// <summary>
        /// 推送數據到O2O
        /// </summary>
        /// <param name="ctx">上下文嚮應</param>
        /// <param name="selectIds">孓段串</param>
        /// <param name="url">推送地址</param>
        /// <param name="accessToken">接口驗證信息</param>
        public static bool PostToO2O(
          Context ctx,
          int[] selectIds,
          string url,
          string accessToken)
        {
            var service = ServiceFactory.GetService<ICustomerFoodTypeService>(ctx);
            try
            {
                // Nothing checks selectIds, url or accessToken here, so empty or null values reach
                // the service as given.
                return service.PostToO2O(ctx, selectIds, url, accessToken);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// O2O调pda
        /// </summary>
        /// <param name="ctx">上下文嚮應</param>
        /// <param name="selectIds">孓段串</param>
        /// <param name="url">推送地址</param>
        /// <param name="accessToken">接口驗證信息</param>
        public static bool PostToDown(
          Context ctx,
          int[] selectIds,
          string url,
          string accessToken)
        {
            var service = ServiceFactory.GetService<ICustomerFoodTypeService>(ctx);
            try
            {
                // Takes the same arguments as PostToO2O but sends them to the service's
                // PostToDown.
                return service.PostToDown(ctx, selectIds, url, accessToken);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
