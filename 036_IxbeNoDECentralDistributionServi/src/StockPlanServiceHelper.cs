/*
 * Wraps five IStockPlanService queries as static methods. Four of them take a list of long ids and
 * return a DynamicObjectCollection, while GetDownRackMaterial takes material ids and returns a
 * list of long ids. Each method obtains a service for the context, forwards its arguments
 * unchanged and closes the service in finally, so nothing is cached between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class StockPlanServiceHelper
    {
        /// <summary>
        /// isSelectHead is forwarded unchanged, just as in GetApplyGoodsData and GetProoductData,
        /// and this helper gives the flag no meaning of its own.
        /// </summary>
        public static DynamicObjectCollection GetApplySumData(Context ctx, List<long> lstIds, bool isSelectHead)
        {
            IStockPlanService service = ServiceFactory.GetService<IStockPlanService>(ctx);
            try
            {
                return service.GetApplySumData(ctx, lstIds, isSelectHead);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Only this query also takes an orgId, which sits between the ids and the flag in the
        /// service call.
        /// </summary>
        public static DynamicObjectCollection GetApplyGoodsData(Context ctx, List<long> lstIds,long orgId, bool isSelectHead)
        {
            IStockPlanService service = ServiceFactory.GetService<IStockPlanService>(ctx);
            try
            {
                return service.GetApplyGoodsData(ctx, lstIds,orgId, isSelectHead);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Unlike the apply and product queries, this one takes ids only and has no isSelectHead
        /// flag.
        /// </summary>
        public static DynamicObjectCollection GetBOMSummaryData(Context ctx, List<long> lstIds)
        {
            IStockPlanService service = ServiceFactory.GetService<IStockPlanService>(ctx);
            try
            {
                return service.GetBOMSummaryData(ctx, lstIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetProoductData(Context ctx, List<long> lstIds, bool isSelectHead)
        {
            IStockPlanService service = ServiceFactory.GetService<IStockPlanService>(ctx);
            try
            {
                return service.GetProoductData(ctx, lstIds, isSelectHead);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// This returns a List&lt;long&gt; rather than a collection, and the ids come straight from
        /// the service with no filtering here.
        /// </summary>
        public static List<long> GetDownRackMaterial(Context ctx,List<long> materialIdList)
        {
            IStockPlanService service = ServiceFactory.GetService<IStockPlanService>(ctx);
            try
            {
                return service.GetDownRackMaterial(ctx, materialIdList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
