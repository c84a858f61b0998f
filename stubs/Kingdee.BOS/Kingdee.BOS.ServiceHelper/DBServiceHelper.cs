// Stand-in for the host platform: the data service helper of the client side: runs the SQL it is
// handed through DBUtils; new key values come from the host's sequences (SequenceReader).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Core;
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

        /// <summary>Puts into each row the base data objects of its base data fields whose ids (PROPERTY_Id) it
        /// holds, as the described form whose entity has the rows' type reads them.</summary>
        public static void LoadReferenceObject(Context ctx, Kingdee.BOS.Orm.DataEntity.DynamicObject[] dataObjects, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType dt, bool isRecursive)
        {
            var entity = Kingdee.BOS.Host.FormMetadataStore.EntityOf(dt);
            if (entity == null) throw new KDException("DBServiceHelper", "no described form has rows of " + dt.Name);
            foreach (var field in entity.Fields.OfType<Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField>().Where(f => !(f is Kingdee.BOS.Core.Metadata.FieldElement.MulBaseDataField)))
            {
                foreach (var o in dataObjects.Where(o => o.DynamicObjectType.Properties.Contains(field.PropertyName + "_Id")))
                {
                    o[field.PropertyName] = Kingdee.BOS.Host.HostFormModel.BaseDataObject(ctx, field, o[field.PropertyName + "_Id"]);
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
