// Stand-in for the host platform: the platform's data service (primary key sequences), names for
// work tables and their removal, queries, base data objects put into rows by their ids.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface IDBService
    {
        IEnumerable<long> GetSequenceInt64(Context ctx, string tableName, int count);
        IEnumerable<int> GetSequenceInt32(Context ctx, string tableName, int count);
        string CreateTemporaryTableName(Context ctx);
        string[] CreateTemporaryTableName(Context ctx, int count);
        void DeleteTemporaryTableName(Context ctx, params string[] tableNames);
        int Execute(Context ctx, string sql);
        Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, Kingdee.BOS.Orm.Metadata.DataEntity.IDataEntityType dynamicObjectType = null, IDictionary<string, string> propertyMap = null, System.Data.CommandType cmdtype = System.Data.CommandType.Text, params SqlParam[] parameters);
        void LoadReferenceObject(Context ctx, Kingdee.BOS.Orm.DataEntity.DynamicObject[] dataObjects, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType dt, bool isRecursive);
    }
}
