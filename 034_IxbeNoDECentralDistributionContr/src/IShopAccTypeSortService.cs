/*
 * Declares a Select turning ShopAccTypeSortEntity arguments into ShopAccTypeExchangeSeq records,
 * and an Update taking such records and returning a bool.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Common.BusinessEntity.CD;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IShopAccTypeSortService
    {
        List<ShopAccTypeExchangeSeq> Select(Context ctx, List<ShopAccTypeSortEntity> args);

        bool Update(Context ctx, List<ShopAccTypeExchangeSeq> args);
    }
}
