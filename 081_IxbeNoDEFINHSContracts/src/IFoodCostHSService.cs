/*
 * Declares the food cost service contract for dish costing and price lookups. Costing and the
 * customer cost-card check each take a JSON parameter object. The four price queries each take a
 * collection of entry rows and a flag, and each returns a DataTable.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;


namespace IxbeNo.DE.FIN.HS.Contracts
{
    public interface IFoodCostHSService
    {

        /// <summary>
        /// 总厨管理后台 菜品静态核算
        /// </summary>
        JSONObject WizardCalFoodCost(Context context, JSONObject FoodCostPara);


        bool CheckCustFoodCostCard(Context context,JSONObject FoodCostPara);
        /// <summary>
        /// 调拨入库价格查询
        /// </summary>
        System.Data.DataTable GetAllotreceiptPrice(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION);
        System.Data.DataTable GetCostPriceAndAmount(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION);
        System.Data.DataTable GetPriceAndAmount(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION);
        System.Data.DataTable GetSCMSPrice(Context ctx, DynamicObjectCollection objEntry, bool IsUseADDTION);
    }
}
