/*
 * Writes the rows of a DataTable into the same-named table of a SQL Server database, by one of two
 * routes. BatchInsertUpdateDelete opens its own SqlConnection from the connection row stored for
 * the current data center. It then reads back the target rows whose primary keys match each slice
 * of the source, edits them in a DataSet according to the operation, and lets a SqlCommandBuilder
 * write the changes inside one transaction. BatchMergeInsUpdDel instead builds one parameterized
 * INSERT, UPDATE or DELETE per row through the Fix helpers and runs them with DBUtils.ExecuteBatch
 * inside a KDTransactionScope. Both depend on table.TableName and table.PrimaryKey being set, and
 * ConvertDbType supplies the parameter types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.ExchangeData.Model;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.ExchangeData
{
    /// <summary>
    /// 本类依靠的需求：
    /// 1、表的源数据结构和目标数据结构必须一模一样
    /// 2、表要有主键，并且要正确设置，程序会根据主键进行数据比对
    /// </summary>
    public static class DBMergeUtils
    {
        /// <summary>
        /// Becomes the adapter's UpdateBatchSize, the number of changed rows Da.Update sends per
        /// round trip; the perSize argument separately decides how many source rows each slice
        /// reads.
        /// </summary>
        public static int BatchSize = 2000;
        /// <summary>
        /// Timeout in seconds applied to the adapter's select command.
        /// </summary>
        public static int CommandTimeOut = 600;
        /// <summary>
        /// 批量插入、更新、删除数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="table">数据表，包括TableName属性必须填写确切的表名;另外dt.PrimaryKey 属性必填，否则会出现业务逻辑错误。</param>
        /// <param name="Operation">如果是非回写账套，请慎用 delete。</param>
        /// <param name="perSize">每一批次处理的记录数，默认2000</param>
        /// <param name="Conf"></param>
        public static void BatchInsertUpdateDelete(Context ctx, DataTable table, string Operation, int perSize = 2000, ConflictOption Conf = ConflictOption.OverwriteChanges)
        {

            // The name is used verbatim in the generated SELECT, so an unnamed table has no target
            // to be matched against.
            if (string.IsNullOrEmpty(table.TableName))
            {
                throw new Exception("DataTable.TableName属性不能为空");
            }

            DataTable connectionConfig;
            SqlConnection SqlConnection;
            SqlCommand SqlCommand;
            SqlDataAdapter Da;
            SqlCommandBuilder SqlCommandBuilder;
            SqlTransaction SqlTransaction;

            #region 创建数据库链接
            // Connection settings come from the T_BAS_DBCONNECTION row whose FNUMBER equals the
            // context's data center name; if several rows match, only the first is read.
            connectionConfig = DBUtils.ExecuteDataSet(ctx, "SELECT * FROM T_BAS_DBCONNECTION WHERE FNUMBER=@FNUMBER", new SqlParam("@FNUMBER", KDDbType.String, ctx.DataCenterName)).Tables[0];
            if (connectionConfig == null || connectionConfig.Rows.Count == 0)
            {
                throw new Exception("没有对应的数据库连接配置，请联系管理员，在Cloud中【系统管理->集成平台->源系统数据连接】做数据中心的系统设置！");
            }
            #region 初始化
            string ip = connectionConfig.Rows[0].Field<string>("FCONNECTIONIP");
            string userName = connectionConfig.Rows[0].Field<string>("FUSERNAME");
            string password = connectionConfig.Rows[0].Field<string>("FPASSWORD");
            string Entity = connectionConfig.Rows[0].Field<string>("FDBENTITY");

            #endregion
            #region  创建数据库链接，注意释放！！！
            // The connection built here is closed and disposed in the finally block on both the
            // success and the failure path.
            string conn = string.Format("Data Source={0};User Id={1};Password={2};Initial Catalog ={3}", ip, userName, password, Entity);
            SqlConnection = new SqlConnection(conn);
            SqlCommand = SqlConnection.CreateCommand();
            SqlCommand.CommandTimeout = CommandTimeOut;
            SqlCommand.CommandType = CommandType.Text;
            Da = new SqlDataAdapter(SqlCommand);
            // The builder derives INSERT, UPDATE and DELETE commands from the select text when
            // Update runs; with OverwriteChanges its UPDATE and DELETE match rows by the key
            // columns only.
            SqlCommandBuilder = new SqlCommandBuilder(Da);
            SqlCommandBuilder.ConflictOption = Conf;
            SqlTransaction = null;
            #endregion
            #endregion

            try
            {
                #region 获得字段信息,包括主键多字段
                string Columns = " * ";
                // Delete fetches every target column; the other operations select only the
                // source's columns, collected as ",A,B,C" and stripped of the leading comma when
                // the SQL is built.
                if (Operation != ConstInfo.Operation_Delete)
                {
                    Columns = "";
                    foreach (DataColumn dc in table.Columns)
                    {
                        Columns += ("," + dc.ColumnName);
                    }
                }
                DataColumn[] Keys = table.PrimaryKey;
                string WhereKeys = "";
                // Builds a SQL expression that turns the key columns into text with '@' after
                // each, e.g. keys FID int and FCode nvarchar give
                // convert(nvarchar(max),FID)+'@'+FCode+'@' once the trailing plus is trimmed.
                for (int i = 0; i < Keys.Length; i++)
                {
                    if (Keys[i].DataType == typeof(DateTime))
                    {
                        // Style 121 prints 23 characters down to milliseconds, the same layout
                        // tmpFunc produces on the client side.
                        WhereKeys += "convert(nvarchar(23)," + Keys[i].ColumnName + ",121)+'@'+";
                    }
                    else if (Keys[i].DataType != typeof(string))
                    {
                        WhereKeys += "convert(nvarchar(max)," + Keys[i].ColumnName + ")+'@'+";
                    }
                    else
                    {
                        WhereKeys += Keys[i].ColumnName + "+'@'+";
                    }
                }

                WhereKeys = WhereKeys.TrimEnd('+');
                // Client-side twin of WhereKeys: each key value is followed by '@' so the strings
                // equal what the SQL expression yields, e.g. FID 5 and FCode A give "5@A@"; bool
                // becomes 1 or 0 and a Guid is upper-cased to match SQL Server's text form.
                System.Func<DataRow, DataColumn[], string> tmpFunc = (DataRow dr, DataColumn[] pKeys) =>
                {
                    List<object> KeyColl = new List<object>();
                    foreach (var key in pKeys)
                    {
                        object v = dr[key.ColumnName];
                        if (v is DateTime) v = ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                        else if (v is bool) v = (bool)v ? "1" : "0";
                        else if (v is Guid) v = v.ToString().ToUpperInvariant();
                        KeyColl.Add(string.Format(CultureInfo.InvariantCulture, "{0}@", v));
                    }
                    return string.Join("", KeyColl);
                };
                #endregion

                #region 开始进行比对
                // One transaction covers every slice, so a failure in a later slice also undoes
                // the rows written by earlier ones.
                SqlConnection.Open();
                SqlTransaction = SqlConnection.BeginTransaction();
                Da.UpdateBatchSize = BatchSize;
                // Fill must run inside the open local transaction, because SqlClient rejects a
                // command on that connection that does not carry it.
                Da.SelectCommand.Transaction = SqlTransaction;
                // Slice count is the ceiling of TotalCount / perSize: 4500 rows with perSize 2000
                // run as 2000, 2000 and 500; zero rows run no slice and just commit.
                int TotalCount = table.Rows.Count;  //总的行数
                //用这种办法防止数组结果集过大，一次搞不定
                for (int k = 0; k < (table.Rows.Count % perSize == 0 ? TotalCount / perSize : TotalCount / perSize + 1); k++)
                {
                    //从源表中捞取本批次处理记录
                    DataTable SrcTable = table.AsEnumerable().Skip(k * perSize).Take(perSize).CopyToDataTable();
                    // CopyToDataTable keeps neither the table name nor the primary key, so both
                    // are restored on the slice.
                    SrcTable.TableName = table.TableName;
                    //设置DataTable的主键
                    DataColumn[] primaryKey = new DataColumn[table.PrimaryKey.Length];
                    for (int i = 0; i < table.PrimaryKey.Length; i++)
                    {
                        // Key columns are looked up in the copy by their trimmed names.
                        primaryKey[i] = SrcTable.Columns[table.PrimaryKey[i].ColumnName.Trim()];
                    }
                    SrcTable.PrimaryKey = primaryKey;
                    //按段拼接SQL
                    var keys = SrcTable.Select().Select(row => tmpFunc(row, primaryKey));
                    // Gives e.g. (convert(nvarchar(max),FID)+'@') in ('5@','6@'); a quote inside a
                    // key value is doubled so it stays within its literal.
                    var Where = string.Format("({0}) in ('{1}')", WhereKeys, string.Join("','", keys.Select(key => key.Replace("'", "''")).ToArray<string>()));
                    // Trim(',') drops the leading comma of the column list; the delete case keeps
                    // " * ".
                    string SQLHead = string.Format("select {1} from {0} where {2} ", SrcTable.TableName, Columns.Trim(','), Where);
                    Da.SelectCommand.CommandText = SQLHead;

                    // The copy carries the slice's primary key and becomes the parent side of the
                    // relation below.
                    DataTable temp_tb = SrcTable.Copy();


                    // Fill names its result table targTable, so it is Tables[0] and the added copy
                    // is Tables[1].
                    DataSet targetDs = new DataSet();
                    //写死目标表取数
                    Da.Fill(targetDs, "targTable");
                    //用于建立关联关系
                    targetDs.Tables.Add(temp_tb);
                    // The filled table gets its key set here from the same column names, so the
                    // relation can pair it column for column with the source copy.
                    DataColumn[] ps = new DataColumn[Keys.Length];
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        ps[i] = targetDs.Tables[0].Columns[Keys[i].ColumnName.Trim()];
                    }
                    targetDs.Tables[0].PrimaryKey = ps;
                    // Through this relation GetChildRows returns, for each source row, the fetched
                    // target row with the same key values, or nothing if the key is absent.
                    temp_tb.ChildRelations.Add("SrcToTarget", temp_tb.PrimaryKey, targetDs.Tables[0].PrimaryKey);

                    #region 开始逐行处理
                    // Upsert: a matching target row is overwritten and a missing one is added,
                    // which Update later sends as UPDATE or INSERT.
                    if (ConstInfo.Operation_Other == Operation)
                    {
                        int count = temp_tb.Columns.Count;
                        foreach (DataRow dr in temp_tb.Rows)
                        {
                            var yrs = dr.GetChildRows("SrcToTarget");
                            if (yrs.Length > 0)
                            {
                                // Values are copied by ordinal, which lines up because the select
                                // listed exactly the source's columns in their order.
                                for (int j = 0; j < count; j++)
                                    yrs[0][j] = dr[j];
                            }
                            else
                            {
                                var yr = targetDs.Tables[0].NewRow();
                                for (int j = 0; j < count; j++)
                                    yr[j] = dr[j];
                                targetDs.Tables[0].Rows.Add(yr);
                            }
                        }
                    }
                    // Only rows already in the target are changed; source rows without a match are
                    // skipped.
                    if (ConstInfo.Operation_Update == Operation)
                    {
                        int count = temp_tb.Columns.Count;
                        foreach (DataRow dr in temp_tb.Rows)
                        {
                            var yrs = dr.GetChildRows("SrcToTarget");
                            if (yrs.Length > 0)
                            {
                                for (int j = 0; j < count; j++)
                                    yrs[0][j] = dr[j];
                            }
                        }
                    }
                    // Only keys absent from the target are added; existing target rows are left as
                    // they are.
                    if (ConstInfo.Operation_Insert == Operation)
                    {
                        int count = temp_tb.Columns.Count;
                        foreach (DataRow dr in temp_tb.Rows)
                        {
                            var yrs = dr.GetChildRows("SrcToTarget");
                            if (yrs.Length == 0)
                            {
                                var yr = targetDs.Tables[0].NewRow();
                                for (int j = 0; j < count; j++)
                                    yr[j] = dr[j];
                                targetDs.Tables[0].Rows.Add(yr);
                            }
                        }
                    }
                    // Every fetched target row, meaning each one whose key appears in this slice,
                    // is marked deleted without comparing other values.
                    if (ConstInfo.Operation_Delete == Operation)
                    {
                        foreach (DataRow dr in targetDs.Tables[0].Rows)
                        {
                            dr.Delete();
                        }
                    }
                    #endregion
                    // Rows go out by RowState: Added as INSERT, Modified as UPDATE, Deleted as
                    // DELETE; an operation string that matched no branch changes nothing, so
                    // nothing is sent.
                    Da.Update(targetDs.Tables[0]);
                }
                // Reached only after every slice has been written.
                SqlTransaction.Commit();
                #endregion
            }
            catch (Exception exx)
            {
                // The transaction is still null when the failure happens before BeginTransaction,
                // for example when Open fails.
                if (SqlTransaction != null)
                    SqlTransaction.Rollback();
                throw exx;
            }
            finally
            {
                // Runs after the rollback and rethrow as well, so the connection is released on
                // every path.
                SqlConnection.Close();
                SqlConnection.Dispose();

            }
        }

        /// <summary>
        /// 采用SQL批量方式，结合INSERT、UPDATE、DELETE方式，选择插入、更新、删除等模式.遍历整个DataTable进行逐行处理
        /// 缺点：效率不高，容易死锁
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="table">数据表，TableName属性必须填写确切的表名</param>
        /// <param name="operation">操作类型，可以选择insert、update、delete、other四种方式分别进行单独的插入、更新、删除操作，或者采用other方式进行综合处理</param>
        /// <param name="perSize">执行的批量大小，默认2000</param>
        public static void BatchMergeInsUpdDel(Context ctx, DataTable table, string operation, int perSize = 2000)
        {
            // The name is placed directly into every generated statement.
            if (string.IsNullOrEmpty(table.TableName))
            {
                throw new Exception("DataTable.TableName属性不能为空");
            }
            try
            {

                //根据传入的操作类型进行组装SQL
                List<SqlObject> sqlObjects = new List<SqlObject>();
                // Insert, update and delete build one statement per row up front; for other the
                // list starts empty.
                if (operation == ConstInfo.Operation_Insert)
                    sqlObjects.AddRange(FixBatchInsertSQLs(table));
                if (operation == ConstInfo.Operation_Update)
                    sqlObjects.AddRange(FixBatchUpdateSQLs(table));
                if (operation == ConstInfo.Operation_Delete)
                    sqlObjects.AddRange(FixBatchDeleteSQLs(table));


                //执行增删改，使用事务
                using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // Each row's UPDATE runs at once; when ExecuteBatch returns 0, taken as no row
                    // matched, an INSERT for that row is queued, e.g. a new key updates nothing
                    // and is inserted in the final batch.
                    if (operation == ConstInfo.Operation_Other)
                    {
                        foreach (DataRow dr in table.Rows)
                        {
                            //先更新，如果没有更新到记录再插入
                            if (DBUtils.ExecuteBatch(ctx, new List<SqlObject>() { FixUpdateSQL(dr) }) == 0)
                                sqlObjects.Add(FixInsertSQL(dr));
                        }
                    }
                    // Queued statements all run inside the scope; if anything throws before
                    // Complete, disposing the scope rolls the work back.
                    DBUtils.ExecuteBatch(ctx, sqlObjects);
                    transactionScope.Complete();                    
                }
            }
            catch (Exception e)
            {
                // The exception is rethrown to the caller after the scope has been disposed.
                throw e;
            }

        }

        //Insert操作，传表
        private static List<SqlObject> FixBatchInsertSQLs(DataTable dt)
        {
            List<SqlObject> result = new List<SqlObject>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(FixInsertSQL(dr));
            }
            return result;

        }
        //Insert操作，传记录
        private static SqlObject FixInsertSQL(DataRow dr)
        {

            // Every column becomes a parameter of its own name, e.g. FID and FName give INSERT
            // INTO T (FID,FName) VALUES(@FID,@FName).
            string strSQL = "INSERT INTO {0} ({1}) VALUES({2})";

            List<string> columns = new List<string>();
            List<string> values = new List<string>();
            List<SqlParam> sqlParams = new List<SqlParam>();

            foreach (DataColumn c in dr.Table.Columns)
            {
                columns.Add(c.ColumnName);

                values.Add("@" + c.ColumnName);

                sqlParams.Add(new SqlParam("@" + c.ColumnName, ConvertDbType(c.DataType), dr[c.ColumnName]));

            }

            return new SqlObject(string.Format(strSQL, dr.Table.TableName, string.Join(",", columns), string.Join(",", values)), sqlParams);
        }

        //update操作，传入表
        private static List<SqlObject> FixBatchUpdateSQLs(DataTable dt)
        {
            List<SqlObject> result = new List<SqlObject>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(FixUpdateSQL(dr));
            }
            return result;
        }
        //update操作，传入记录
        private static SqlObject FixUpdateSQL(DataRow dr)
        {
            // Key columns form the AND-joined WHERE and the rest form SET, e.g. key FID with FName
            // gives UPDATE T SET FName=@FName WHERE FID=@FID; every column is still passed as a
            // parameter.
            string strSQL = "UPDATE {0} SET {1} WHERE {2}";

            List<string> columns = new List<string>();
            List<string> primaryKeys = new List<string>();

            List<SqlParam> sqlParams = new List<SqlParam>();

            //遍历数据行的所有列，赋值
            foreach (DataColumn dc in dr.Table.Columns)
            {
                //拼columns 和 SQL
                if (!dr.Table.PrimaryKey.Contains(dc))
                {
                    columns.Add(dc.ColumnName + "=@" + dc.ColumnName);
                }
                else
                {
                    primaryKeys.Add(dc.ColumnName + "=@" + dc.ColumnName);
                }

                //拼SqlParam
                sqlParams.Add(new SqlParam("@" + dc.ColumnName, ConvertDbType(dc.DataType), dr[dc.ColumnName]));
            }
            return new SqlObject(string.Format(strSQL, dr.Table.TableName, string.Join(",", columns), string.Join(" AND ", primaryKeys)), sqlParams);
        }

        //delete操作，传表
        private static List<SqlObject> FixBatchDeleteSQLs(DataTable dt)
        {
            List<SqlObject> result = new List<SqlObject>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(FixDeleteSQL(dr));
            }
            return result;
        }
        //delete操作，传几个
        private static SqlObject FixDeleteSQL(DataRow dr)
        {

            // Only the primary key columns are matched, so other column values of the row play no
            // part.
            string strSQL = "DELETE FROM {0} WHERE {1}";

            List<string> primaryKeys = new List<string>();

            List<SqlParam> sqlParams = new List<SqlParam>();
            //主键赋值
            foreach (DataColumn dc in dr.Table.PrimaryKey)
            {
                primaryKeys.Add(dc.ColumnName + "=@" + dc.ColumnName);
                sqlParams.Add(new SqlParam("@" + dc.ColumnName, ConvertDbType(dc.DataType), dr[dc.ColumnName]));
            }


            return new SqlObject(string.Format(strSQL, dr.Table.TableName, string.Join(" AND ", primaryKeys)), sqlParams);
        }
        /// <summary>
        /// Same key-matching shape as the delete statement, returning every column of the matching
        /// rows.
        /// </summary>
        private static SqlObject FixSelectSQL(DataRow dr)
        {
            string strSQL = "SELECT * FROM {0} WHERE {1}";


            List<string> primaryKeys = new List<string>();

            List<SqlParam> sqlParams = new List<SqlParam>();
            //主键赋值
            foreach (DataColumn dc in dr.Table.PrimaryKey)
            {
                primaryKeys.Add(dc.ColumnName + "=@" + dc.ColumnName);
                sqlParams.Add(new SqlParam("@" + dc.ColumnName, ConvertDbType(dc.DataType), dr[dc.ColumnName]));
            }
            return new SqlObject(string.Format(strSQL, dr.Table.TableName, string.Join(" AND ", primaryKeys)), sqlParams);
        }

        //转换DataTable 列数据类型为SQL Server的数据类型
        private static KDDbType ConvertDbType(Type type)
        {
            // Matching is by full type name; any type not listed, including System.String, maps to
            // KDDbType.String.
            switch (type.FullName)
            {
                case "System.Int16":
                    return KDDbType.Int16;
                case "System.Int32":
                    return KDDbType.Int32;
                case "System.Int64":
                    return KDDbType.Int64;
                case "System.Boolean":
                    return KDDbType.Boolean;
                case "System.Byte":
                    return KDDbType.Byte;
                case "System.Currency":
                    return KDDbType.Currency;
                case "System.DateTime":
                    return KDDbType.DateTime;
                case "System.Decimal":
                    return KDDbType.Decimal;
                case "System.Double":
                    return KDDbType.Double;
                case "System.Guid":
                    return KDDbType.Guid;
                case "System.SByte":
                    return KDDbType.SByte;
                case "System.Single":
                    return KDDbType.Single;
                case "System.UInt16":
                    return KDDbType.UInt16;
                case "System.UInt32":
                    return KDDbType.UInt32;
                case "System.UInt64":
                    return KDDbType.UInt64;
                default: return KDDbType.String;
            }
        }


    }
}
