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
            return ExecuteWithTime(ctx, strSQL);
        }

        public static int Execute(Context ctx, string strSQL, IEnumerable<SqlParam> paramList)
        {
            return ExecuteWithTime(ctx, strSQL, paramList, 0);
        }

        public static int Execute(Context ctx, string strSQL, SqlParam param)
        {
            return Execute(ctx, strSQL, new[] { param });
        }

        public static int ExecuteWithTime(Context ctx, string strSQL, IEnumerable<SqlParam> paramList = null, int timeout = 0)
        {
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlCommand cmd = HostDatabase.Command(conn, strSQL, CommandType.Text, paramList, timeout))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Runs the statements in order, in one transaction (the ambient one when there is one); returns the rows they touched.</summary>
        public static int ExecuteBatchWithTime(Context ctx, IEnumerable<string> sqlArray, int batchSize = 0, int timeout = 0)
        {
            int total = 0;
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlTransaction tx = System.Transactions.Transaction.Current == null ? conn.BeginTransaction() : null)
            {
                foreach (string sql in sqlArray)
                {
                    if (string.IsNullOrWhiteSpace(sql)) continue;
                    using (MySqlCommand cmd = HostDatabase.Command(conn, sql, CommandType.Text, null, timeout))
                    {
                        cmd.Transaction = tx;
                        total += Math.Max(0, cmd.ExecuteNonQuery());
                    }
                }
                if (tx != null) tx.Commit();
            }
            return total;
        }

        public static int ExecuteBatch(Context ctx, IEnumerable<string> sqlArray, int batchSize)
        {
            return ExecuteBatch(ctx, sqlArray.Select(sql => new SqlObject(sql, new List<SqlParam>())).ToList());
        }

        /// <summary>Runs the statements in order with their parameters, in one transaction; returns the rows they touched.</summary>
        public static int ExecuteBatch(Context ctx, List<SqlObject> sqlObjects)
        {
            int total = 0;
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlTransaction tx = System.Transactions.Transaction.Current == null ? conn.BeginTransaction() : null)
            {
                foreach (SqlObject o in sqlObjects)
                {
                    using (MySqlCommand cmd = HostDatabase.Command(conn, o.Sql, CommandType.Text, o.Param))
                    {
                        cmd.Transaction = tx;
                        total += Math.Max(0, cmd.ExecuteNonQuery());
                    }
                }
                if (tx != null) tx.Commit();
            }
            return total;
        }

        public static T ExecuteScalar<T>(Context ctx, string strSQL)
        {
            return ExecuteScalar(ctx, strSQL, default(T));
        }

        /// <summary>The first column of the first row; null when there is no row.</summary>
        public static object ExecuteScalar(Context ctx, string strSQL, params SqlParam[] paramList)
        {
            return ExecuteScalar<object>(ctx, strSQL, null, paramList);
        }

        public static T ExecuteScalar<T>(Context ctx, string strSQL, T defaultValue, params SqlParam[] paramList)
        {
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlCommand cmd = HostDatabase.Command(conn, strSQL, CommandType.Text, paramList))
            {
                object v = cmd.ExecuteScalar();
                if (v == null || v == DBNull.Value) return defaultValue;
                if (v is T) return (T)v;
                Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(v, t);
            }
        }

        public static DataSet ExecuteDataSet(Context ctx, string strSQL)
        {
            return ExecuteDataSet(ctx, CommandType.Text, strSQL, null);
        }

        public static DataSet ExecuteDataSet(Context ctx, string strSQL, params SqlParam[] paramList)
        {
            return ExecuteDataSet(ctx, CommandType.Text, strSQL, paramList);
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
            return ExecuteReader(ctx, strSQL, new[] { param });
        }

        public static IDataReader ExecuteReader(Context ctx, string strSQL, IEnumerable<SqlParam> paramList)
        {
            MySqlConnection conn = HostDatabase.Open(ctx);
            try
            {
                MySqlCommand cmd = HostDatabase.Command(conn, strSQL, CommandType.Text, paramList);
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                conn.Dispose();
                throw;
            }
        }

        /// <summary>The rows of the result, read when the call is made.</summary>
        public static IEnumerable<IDataRecord> ExecuteEnumerable(Context ctx, string strSQL, CommandType cmdType = CommandType.Text, params SqlParam[] paramList)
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
                o.DataEntityState.SetDirty(false);
                result.Add(o);
            }
            return result;
        }

        /// <summary>Inserts every row of the table into the database table of the same name, in one
        /// transaction (the ambient one when there is one).</summary>
        public static void BulkInserts(Context ctx, DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0) return;
            string cols = string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            string vals = string.Join(",", dt.Columns.Cast<DataColumn>().Select((c, i) => "@p" + i));
            string sql = "INSERT INTO " + dt.TableName + " (" + cols + ") VALUES (" + vals + ")";
            using (MySqlConnection conn = HostDatabase.Open(ctx))
            using (MySqlTransaction tx = System.Transactions.Transaction.Current == null ? conn.BeginTransaction() : null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var ps = dt.Columns.Cast<DataColumn>().Select((c, i) => new SqlParam("@p" + i, KDDbType.String, row.IsNull(i) ? null : row[i]));
                    using (MySqlCommand cmd = HostDatabase.Command(conn, sql, CommandType.Text, ps))
                    {
                        cmd.Transaction = tx;
                        cmd.ExecuteNonQuery();
                    }
                }
                if (tx != null) tx.Commit();
            }
        }

        /// <summary>Makes the table (its create SQL), then runs the insert SQL once a row, each column
        /// given as the parameter @COLUMN.</summary>
        public static void BulkInserts(Context ctx, string insertSql, string createTableSql, DataTable dt)
        {
            Execute(ctx, createTableSql);
            foreach (DataRow row in dt.Rows)
            {
                Execute(ctx, insertSql, dt.Columns.Cast<DataColumn>().Select(c => new SqlParam("@" + c.ColumnName, KDDbType.String, row.IsNull(c) ? null : row[c])));
            }
        }

        public static DataSet ExecuteStoreProcedure(Context ctx, string procName, IEnumerable<SqlParam> paramList)
        {
            return ExecuteDataSet(ctx, CommandType.StoredProcedure, procName, paramList);
        }

        public static void DropSessionTemplateTable(Context ctx, string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName)) return;
            Execute(ctx, "DROP TABLE IF EXISTS " + tableName);
        }

        /// <summary>Creates a work table of the given columns ("(col type, ...)"), named after the
        /// given name and made unique for this call; returns the name made.</summary>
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
    }
}
