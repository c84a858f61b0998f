// Stand-in for the platform maker's standard modules: the stock start of the stock organisations:
// their stock start dates (system profile, category STK, key STKStartDate), by organisation id text.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.App.Core
{
    public class StartStockService
    {
        public Dictionary<string, object> GetBatchStockDate(Context ctx, List<long> orgIds)
        {
            var result = new Dictionary<string, object>();
            if (orgIds == null || orgIds.Count == 0) return result;
            var ps = orgIds.Select((id, i) => new SqlParam("@Org" + i, KDDbType.Int64, id)).ToArray();
            string sql = string.Format("SELECT FORGID, FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = 'STK' AND FKEY = 'STKStartDate' AND FORGID IN ({0})",
                string.Join(",", ps.Select(p => p.Name)));
            foreach (var row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps))
            {
                result[Convert.ToString(row["FORGID"])] = row["FVALUE"];
            }
            return result;
        }
    }
}
