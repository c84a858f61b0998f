// Stand-in for the platform maker's standard modules: the purchase module's helper: the master ids of
// materials (T_BD_MATERIAL) or suppliers (T_BD_SUPPLIER) by their ids.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class PurchaseNewServiceHelper
    {
        /// <summary>Each id's master id; kind MATERIAL or SUPPLIER. Ids not found are left out.</summary>
        public static Dictionary<long, long> GetMasterIds(Context ctx, string kind, List<long> ids)
        {
            var result = new Dictionary<long, long>();
            if (ids == null || ids.Count == 0) return result;
            bool material = string.Equals(kind, "MATERIAL", StringComparison.OrdinalIgnoreCase);
            string sql = string.Format("SELECT {0} AS FID, FMASTERID FROM {1} WHERE {0} IN ({2})", material ? "FMATERIALID" : "FSUPPLIERID",
                material ? "T_BD_MATERIAL" : "T_BD_SUPPLIER", string.Join(",", ids.Select((id, i) => "@id" + i)));
            foreach (DynamicObject row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                ids.Select((id, i) => new SqlParam("@id" + i, KDDbType.Int64, id)).ToArray()))
            {
                result[Convert.ToInt64(row["FID"])] = Convert.ToInt64(row["FMASTERID"]);
            }
            return result;
        }
    }
}
