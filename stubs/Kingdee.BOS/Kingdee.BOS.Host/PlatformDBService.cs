// Stand-in for the host platform: the data service: runs the SQL through DBUtils.
using System;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.Host
{
    public class PlatformDBService : IDBService
    {
        public DataSet ExecuteDataSet(Context ctx, string sql)
        {
            return DBUtils.ExecuteDataSet(ctx, sql);
        }

        public int Execute(Context ctx, string sql)
        {
            return DBUtils.Execute(ctx, sql);
        }
    }
}
