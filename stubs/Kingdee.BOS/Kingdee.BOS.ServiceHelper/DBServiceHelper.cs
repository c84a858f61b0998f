// Stand-in for the host platform: the data service helper of the client side: runs the SQL it is
// handed through DBUtils; new key values come from the host's sequences (SequenceReader).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;

namespace Kingdee.BOS.ServiceHelper
{
    public static class DBServiceHelper
    {
        public static T ExecuteScalar<T>(Context ctx, string sql, T defaultValue, params SqlParam[] paramList)
        {
            return DBUtils.ExecuteScalar(ctx, sql, defaultValue, paramList);
        }

        public static int Execute(Context ctx, string sql)
        {
            return DBUtils.Execute(ctx, sql);
        }

        public static Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, Kingdee.BOS.Orm.Metadata.DataEntity.IDataEntityType dynamicObjectType = null, IDictionary<string, string> propertyMap = null, CommandType cmdtype = CommandType.Text, params SqlParam[] parameters)
        {
            return DBUtils.ExecuteDynamicObject(ctx, strSQL, dynamicObjectType, propertyMap, cmdtype, parameters);
        }

        /// <summary>Fills the base data objects of rows that hold only their ids (PROPERTY_Id), for the
        /// base data fields of the entity of that data type (in the forms the host has loaded).</summary>
        public static void LoadReferenceObject(Context ctx, Kingdee.BOS.Orm.DataEntity.DynamicObject[] dataObjects, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType type, bool isRecursion)
        {
            var meta = Kingdee.BOS.Host.FormMetadataStore.OfEntityType(type);
            if (meta == null) return;
            var model = new Kingdee.BOS.Host.HostFormModel(ctx, meta.BusinessInfo);
            var fields = meta.BusinessInfo.Entrys.First(e => e.DynamicObjectType == type).Fields.OfType<Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField>()
                .Where(f => !(f is Kingdee.BOS.Core.Metadata.FieldElement.MulBaseDataField)).ToList();
            foreach (var row in dataObjects)
            {
                foreach (var f in fields)
                {
                    if (row[f.PropertyName] is Kingdee.BOS.Orm.DataEntity.DynamicObject) continue;
                    model.Put(row, f, f.PropertyName, row[f.PropertyName + "_Id"]);
                }
            }
        }

        public static DataSet ExecuteDataSet(Context ctx, string sql)
        {
            return DBUtils.ExecuteDataSet(ctx, sql);
        }

        public static DataSet ExecuteDataSet(Context ctx, string sql, params SqlParam[] paramList)
        {
            return DBUtils.ExecuteDataSet(ctx, sql, paramList);
        }

        public static IDataReader ExecuteReader(Context ctx, string sql)
        {
            return DBUtils.ExecuteReader(ctx, sql, (SqlParam)null);
        }

        public static IDataReader ExecuteReader(Context ctx, string sql, List<SqlParam> paramList)
        {
            return DBUtils.ExecuteReader(ctx, sql, paramList);
        }

        public static int[] GetSequenceInt32(Context ctx, string tableName, int count)
        {
            return new SequenceReader(ctx).GetSequence<int>(tableName, count).ToArray();
        }
    }
}
