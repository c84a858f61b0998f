// Stand-in for the host platform: the platform's data service (primary key sequences), names for
// work tables and their removal, queries.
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
        void LoadReferenceObject(Context ctx, DynamicObject[] dataObjects, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType dt, bool isRecursive);
        Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, Kingdee.BOS.Orm.Metadata.DataEntity.IDataEntityType dynamicObjectType = null, IDictionary<string, string> propertyMap = null, System.Data.CommandType cmdtype = System.Data.CommandType.Text, params SqlParam[] parameters);
    }
}
