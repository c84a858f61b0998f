// Stand-in for the host platform: the host's data access. Every call runs the SQL it is handed,
// unchanged, with its parameters, on the database named in the host settings (MariaDB here);
// nothing is parsed or faked.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using MySql.Data.MySqlClient;

namespace Kingdee.BOS.App.Data
{
    public static class DBUtils
    {
        public static int Execute(Context ctx, string strSQL)
        {
            return ExecuteWithTime(ctx, strSQL, null, 0);
        }

        public static int Execute(Context ctx, string strSQL, SqlParam param)
        {
            return ExecuteWithTime(ctx, strSQL, new List<SqlParam> { param }, 0);
        }

        public static int Execute(Context ctx, string strSQL, IEnumerable<SqlParam> paramList)
        {
            return ExecuteWithTime(ctx, strSQL, paramList, 0);
        }

        public static int ExecuteWithTime(Context ctx, string strSQL, IEnumerable<SqlParam> paramList = null, int timeout = 0)
        {
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlCommand cmd = HostDatabase.Command(conn, strSQL, CommandType.Text, paramList, timeout))
            {
                int n = cmd.ExecuteNonQuery();
                HostDatabase.ReadBack(cmd, paramList);
                return n;
            }
        }

        public static int ExecuteBatch(Context ctx, IEnumerable<string> sqlArray)
        {
            return ExecuteBatchWithTime(ctx, sqlArray, 0, 0);
        }

        public static int ExecuteBatch(Context ctx, IEnumerable<string> sqlArray, int batchSize)
        {
            return ExecuteBatchWithTime(ctx, sqlArray, batchSize, 0);
        }

        /// <summary>Runs the statements in order, in one transaction; returns the rows they touched.</summary>
        public static int ExecuteBatchWithTime(Context ctx, IEnumerable<string> sqlArray, int batchSize, int timeout)
        {
            return ExecuteBatch(ctx, sqlArray.Select(s => new SqlObject(s, new List<SqlParam>())), timeout);
        }

        public static int ExecuteBatch(Context ctx, IEnumerable<SqlObject> sqlObjects)
        {
            return ExecuteBatch(ctx, sqlObjects, 0);
        }

        private static int ExecuteBatch(Context ctx, IEnumerable<SqlObject> sqlObjects, int timeout)
        {
            int total = 0;
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlTransaction tx = conn.BeginTransaction())
            {
                foreach (SqlObject o in sqlObjects)
                {
                    if (o == null || string.IsNullOrWhiteSpace(o.Sql)) continue;
                    using (MySqlCommand cmd = HostDatabase.Command(conn, o.Sql, CommandType.Text, o.Param, timeout))
                    {
                        cmd.Transaction = tx;
                        total += Math.Max(0, cmd.ExecuteNonQuery());
                    }
                }
                tx.Commit();
            }
            return total;
        }

        public static T ExecuteScalar<T>(Context ctx, string strSQL, T defaultValue, params SqlParam[] paramList)
        {
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlCommand cmd = HostDatabase.Command(conn, strSQL, CommandType.Text, paramList))
            {
                object v = cmd.ExecuteScalar();
                HostDatabase.ReadBack(cmd, paramList);
                if (v == null || v == DBNull.Value) return defaultValue;
                if (v is T) return (T)v;
                Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(v, t);
            }
        }

        public static DataSet ExecuteDataSet(Context ctx, string strSQL)
        {
            return ExecuteDataSet(ctx, strSQL, (IEnumerable<SqlParam>)null);
        }

        public static DataSet ExecuteDataSet(Context ctx, string strSQL, params SqlParam[] paramList)
        {
            return ExecuteDataSet(ctx, strSQL, (IEnumerable<SqlParam>)paramList);
        }

        public static DataSet ExecuteDataSet(Context ctx, string strSQL, IEnumerable<SqlParam> paramList)
        {
            return ExecuteDataSet(ctx, CommandType.Text, strSQL, paramList);
        }

        public static DataSet ExecuteDataSet(Context ctx, CommandType cmdType, string strSQL, IEnumerable<SqlParam> paramList)
        {
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlCommand cmd = HostDatabase.Command(conn, strSQL, cmdType, paramList))
            using (var adapter = new MySqlDataAdapter(cmd))
            {
                var ds = new DataSet();
                adapter.Fill(ds);
                HostDatabase.ReadBack(cmd, paramList);
                return ds;
            }
        }

        /// <summary>A reader over the result; closing it closes its connection.</summary>
        public static IDataReader ExecuteReader(Context ctx, string strSQL)
        {
            return ExecuteReader(ctx, strSQL, (IEnumerable<SqlParam>)null);
        }

        public static IDataReader ExecuteReader(Context ctx, string strSQL, SqlParam param)
        {
            return ExecuteReader(ctx, strSQL, new List<SqlParam> { param });
        }

        public static IDataReader ExecuteReader(Context ctx, string strSQL, IEnumerable<SqlParam> paramList)
        {
            return ExecuteReader(ctx, strSQL, paramList, CommandType.Text);
        }

        public static IDataReader ExecuteReader(Context ctx, string strSQL, IEnumerable<SqlParam> paramList, CommandType cmdType)
        {
            MySqlConnection conn = HostDatabase.Open(ctx);
            try
            {
                MySqlCommand cmd = HostDatabase.Command(conn, strSQL, cmdType, paramList);
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                conn.Dispose();
                throw;
            }
        }

        public static IEnumerable<IDataRecord> ExecuteEnumerable(Context ctx, string strSQL)
        {
            return ExecuteEnumerable(ctx, strSQL, CommandType.Text);
        }

        /// <summary>The rows of the result, read when the call is made.</summary>
        public static IEnumerable<IDataRecord> ExecuteEnumerable(Context ctx, string strSQL, CommandType cmdType, params SqlParam[] paramList)
        {
            using (DataSet ds = ExecuteDataSet(ctx, cmdType, strSQL, paramList))
            {
                DataTable table = ds.Tables.Count > 0 ? ds.Tables[ds.Tables.Count - 1] : new DataTable();
                return table.Rows.Cast<DataRow>().Select(r => (IDataRecord)new RowRecord(r)).ToList();
            }
        }

        /// <summary>Each row of the result as a DynamicObject whose properties are the result's columns.</summary>
        public static DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSQL, IDataEntityType dynamicObjectType = null, IDictionary<string, string> propertyMap = null, CommandType cmdtype = CommandType.Text, params SqlParam[] parameters)
        {
            DataTable table;
            using (DataSet ds = ExecuteDataSet(ctx, cmdtype, strSQL, parameters))
            {
                table = ds.Tables.Count > 0 ? ds.Tables[ds.Tables.Count - 1] : new DataTable();
            }
            var type = dynamicObjectType as DynamicObjectType;
            if (type == null)
            {
                type = new DynamicObjectType("QueryResult");
                foreach (DataColumn c in table.Columns)
                {
                    type.RegisterSimpleProperty(c.ColumnName, c.DataType);
                }
            }
            var result = new DynamicObjectCollection(type);
            foreach (DataRow row in table.Rows)
            {
                var o = new DynamicObject(type);
                foreach (DataColumn c in table.Columns)
                {
                    string name = c.ColumnName;
                    string mapped;
                    if (propertyMap != null && propertyMap.TryGetValue(name, out mapped)) name = mapped;
                    o[name] = row.IsNull(c) ? null : row[c];
                }
                result.Add(o);
            }
            return result;
        }

        public static DataSet ExecuteStoreProcedure(Context ctx, string procName, IEnumerable<SqlParam> paramList)
        {
            return ExecuteDataSet(ctx, CommandType.StoredProcedure, procName, paramList);
        }

        /// <summary>Creates a work table of the given columns, named after the given name and made
        /// unique for this call; returns the name made.</summary>
        public static string CreateSessionTemplateTable(Context ctx, string tableName, string tableDefine)
        {
            string name = (tableName + "_" + Guid.NewGuid().ToString("N").Substring(0, 12)).ToUpperInvariant();
            Execute(ctx, "CREATE TABLE " + name + " " + tableDefine);
            return name;
        }

        public static void CreateSessionTemplateTableIndex(Context ctx, string indexSql)
        {
            Execute(ctx, indexSql);
        }

        public static void DropSessionTemplateTable(Context ctx, string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName)) return;
            Execute(ctx, "DROP TABLE IF EXISTS " + tableName);
        }

        /// <summary>Inserts every row of the table into the database table of the same name.</summary>
        public static void BulkInserts(Context ctx, DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0) return;
            string cols = string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            string vals = string.Join(",", dt.Columns.Cast<DataColumn>().Select((c, i) => "@p" + i));
            string sql = "INSERT INTO " + dt.TableName + " (" + cols + ") VALUES (" + vals + ")";
            var batch = new List<SqlObject>();
            foreach (DataRow row in dt.Rows)
            {
                var ps = new List<SqlParam>();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    ps.Add(new SqlParam("@p" + i, KDDbType.String, row.IsNull(i) ? null : row[i]));
                }
                batch.Add(new SqlObject(sql, ps));
            }
            ExecuteBatch(ctx, batch);
        }
    }
}
