// Stand-in for the platform maker's standard modules: the supply chain's system profile, read from
// the host database (T_BAS_SYSTEMPROFILE: FORGID, FCATEGORY, FKEY, FVALUE). The stock start date is
// the profile STK_StockParameter / StockStartDate.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.Contracts
{
    internal class SystemProfileService : ICommonService, IStartStockService
    {
        public object GetSystemProfile(Context ctx, long orgId, string category, string key, object defaultValue)
        {
            string sql = "SELECT FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FORGID = @orgId AND FCATEGORY = @category AND FKEY = @key";
            return DBUtils.ExecuteScalar<object>(ctx, sql, defaultValue,
                new SqlParam("@orgId", KDDbType.Int64, orgId), new SqlParam("@category", KDDbType.String, category), new SqlParam("@key", KDDbType.String, key));
        }

        public IEnumerable<KeyValuePair<long, DateTime>> GetStkCloseDateByOrgId(Context ctx, IEnumerable<long> orgIds)
        {
            return IxbeNo.SCM.App.Core.CommonService.GetStkCloseDate(ctx, orgIds.ToList());
        }

        public Dictionary<string, object> GetSystemProfileBatch(Context ctx, long[] orgIds, string category, string key)
        {
            var result = new Dictionary<string, object>();
            if (orgIds == null || orgIds.Length == 0) return result;
            var ps = orgIds.Select((id, i) => new SqlParam("@Org" + i, KDDbType.Int64, id)).ToList();
            ps.Add(new SqlParam("@category", KDDbType.String, category));
            ps.Add(new SqlParam("@key", KDDbType.String, key));
            string sql = string.Format("SELECT FORGID, FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = @category AND FKEY = @key AND FORGID IN ({0})",
                string.Join(",", ps.Take(orgIds.Length).Select(p => p.Name)));
            foreach (var row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps.ToArray()))
            {
                result[Convert.ToString(row["FORGID"])] = Convert.ToString(row["FVALUE"]);
            }
            return result;
        }

        public bool IsBuildVoucher(Context ctx, string billTypeId, long billId)
        {
            string sql = "SELECT COUNT(1) FROM T_BAS_VOUCHER WHERE FSOURCEBILLKEY = @formId AND FSOURCEBILLID = @billId";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0,
                new SqlParam("@formId", KDDbType.String, billTypeId), new SqlParam("@billId", KDDbType.Int64, billId)) > 0;
        }

        public object GetUpdateStockDate(Context ctx, long stockOrgId)
        {
            return GetSystemProfile(ctx, stockOrgId, "STK_StockParameter", "StockStartDate", null);
        }
    }
}
