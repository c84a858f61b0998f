// Stand-in for the platform maker's standard modules: the supply chain's system profile, read from
// the host database (T_BAS_SYSTEMPROFILE: FORGID, FCATEGORY, FKEY, FVALUE). The stock start date is
// the profile STK_StockParameter / StockStartDate.
using System;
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

        public object GetUpdateStockDate(Context ctx, long stockOrgId)
        {
            return GetSystemProfile(ctx, stockOrgId, "STK_StockParameter", "StockStartDate", null);
        }
    }
}
