/*
 * Looks up stock data through IStockService: GetStockID returns an int for a use-organization and
 * an organization id, and GetNonDefaultStockMat returns rows for a list of ids. Each call gets the
 * service, forwards the arguments and closes it in finally.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Stock;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper.Stock
{
    public class StockServiceHelper
    {
        public static int GetStockID(Context ctx, long useOrgId, long orgId)
        {
            var service = ServiceFactory.GetService<IStockService>(ctx);

            try
            {
                // Returns an int although the ids it receives are long; the value comes straight
                // from the service.
                return service.GetStockID(ctx, useOrgId, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetNonDefaultStockMat(Context ctx, long orgId, List<long> fidList)
        {
            var service = ServiceFactory.GetService<IStockService>(ctx);

            try
            {
                return service.GetNonDefaultStockMat(ctx, orgId, fidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
