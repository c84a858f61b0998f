// Stand-in for the platform maker's standard modules: the cost accounting's system parameters: the
// system profile's value (category HS) of the key for the organisation and accounting book, or null.
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.FIN.HS.App.Core
{
    public class HookService
    {
        public object GetSystemParaData(Context ctx, long orgId, long acctBookId, string key, string parameterFormId)
        {
            string sql = "SELECT FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = 'HS' AND FORGID = @OrgId AND FACCOUNTBOOKID = @BookId AND FKEY = @Key";
            return DBUtils.ExecuteScalar<object>(ctx, sql, null, new SqlParam("@OrgId", KDDbType.Int64, orgId),
                new SqlParam("@BookId", KDDbType.Int64, acctBookId), new SqlParam("@Key", KDDbType.String, key));
        }
    }
}
