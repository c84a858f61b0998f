/*
 * A contract with one method that takes FoodSalesBill records and a DynamicObject array and
 * returns nothing; ServiceFactory maps its implementation.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.SCM.Contracts
{
    public interface ISPMatCustService
    {
        void AutoCreateBill(Context ctx, List<FoodSalesBill> foodSalesBills, DynamicObject[] logObjects);
    }
}
