/*
 * Wraps IFoodAcctgService in static methods; each gets its own service from ServiceFactory, makes
 * one call with the context and FoodAcctgParameters, and closes the service in finally, so no
 * instance is shared between calls.
 */
using Kingdee.BOS;
using IxbeNo.DE.Core.FIN;
using IxbeNo.DE.FIN.HS.Contracts;

namespace IxbeNo.DE.FIN.HS.ServiceHelper
{
    /// <summary>
    /// 食材核算服务工具
    /// </summary>
    public class FoodAcctgServiceHelper
    {

        /// <summary>
        /// 向导式成本计算-入口
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctgParameters"></param>
        public static void WizardCalFoodCost(Context ctx, FoodAcctgParameters acctgParameters)
        {
            IFoodAcctgService service = ServiceFactory.GetService<IFoodAcctgService>(ctx);
            try
            {
                service.WizardCalFoodCost(ctx, acctgParameters);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Opens a separate service instance from WizardCalFoodCost, so calling both means two get
        /// and close cycles.
        /// </summary>
        public static int GetCurrentAcctgId(Context ctx, FoodAcctgParameters acctgParameters)
        {
            IFoodAcctgService service = ServiceFactory.GetService<IFoodAcctgService>(ctx);
            try
            {
                return service.GetCurrentAcctgId(ctx, acctgParameters);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
