/*
 * Passes a batch of ShopOrderDrawCashEntity items to IShopOrderDrawCashService.IsAllowDrawCash and
 * returns its ShopOrderDrawCashAllow list. The service is obtained for the context and closed in a
 * finally block, whether the call returns or throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class ShopOrderDrawCashServiceHelper
    {
        public static List<ShopOrderDrawCashAllow> IsAllowDrawCash(Context ctx,List<ShopOrderDrawCashEntity> lstArgs)
        {
            IShopOrderDrawCashService service = ServiceFactory.GetService<IShopOrderDrawCashService>(ctx);
            try
            {
                return service.IsAllowDrawCash(ctx, lstArgs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

    }
}
