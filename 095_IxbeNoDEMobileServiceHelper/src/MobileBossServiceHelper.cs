/*
 * Fetches boss report data for a mobile client by forwarding a string filter dictionary to a
 * dedicated report service. The service is created for this one call and closed in a finally
 * block.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    public class MobileBossServiceHelper
    {
        /// <summary>
        /// 获取老板报表信息
        /// </summary>
        public static DynamicObjectCollection GetBossRptInfo(Context ctx, Dictionary<string, string> filter)
        {
            // Declared outside the try block so the result can be returned after the finally block
            // has closed the service.
            DynamicObjectCollection rptInfo;
            //1.调用服务--获取老板报表信息
            IMobileBossService service = ServiceFactory.GetMobileBossService(ctx);
            // Uses a dedicated factory method rather than the generic GetService used by other
            // helpers; both are paired with the same CloseService.
            try
            {
                rptInfo = service.GetBossRptInfo(ctx, filter);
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
