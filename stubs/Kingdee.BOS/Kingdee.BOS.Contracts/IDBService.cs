// Stand-in for the host platform: the platform's data service.
using System;
using System.Collections.Generic;
using System.Data;

namespace Kingdee.BOS.Contracts
{
    public interface IDBService
    {
        DataSet ExecuteDataSet(Context ctx, string sql);
        int Execute(Context ctx, string sql);
    }
}
