/*
 * Forwards system-option calls to an ISysOptionService obtained per call from ServiceFactory, and
 * closes it in a finally block whether the call returns or throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class SysOptionServiceHelper
    {
        public static bool PostToO2O(Context ctx, int[] selectIds, string url, string accessToken)
        {
            ISysOptionService service = ServiceFactory.GetService<ISysOptionService>(ctx);
            try
            {
                return service.PostToO2O(ctx, selectIds, url,accessToken);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取配置信息
        /// </summary>
        public static T GetSysOptionValue<T>(Context ctx, string optionNo,int orgId)
        {
            // T is fixed by the caller and handed unchanged to the service's own generic
            // GetSysOptionValue. This helper does no conversion or default handling of its own.
            ISysOptionService service = ServiceFactory.GetService<ISysOptionService>(ctx);
            try
            {
                return service.GetSysOptionValue<T>(ctx, optionNo,orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

    }
}
