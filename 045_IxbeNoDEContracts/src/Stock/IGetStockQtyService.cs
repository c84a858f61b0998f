/*
 * Declares two quantity lookups scoped to an organization ID: a dated batch keyed by material ID,
 * and one for a single material.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts.Stock
{
    public interface IGetStockQtyService
    {
        Dictionary<long, Decimal> GetInwayQty(Context ctx, long orgId, DateTime date, List<long> lstMaterialId);
        Decimal GetStockQty(Context ctx, long orgId, long materialId);
    }
}
