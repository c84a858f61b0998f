/*
 * Starts quick receiving on the service from ServiceFactory.GetQuickReceiveService. Each of the
 * three entry points gets the service, forwards its selectors and returns the service's string.
 * Each releases the service in finally, even when the call throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    public class QuickReceiveServiceHelper
    {
        /// <summary>
        /// 根据采购订单号快速收料
        /// </summary>
        public static string QuickReceiveByOrderNO(Context ctx, List<long> orderIdList)
        {
            var service = ServiceFactory.GetQuickReceiveService(ctx);

            try
            {
                // orderIdList is passed as the same list object; an empty or null list is not
                // filtered here.
                return service.QuickReceiveByOrderNO(ctx, orderIdList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据采购订单号及物料信息快速收料
        /// </summary>
        public static string QuickReceiveByOrderNOAndMaterial(Context ctx, List<long> orderIdList, long materialId)
        {
            var service = ServiceFactory.GetQuickReceiveService(ctx);

            try
            {
                // Only one materialId accompanies the whole orderIdList in this call.
                return service.QuickReceiveByOrderNOAndMaterial(ctx, orderIdList, materialId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据供应商及物料信息快速收料
        /// </summary>
        public static string QuickReceiveBySupplierAndMaterial(Context ctx, long supplier, long materialId)
        {
            var service = ServiceFactory.GetQuickReceiveService(ctx);

            try
            {
                // Selects by supplier id instead of order ids; the service's string is returned
                // unchanged.
                return service.QuickReceiveBySupplierAndMaterial(ctx, supplier, materialId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
