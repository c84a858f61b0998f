/*
 * Declares two organization-scoped lookups: an int ID from a use-org/org pair, and a
 * DynamicObjectCollection for given FIDs.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts.Stock
{
    public interface IStockService
    {
        int GetStockID(Context ctx, long useOrgId, long orgId);
        DynamicObjectCollection GetNonDefaultStockMat(Context ctx, long orgId, List<long> fidList);
    }
}
