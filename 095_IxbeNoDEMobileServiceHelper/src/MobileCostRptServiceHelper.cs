/*
 * Fetches store cost report rows by passing the caller's filter dictionary to a cost report
 * service. The service is opened per call and closed in finally, so the helper holds no state
 * between calls.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 门店成本报表服务调用帮助类
    /// </summary>
    public class MobileCostRptServiceHelper
    {
        /// <summary>
        /// [门店成本报表]校验
        /// </summary>
        public static DynamicObjectCollection GetCostRptInfo(Context ctx, Dictionary<string, string> filter)
        {
            // Assigned inside try and returned after finally, so the service is already closed
            // when the caller gets the rows.
            DynamicObjectCollection rptInfo;
            //1.调用服务--[门店成本报表]校验
            IMobileCostRptService service = ServiceFactory.GetMobileCostRptService(ctx);
            try
            {
                // The filter is forwarded as is; what the service does with a null or empty
                // dictionary is decided inside the service.
                rptInfo = service.GetCostRptInfo(ctx, filter);
            }
            finally
            {
                //2.关闭服务
                ServiceFactory.CloseService(service);
            }

            return rptInfo;
        }
    }
}
