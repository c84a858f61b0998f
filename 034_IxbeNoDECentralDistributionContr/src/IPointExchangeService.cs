/*
 * Declares one batch call turning PointExchangeArg items into PointExchangeResult items.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IPointExchangeService{
        List<PointExchangeResult> PointExchange(Context ctx, List<PointExchangeArg> args);
    }
}
