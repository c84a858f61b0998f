/*
 * Fetches store gross profit report rows through a profit report service, following the same open,
 * call, close pattern as the other report helpers. No state is kept between calls.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 门店毛利报表服务调用帮助类
    /// </summary>
    public class MobileProfitRptServiceHelper
    {
        /// <summary>
        /// [门店毛利报表]校验
        /// </summary>
        public static DynamicObjectCollection GetProfitRptInfo(Context ctx, Dictionary<string, string> filter)
        {
            // Kept outside try so the value outlives the block; if the call throws, nothing is
            // returned and the exception propagates after the close.
            DynamicObjectCollection rptInfo;
            //1.调用服务--[门店毛利报表]校验
            IMobileProfitRptService service = ServiceFactory.GetMobileProfitRptService(ctx);
            try
            {
                // The filter dictionary is passed through unchanged to the service.
                rptInfo = service.GetProfitRptInfo(ctx, filter);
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
