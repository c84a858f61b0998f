/*
 * Wraps the catering meal service so callers get a price in one call without handling the service
 * instance themselves.
 */
using Kingdee.BOS;
using IxbeNo.DE.GM.Contracts;

namespace IxbeNo.DE.GM.ServiceHelper
{
    /// <summary>
    /// 餐食服务调用帮助类
    /// </summary>
    public class CateringMealServiceHelper
    {
        /// <summary>
        /// 获取餐食价格
        /// </summary>
        public static decimal GetPrice(Context ctx, long orgId, long materialId, long unitId)
        {
            ICateringMealService service = ServiceFactory.GetService<ICateringMealService>(ctx);
            try
            {
                return service.GetPrice(ctx, orgId, materialId, unitId);
            }
            finally
            {
                // Runs in finally so the instance is handed back even when GetPrice throws.
                ServiceFactory.CloseService(service);
            }
        }
    }
}
