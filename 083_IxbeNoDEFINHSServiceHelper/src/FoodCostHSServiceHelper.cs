/*
 * Exposes the food cost service as static methods: a wizard calculation driven by a JSON parameter
 * object, a CheckCustFoodCostCard check built from the same kind of object, and four price lookups
 * that each take an entry collection plus an IsUseADDTION flag and return a DataTable. Every
 * method follows one pattern: get an IFoodCostHSService for the context, forward its arguments
 * unchanged, return the service's result and close the service in finally.
 */
using System;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.FIN.HS.Contracts;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.FIN.HS.ServiceHelper
{
    public class FoodCostHSServiceHelper
    {
        #region 向导式INT成本计算
        /// <summary>
        /// 计算
        /// </summary>
        /// <returns></returns>
        public static JSONObject WizardCalFoodCost(Context ctx, JSONObject FoodCostPara)
        {
            // The instance is fetched outside try, so if GetService throws there is nothing to
            // close and finally is never entered.
            IFoodCostHSService service = ServiceFactory.GetService<IFoodCostHSService>(ctx);
            try
            {
                return service.WizardCalFoodCost(ctx, FoodCostPara);
            }
            finally
            {
                // Closes the service even when WizardCalFoodCost throws; on success the JSONObject
                // result is already taken before this runs.
                ServiceFactory.CloseService(service);
            }
        }

        public static Boolean CheckCustFoodCostCard(Context ctx, JSONObject FoodCostPara)
        {
            IFoodCostHSService service = ServiceFactory.GetService<IFoodCostHSService>(ctx);
            try
            {
                return service.CheckCustFoodCostCard(ctx, FoodCostPara);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// The four DataTable methods differ only in which service method they call; objEntry and
        /// IsUseADDTION are passed through as given, so any meaning of the flag lives in the
        /// service.
        /// </summary>
        public static DataTable GetAllotreceiptPrice(Context ctx, DynamicObjectCollection objEntry, Boolean IsUseADDTION)
        {
            IFoodCostHSService service = ServiceFactory.GetService<IFoodCostHSService>(ctx);
            try
            {
                return service.GetAllotreceiptPrice(ctx,objEntry, IsUseADDTION);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static DataTable GetCostPriceAndAmount(Context ctx, DynamicObjectCollection objEntry, Boolean IsUseADDTION)
        {
            IFoodCostHSService service = ServiceFactory.GetService<IFoodCostHSService>(ctx);
            try
            {
                return service.GetCostPriceAndAmount(ctx, objEntry, IsUseADDTION);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static DataTable GetPriceAndAmount(Context ctx, DynamicObjectCollection objEntry, Boolean IsUseADDTION)
        {
            IFoodCostHSService service = ServiceFactory.GetService<IFoodCostHSService>(ctx);
            try
            {
                return service.GetPriceAndAmount(ctx, objEntry, IsUseADDTION);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static DataTable GetSCMSPrice(Context ctx, DynamicObjectCollection objEntry, Boolean IsUseADDTION)
        {
            IFoodCostHSService service = ServiceFactory.GetService<IFoodCostHSService>(ctx);
            try
            {
                return service.GetSCMSPrice(ctx, objEntry, IsUseADDTION);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        #endregion
    }
}
