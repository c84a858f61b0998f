/*
 * Forwards a list of FoodSalesBill entries to ISPMatCustLogService.SaveSourceBillStatus for the
 * given context and returns the resulting DynamicObject array. The service is closed in a finally
 * block, so it is released even when the save throws.
 */
using System.Collections.Generic;
 
 
 
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.SCM.Contracts;
using IxbeNo.DE.Common.BusinessEntity;

namespace IxbeNo.DE.SCM.ServiceHelper
{
    public class SPMatCustLogServiceHelper
    {
         public static DynamicObject[] SaveSourceBillStatus(Context ctx, List<FoodSalesBill> foodSalesBills)
        {
            ISPMatCustLogService service = ServiceFactory.GetService<ISPMatCustLogService>(ctx);
            try
            {
                return service.SaveSourceBillStatus(ctx, foodSalesBills);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
