// Stand-in for the host platform: business object types by table. The type of a table's rows has
// one simple property per column of that table in the host database (none when the table is missing).
using System;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public static class GlobalContextService
    {
        public static DynamicObjectType GetBizObjectType(Context ctx, string tableName)
        {
            var type = new DynamicObjectType(tableName);
            const string sql = "SELECT COLUMN_NAME, DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table ORDER BY ORDINAL_POSITION";
            DataSet ds = DBUtils.ExecuteDataSet(ctx, sql, new SqlParam("@table", KDDbType.String, tableName));
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                type.RegisterSimpleProperty(Convert.ToString(row["COLUMN_NAME"]), ClrType(Convert.ToString(row["DATA_TYPE"])));
            }
            return type;
        }

        private static Type ClrType(string dataType)
        {
            switch (dataType.ToLowerInvariant())
            {
                case "int": case "smallint": case "tinyint": return typeof(int);
                case "bigint": return typeof(long);
                case "decimal": case "numeric": return typeof(decimal);
                case "float": case "double": return typeof(double);
                case "date": case "datetime": case "timestamp": return typeof(DateTime);
                case "bit": return typeof(bool);
                default: return typeof(string);
            }
        }
    }
}
