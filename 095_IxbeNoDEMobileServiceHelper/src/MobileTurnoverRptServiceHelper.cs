/*
 * Fetches store turnover report rows by handing a filter dictionary to a turnover report service.
 * A new service is obtained for each call and closed in finally before the result is returned.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 门店营业报表服务调用帮助类
    /// </summary>
    public class MobileTurnoverRptServiceHelper
    {
        /// <summary>
        /// [门店营业报表]校验
        /// </summary>
        public static DynamicObjectCollection GetTurnoverRptInfo(Context ctx, Dictionary<string, string> filter)
        {
            // Declared before try so the result can be returned after the finally block has closed
            // the service.
            DynamicObjectCollection rptInfo;
            //1.调用服务--[门店营业报表]校验
            IMobileTurnoverRptService service = ServiceFactory.GetMobileTurnoverRptService(ctx);
            try
            {
                // The filter is forwarded unchanged; this helper does not validate keys or values.
                rptInfo = service.GetTurnoverRptInfo(ctx, filter);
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
