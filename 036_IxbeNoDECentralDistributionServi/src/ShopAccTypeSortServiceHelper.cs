/*
 * Reads and updates ShopAccTypeExchangeSeq rows through IShopAccTypeSortService. Select takes
 * ShopAccTypeSortEntity arguments and returns ShopAccTypeExchangeSeq rows, and Update accepts that
 * same type, so rows from Select can be changed and passed straight to Update. Each method obtains
 * and closes its own service instance.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class ShopAccTypeSortServiceHelper
    {
        public static List<ShopAccTypeExchangeSeq> Select(Context ctx, List<ShopAccTypeSortEntity> lstArgs)
        {
            IShopAccTypeSortService service = ServiceFactory.GetService<IShopAccTypeSortService>(ctx);
            try
            {
                return service.Select(ctx, lstArgs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The boolean result belongs to the service alone, and the helper does not inspect
        /// lstArgs.
        /// </summary>
        public static bool Update(Context ctx, List<ShopAccTypeExchangeSeq> lstArgs)
        {
            IShopAccTypeSortService service = ServiceFactory.GetService<IShopAccTypeSortService>(ctx);
            try
            {
                return service.Update(ctx, lstArgs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
