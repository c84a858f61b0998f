/*
 * Runs a food cost check by getting an IFoodAcctgCheckService for the context, passing it the
 * accounting parameters and the caller's result list, then closing the service.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using IxbeNo.DE.Core.FIN;
using IxbeNo.DE.Common.BusinessEntity.FIN;
using IxbeNo.DE.FIN.HS.Contracts;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.FIN.HS.ServiceHelper
{
    /// <summary>
    /// 食材成本校验服务工具
    /// </summary>
    public class FoodAcctgCheckServiceHelper
    {
        /// <summary>
        /// 执行校验
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctgParameters"></param>
        /// <param name="checkResults"></param>
        public static void ExecuteCheck(Context ctx, FoodAcctgParameters acctgParameters, List<FoodAcctgCheckResult> checkResults)
        {
            IFoodAcctgCheckService service = ServiceFactory.GetService<IFoodAcctgCheckService>(ctx);
            try
            {
                // Nothing is returned; the caller's checkResults list goes to the service as
                // given, the same instance the caller still holds after the call.
                service.ExecuteCheck(ctx, acctgParameters, checkResults);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        
    }
}
