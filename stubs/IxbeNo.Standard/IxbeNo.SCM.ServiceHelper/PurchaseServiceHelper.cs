// Stand-in for the platform maker's standard modules: the purchase service helper: the safety stock of
// materials (their stock data, T_BD_MATERIALSTOCK.FSAFESTOCK; a material is its organisation's own, so the
// organisation is not read again), by material id.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class PurchaseServiceHelper
    {
        public static Dictionary<long, decimal> GetSafeStock(Context ctx, List<long> materialIds, long orgId)
        {
            if (materialIds.Count == 0) return new Dictionary<long, decimal>();
            return DBUtils.ExecuteDynamicObject(ctx, string.Format("SELECT FMATERIALID, FSAFESTOCK FROM T_BD_MATERIALSTOCK WHERE FMATERIALID IN ({0})", string.Join(",", materialIds.Distinct())))
                .ToDictionary(r => Convert.ToInt64(r["FMATERIALID"]), r => Convert.ToDecimal(r["FSAFESTOCK"] is DBNull ? 0 : r["FSAFESTOCK"]));
        }
    }
}
