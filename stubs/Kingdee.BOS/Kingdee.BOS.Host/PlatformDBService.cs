// Stand-in for the host platform: the data service: new key values through SequenceReader; a work
// table name unique to the call (the caller makes the table), and SQL run, queries and work tables
// dropped through DBUtils.
using System;
using System.Collections.Generic;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Host
{
    public class PlatformDBService : IDBService
    {
        public IEnumerable<long> GetSequenceInt64(Context ctx, string tableName, int count)
        {
            return new SequenceReader(ctx).GetSequence<long>(tableName, count);
        }

        public IEnumerable<int> GetSequenceInt32(Context ctx, string tableName, int count)
        {
            return new SequenceReader(ctx).GetSequence<int>(tableName, count);
        }

        public string CreateTemporaryTableName(Context ctx)
        {
            return "TMP" + Guid.NewGuid().ToString("N").Substring(0, 20).ToUpperInvariant();
        }

        public string[] CreateTemporaryTableName(Context ctx, int count)
        {
            var names = new string[count];
            for (int i = 0; i < count; i++) names[i] = CreateTemporaryTableName(ctx);
            return names;
        }

        public int Execute(Context ctx, string sql)
        {
            return DBUtils.Execute(ctx, sql);
        }

        public void DeleteTemporaryTableName(Context ctx, params string[] tableNames)
        {
            foreach (string name in tableNames ?? new string[0]) DBUtils.DropSessionTemplateTable(ctx, name);
        }

        public Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, Kingdee.BOS.Orm.Metadata.DataEntity.IDataEntityType dynamicObjectType = null, IDictionary<string, string> propertyMap = null, System.Data.CommandType cmdtype = System.Data.CommandType.Text, params SqlParam[] parameters)
        {
            return DBUtils.ExecuteDynamicObject(ctx, strSQL, dynamicObjectType, propertyMap, cmdtype, parameters);
        }
    
        public void LoadReferenceObject(Context ctx, DynamicObject[] dataObjects, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType dt, bool isRecursive)
        {
            Kingdee.BOS.ServiceHelper.DBServiceHelper.LoadReferenceObject(ctx, dataObjects, dt, isRecursive);
        }
    }
}
