/*
 * A contract whose single method takes FoodSalesBill records and returns DynamicObjects.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.SCM.Contracts
{
    public interface ISPMatCustLogService
    {
        /// <summary>
        /// The result has the same type as the logObjects parameter of
        /// ISPMatCustService.AutoCreateBill.
        /// </summary>
        DynamicObject[] SaveSourceBillStatus(Context ctx, List<FoodSalesBill> foodSalesBills);
    }
}
