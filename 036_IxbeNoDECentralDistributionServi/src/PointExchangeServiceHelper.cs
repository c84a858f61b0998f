/*
 * Sends a batch of PointExchangeArg items to IPointExchangeService in one call and returns its
 * list of PointExchangeResult. The service is obtained for each call and closed in a finally
 * block, even if PointExchange throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class PointExchangeServiceHelper
    {
        public static List<PointExchangeResult> PointExchange(Context ctx,List<PointExchangeArg> lstArgs)
        {
            IPointExchangeService service = ServiceFactory.GetService<IPointExchangeService>(ctx);
            try
            {
                return service.PointExchange(ctx,lstArgs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
