/*
 * Reads stock quantities from IGetStockQtyService. GetInwayQty returns a Dictionary<long, decimal>
 * for a list of material ids at a date. GetStockQty returns one decimal for a single material.
 * Both get the service, forward their arguments and close it in finally.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Stock;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper.Stock
{
   public class GetStockQtyServiceHelper
    {
        /// <summary>
       /// 获取在途库存
        /// </summary>
       /// <param name="orgId">组织</param>
       public static Dictionary<long, decimal> GetInwayQty(Context ctx, long orgId, DateTime date, List<long> lstMaterialId)
        {
            var service = ServiceFactory.GetService<IGetStockQtyService>(ctx);

            try
            {
                // lstMaterialId and date are forwarded unchanged; whether every requested id
                // appears as a key in the returned dictionary is up to the service.
                return service.GetInwayQty(ctx, orgId, date, lstMaterialId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取当前可用库存
        /// </summary>
        public static decimal GetStockQty(Context ctx, long orgId, long materialId)
        {
            var service = ServiceFactory.GetService<IGetStockQtyService>(ctx);

            try
            {
                return service.GetStockQty(ctx, orgId, materialId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
