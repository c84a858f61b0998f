// Stand-in for the host platform: the platform's data service (primary key sequences), names for
// work tables and their removal.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Contracts
{
    public interface IDBService
    {
        IEnumerable<long> GetSequenceInt64(Context ctx, string tableName, int count);
        string CreateTemporaryTableName(Context ctx);
        void DeleteTemporaryTableName(Context ctx, string[] tableNames);
        int Execute(Context ctx, string sql);
    }
}
