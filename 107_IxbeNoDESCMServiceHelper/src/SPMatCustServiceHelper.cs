/*
 * Passes FoodSalesBill entries and DynamicObject log records to ISPMatCustService.AutoCreateBill
 * and returns nothing. The log array has the same type as the result of
 * SPMatCustLogServiceHelper.SaveSourceBillStatus, so that result can be handed in directly. The
 * service is closed in finally even if bill creation throws.
 */
using System.Collections.Generic;
 
 
 
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.SCM.Contracts;
using IxbeNo.DE.Common.BusinessEntity;

namespace IxbeNo.DE.SCM.ServiceHelper
{
    public class SPMatCustServiceHelper
    {
        public static void  AutoCreateBill(Context ctx, List<FoodSalesBill> foodSalesBills, DynamicObject[] logObjects)
        {
            ISPMatCustService service = ServiceFactory.GetService<ISPMatCustService>(ctx);
            try
            {
                service.AutoCreateBill(ctx, foodSalesBills, logObjects);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
