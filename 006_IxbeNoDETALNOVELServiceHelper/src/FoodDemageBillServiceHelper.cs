/*
 * Relays two food damage bill requests to IFoodDemageBillService. Each method gets the service
 * with the given Context per call, returns its result unchanged and closes it in a finally block.
 */
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;


namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class FoodDemageBillServiceHelper
    {
        public static DynamicObjectCollection getMaterialidByKey(
          Context ctx,
          string keys)
        {
            var service = ServiceFactory.GetService<IFoodDemageBillService>(ctx);
            try
            {
                // The public name getMaterialidByKey maps to the service's getMaterialByKey, so
                // callers use one name and the interface the other.
                return service.getMaterialByKey(ctx, keys);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static bool ProcessMaterialData(Context ctx, List<long> lstFid)
        {
            var service = ServiceFactory.GetService<IFoodDemageBillService>(ctx);
            try
            {
                // lstFid goes through unchanged, and the service's bool comes back as the result.
                return service.ProcessMaterialData(ctx, lstFid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
