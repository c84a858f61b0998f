/*
 * Declares one batch check returning ShopOrderDrawCashAllow items for ShopOrderDrawCashEntity
 * arguments.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IShopOrderDrawCashService
    {
        List<ShopOrderDrawCashAllow> IsAllowDrawCash(Context ctx, List<ShopOrderDrawCashEntity> lstArgs);
    }
}
