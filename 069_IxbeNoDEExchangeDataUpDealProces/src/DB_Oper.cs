/*
 * Synchronizes the rows of a DataTable into the SQL Server table named by its TableName.
 * BatchInsertUpdateDelete works in chunks of perSize rows inside one transaction. For each chunk
 * it reads the matching target rows by primary key, copies the chunk into a parallel table related
 * to them by that key, and changes, adds or deletes target rows according to the operation. It
 * then pushes only the changed rows through a SqlDataAdapter whose commands come from a
 * SqlCommandBuilder. BatchMergeInsUpdDel instead builds one parameterized INSERT, UPDATE or DELETE
 * per row as a SqlObject, which pairs the SQL text with its parameters. The column named
 * RowVersion is kept out of the selected column list, the copied table and the generated
 * statements, and all identifiers are bracket-quoted by QuoteColumn and QuoteName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using IxbeNo.DE.Utils;

namespace IxbeNo.DE.Exchange.Data.UpDeal_Process
{
    public class DB_Oper
    {
        /// <summary>
        /// 真正执行增删改的操作（分批执行以规避死锁)
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="operation">操作</param>
        /// <param name="dbConStr">数据库链接</param>
        /// <param name="perSize">每次批量执行的数量</param>
        public static void BatchInsertUpdateDelete(DataTable table,string operation,string dbConStr, int perSize = 1000, ConflictOption conf = ConflictOption.OverwriteChanges )
        {
            // TableName is required because it becomes the FROM target of the generated select,
            // which the command builder also uses to derive its write commands.
            if (String.IsNullOrEmpty(table.TableName))
            {
                throw new Exception("DataTable.TableName属性不能为空");
            }
            SqlConnection conn = new SqlConnection(dbConStr);
            SqlCommand selectCommand = conn.CreateCommand();
            selectCommand.CommandType = CommandType.Text;
            // Each command, including every per-batch Fill and Update, may run up to 90 seconds.
            selectCommand.CommandTimeout = 90;
            SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);

            // When adapter.Update runs, the builder generates INSERT, UPDATE and DELETE from the
            // adapter's select text. With the default OverwriteChanges option, the WHERE clauses
            // of those statements use only the primary key columns.
            SqlCommandBuilder constCaseBuilder = new SqlCommandBuilder(adapter);
             constCaseBuilder.ConflictOption = conf;
            // Stays null until BeginTransaction succeeds, so the catch block only rolls back a
            // transaction that really started.
            SqlTransaction transaction = null;
            try
            {
                // For delete every column is loaded, since rows are only marked deleted and never
                // rebuilt from source values.
                string selectColumn = " * ";

                if (operation != ConstInfo.Operation_Delete)
                {
                    selectColumn = string.Empty;

                    foreach (DataColumn dc in table.Columns)
                    {
                        if(dc.ColumnName == "RowVersion")
                        {
                            continue;
                        }
                        // For columns Id, Name and RowVersion this yields ",A.[Id],A.[Name]"; the
                        // leading comma is trimmed when the SQL is formatted.
                        selectColumn += ",A." + QuoteColumn(dc.ColumnName);
                    }
                }
                
              

                // The join, the relation and the per-row key selects all depend on the caller
                // having set PrimaryKey on the table.
                DataColumn[] primaryKeys = table.PrimaryKey;//主键
                // Turns one row into a select of literal key values aliased to the key column
                // names. A row with Id 5 and Code O'K gives " select  '5' [Id] , 'O''K' [Code] ".
                // Each value is trimmed, its single quotes are doubled, and it is written as a
                // string literal.
                Func<DataRow, DataColumn[], string> tmpFunc = (dr, pKeys) =>
                {
                    List<object> tList = new List<object>();
                    foreach (DataColumn item in pKeys)
                    {
                        tList.Add(String.Format(@" '{0}' {1} ", dr[item.ColumnName].ToString().Trim().Replace("'", "''"), QuoteColumn(item.ColumnName)));
                    }
                    return " select " + string.Join(",",tList);
                };
                //转换为生成执行语句


                conn.Open();
                // One transaction spans all batches, so either every batch is kept or, on any
                // failure, none is.
                transaction = conn.BeginTransaction();
                // The adapter sends modified rows to the server in groups of up to perSize
                // statements per round trip.
                adapter.UpdateBatchSize = perSize;
                // A command on a connection with a pending local transaction must carry that
                // transaction, or Fill fails.
                adapter.SelectCommand.Transaction = transaction;
             


                int rowCount = table.Rows.Count;
                // Ceiling division: 2500 rows with perSize 1000 gives 3 batches, and 2000 rows
                // gives 2. Zero rows gives no batches and an empty commit. A perSize of 0 throws
                // DivideByZeroException, which rolls back and is rethrown.
                int groupCount = table.Rows.Count % perSize == 0 ? rowCount / perSize : rowCount / perSize + 1;

                StringBuilder innerSql = new StringBuilder(@"inner join T on ");

                for (int i = 0; i < primaryKeys.Length; i++)
                {

                    // With keys Id and Code this becomes "inner join T on A.[Id] =T.[Id]  and
                    // A.[Code] =T.[Code] ".
                    innerSql.AppendFormat(@"A.{0} =T.{0} ", QuoteColumn(primaryKeys[i].ColumnName));

                    if (i != primaryKeys.Length - 1)
                    {
                        innerSql.Append(" and ");
                    }
                }

                //分批执行 通过批量小数据量执行语句来规避死锁 数据量过大依然存在问题
                for (int i = 0; i < groupCount; i++)
                {
                    // Slices rows i*perSize up to the next perSize into a new table. The slice is
                    // never empty, because the batch count is rounded up only for a remainder.
                    DataTable gspTable = table.AsEnumerable().Skip(i * perSize).Take(perSize).CopyToDataTable();
                    // The copy must carry the original table name because it is quoted into the
                    // FROM clause below.
                    gspTable.TableName = table.TableName;
                 
                    //获取当前gspTable 表的 主键
                    DataColumn[] targIDPK = new DataColumn[table.PrimaryKey.Length];
                    for (int j = 0; j < table.PrimaryKey.Length; j++)
                    {
                        // Key columns are re-found by name on the copy, since the original
                        // DataColumn objects belong to the source table.
                        targIDPK[j] = gspTable.Columns[table.PrimaryKey[j].ColumnName.Trim()];
                    }
                    //设置他的主键
                    gspTable.PrimaryKey = targIDPK;


                    IEnumerable<string> gspInfos = from row in gspTable.Select()
                                                   select tmpFunc(row, targIDPK);
                                             

                    // Builds a CTE named T from the per-row key selects. The union also drops
                    // duplicate key rows within the batch.
                    string tmp = string.Format(@"with T
as
(
	{0}
)", string.Join(" union ",gspInfos.ToArray()));


                    string sql = @"{0} 
                    select {1} from {2} A  with(nolock) {3}";

                    // For table dbo.Orders this gives "with T as ( select ... union select ... )
                    // select A.[Id],A.[Name] from [dbo].[Orders] A with(nolock) inner join T on
                    // A.[Id] =T.[Id] ". The result is the existing target rows whose keys appear
                    // in this batch.
                    sql = string.Format( sql, tmp, selectColumn.Trim(new char[] { ',' }), QuoteName(gspTable.TableName),innerSql.ToString());


                    adapter.SelectCommand.CommandText = sql;

                    //数据清洗
                    DataTable newTargTable = new DataTable();
                    DataSet targDs = new DataSet();
                    // The fetched rows land in targDs.Tables[0] as unchanged rows, so only edits
                    // made below show up as changes.
                    adapter.Fill(targDs, "targTable");
                    //数据列转换
                    DataColumn[] cols = null;
                    if (gspTable.Columns.Contains("RowVersion"))
                    {
                        // The RowVersion column is dropped from the copy so that it is never
                        // written back.
                        cols = new DataColumn[gspTable.Columns.Count - 1];
                    }
                    else
                    {
                        cols = new DataColumn[gspTable.Columns.Count];
                    }
                    for (int j = 0, c = 0; j < gspTable.Columns.Count; j++)
                    {
                        if(gspTable.Columns[j].ColumnName == "RowVersion")
                        {
                            continue;
                        }
                        DataColumn srcColumn = targDs.Tables[0].Columns[gspTable.Columns[j].ColumnName];
                        // Each copied column takes the data type read from the database, so source
                        // values are converted to the target's types. Every non-RowVersion source
                        // column must exist in the fetched result, or srcColumn is null.
                        cols[c] = new DataColumn(srcColumn.ColumnName, srcColumn.DataType);
                        c++;
                    }

                    newTargTable.Columns.AddRange(cols);
                    foreach (DataRow dr in gspTable.Rows)
                    {
                        DataRow row = newTargTable.NewRow();
                        foreach (DataColumn dc in cols)
                        {
                            // Source rows are added to the copy, so they never reach the adapter;
                            // only targDs.Tables[0] is passed to Update.
                            row[dc.ColumnName] = dr[dc.ColumnName]; ;
                        }
                        newTargTable.Rows.Add(row);
                    }
                   
                    DataColumn[] gspIDPK = new DataColumn[primaryKeys.Length];
                    for (int j = 0; j < primaryKeys.Length; j++)
                    {
                        gspIDPK[j] = newTargTable.Columns[primaryKeys[j].ColumnName.Trim()];
                    }
                    newTargTable.PrimaryKey = gspIDPK;
                    // Both tables must live in the same DataSet for the DataRelation below to link
                    // them.
                    targDs.Tables.Add(newTargTable);



                    //构造 targDS中的 主键
                    DataColumn[] targdsPK = new DataColumn[primaryKeys.Length];

                    for (int j = 0; j < primaryKeys.Length; j++)
                    {
                        targdsPK[j] = targDs.Tables[0].Columns[primaryKeys[j].ColumnName.Trim()];
                    }
                    // Keys on the fetched table line up column for column with the copy's keys,
                    // which the relation requires.
                    targDs.Tables[0].PrimaryKey = targdsPK;

                    //潜逃关系
                    newTargTable.ChildRelations.Add("SrcToTarget", newTargTable.PrimaryKey, targDs.Tables[0].PrimaryKey);
                 
               


                    // Upsert: a source row with a matching target row overwrites the target's
                    // non-key columns, and one without a match is added as a new target row. The
                    // primary key allows at most one match, so childRow[0] is that match.
                    if (operation == ConstInfo.Operation_Other)
                    {
                       

                        int columnCount = newTargTable.Columns.Count;
                        foreach (DataRow dr in newTargTable.Rows)
                        {
                            DataRow[] childRow = dr.GetChildRows("SrcToTarget");
                            //如果存在 则更新数据
                            if (childRow.Length > 0)
                            {
                                //更新 达到同步
                                for (int j = 0; j < columnCount; j++)
                                {
                                    //不是主键
                                    if (!newTargTable.PrimaryKey.Contains(newTargTable.Columns[j]))
                                    {
                                        // Editing a fetched row marks it Modified, which makes the
                                        // adapter issue an UPDATE keyed by the primary key.
                                        childRow[0][newTargTable.Columns[j].ColumnName] = dr[newTargTable.Columns[j].ColumnName];
                                    }
                                }
                            }
                            else
                            {
                                DataRow itemRow = targDs.Tables[0].NewRow();
                                for (int j = 0; j < columnCount; j++)
                                {
                                    itemRow[newTargTable.Columns[j].ColumnName] = dr[newTargTable.Columns[j].ColumnName];
                                }
                                // Rows added here are in the Added state and become INSERT
                                // statements.
                                targDs.Tables[0].Rows.Add(itemRow);
                            }
                        }
                    }
                    // Update only changes rows that already exist in the target; source rows with
                    // no match are ignored.
                    if (operation == ConstInfo.Operation_Update)
                    {
                        int columnCount = newTargTable.Columns.Count;
                        foreach (DataRow dr in newTargTable.Rows)
                        {
                            DataRow[] childRow = dr.GetChildRows("SrcToTarget");
                            //如果存在 则更新数据
                            if (childRow.Length > 0)
                            {
                                //更新 达到同步
                                for (int j = 0; j < columnCount; j++)
                                {
                                    //不是主键
                                    if (!newTargTable.PrimaryKey.Contains(newTargTable.Columns[j]))
                                    {
                                        childRow[0][newTargTable.Columns[j].ColumnName] = dr[newTargTable.Columns[j].ColumnName];
                                    }
                                }
                            }
                        }
                    }

                    // Insert only adds rows whose key is missing in the target; rows that already
                    // exist are left untouched.
                    if (operation == ConstInfo.Operation_Insert)
                    {
                        int columnCount = newTargTable.Columns.Count;
                        foreach (DataRow dr in newTargTable.Rows)
                        {
                            DataRow[] childRow = dr.GetChildRows("SrcToTarget");
                            //如果不存在 则插入数据
                            if (childRow.Length == 0)
                            {
                                DataRow itemRow = targDs.Tables[0].NewRow();
                                for (int j = 0; j < columnCount; j++)
                                {
                                    itemRow[newTargTable.Columns[j].ColumnName] = dr[newTargTable.Columns[j].ColumnName];
                                }
                                targDs.Tables[0].Rows.Add(itemRow);
                            }
                        }
                    }
                    // Delete marks every fetched row, meaning each batch key that exists in the
                    // target, as Deleted. Batch keys absent from the target produce no statement.
                    if (operation == ConstInfo.Operation_Delete)
                    {
                        foreach (DataRow item in targDs.Tables[0].Rows)
                        {
                            item.Delete();
                        }
                    }
                    //更新
                    DataTable deltaDT = targDs.Tables[0].GetChanges(); // 差异化行
                    // GetChanges returns null when nothing in the batch changed, so no round trip
                    // is made.
                    if (deltaDT != null)
                    {
                        // Runs the builder-generated INSERT, UPDATE and DELETE statements for the
                        // changed rows only.
                        adapter.Update(deltaDT);
                        // Marks the fetched rows as unchanged once the batch has been written.
                        targDs.Tables[0].AcceptChanges();
                    }
                }
                // Reached only after every batch has been written, so all batches commit together.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    // Rolling back also undoes every batch written before the failing one.
                    transaction.Rollback();
                }
                LogHelper.WriteErrorLog("DBError", string.Format("{0},{1},{2},{3}", "BatchInsertUpdateDelete", table.TableName, ex.Message, ex.StackTrace));
                throw ex;
            }
            finally
            {
                // Runs on both success and failure, so the connection is released after a commit
                // or a rollback.
                conn.Close();
                conn.Dispose();
            }
        }
        /// <summary>
        /// 生成增删改的SQL语句
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="operation">操作</param>
        /// <param name="perSize">每次批量执行的数量</param>
        public static void BatchMergeInsUpdDel(DataTable table, string operation, int perSize = 2000)
        {
            if (String.IsNullOrEmpty(table.TableName))
            {
                throw new Exception("DataTable.TableName属性不能为空");
            }
            try
            {
                // The operation picks one per-row statement builder. The values "other",
                // "del-cloud", "upd-cloud" or any unknown value add no statements.
                List<SqlObject> sqlObj = new List<SqlObject>();
                //通用增删改SQL
                if (operation == ConstInfo.Operation_Insert)
                {
                    sqlObj.AddRange(FixBatchInsertSQLs(table));
                }
                if (operation == ConstInfo.Operation_Update)
                {
                    sqlObj.AddRange(FixBatchUpdateSQLs(table));
                }
                if (operation == ConstInfo.Operation_Delete)
                {
                    sqlObj.AddRange(FixBatchDeleteSQLs(table));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Produces one INSERT per row, in row order.
        /// </summary>
        private static List<SqlObject> FixBatchInsertSQLs(DataTable dt)
        {
            List<SqlObject> result = new List<SqlObject>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(FixInsertSQL(dr));
            }
            return result;
        }
        private static SqlObject FixInsertSQL(DataRow dr)
        {
            string sql = @"INSERT INTO {0} ({1}) VALUES({2})";
            List<string> cols = new List<string>();
            List<string> paramNames = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            int index = 0;
            foreach (DataColumn col in dr.Table.Columns)
            {
                if(col.ColumnName == "RowVersion")
                {
                    continue;
                }
                cols.Add(QuoteColumn(col.ColumnName));
                paramNames.Add("@p" + index);
                // The parameter type is inferred from the cell value, and DBNull values pass
                // through as SQL NULL.
                paras.Add(new SqlParameter("@p" + index, dr[col.ColumnName]));
                index++;
            }
            sql = string.Format(sql, QuoteName(dr.Table.TableName), string.Join(",", cols), string.Join(",", paramNames));
            return new SqlObject(sql, paras);

        }
        private static List<SqlObject> FixBatchUpdateSQLs(DataTable dt)
        {
            List<SqlObject> result = new List<SqlObject>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(FixUpdateSQL(dr));
            }
            return result;
        }
        private static SqlObject FixUpdateSQL(DataRow dr)
        {
            string sql = @"UPDATE {0} SET {1} WHERE {2}";
            List<string> cols = new List<string>();
            List<string> condiction = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            int index = 0;
            foreach (DataColumn col in dr.Table.Columns)
            {
                if(col.ColumnName == "RowVersion")
                {
                    continue;
                }
                if (!dr.Table.PrimaryKey.Contains(col))
                {
                    cols.Add(QuoteColumn(col.ColumnName) + "=@p" + index);
                }
                else
                {
                    condiction.Add(QuoteColumn(col.ColumnName) + "=@p" + index);
                }
                paras.Add(new SqlParameter("@p" + index, dr[col.ColumnName]));
                index++;
            }
            sql = string.Format(sql, QuoteName(dr.Table.TableName), string.Join(",", cols), string.Join(" AND ", condiction));
            return new SqlObject(sql, paras);
        }
        private static List<SqlObject> FixBatchDeleteSQLs(DataTable dt)
        {
            List<SqlObject> result = new List<SqlObject>();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(FixDeleteSQL(dr));
            }
            return result;
        }
        private static SqlObject FixDeleteSQL(DataRow dr)
        {
            string sql = @"DELETE FROM {0} WHERE {1} ";
            List<string> condiction = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            int index = 0;
            foreach (DataColumn col in dr.Table.PrimaryKey)
            {
                if(col.ColumnName == "RowVersion")
                {
                    continue;
                }
                condiction.Add(QuoteColumn(col.ColumnName) + "=@p" + index);
                paras.Add(new SqlParameter("@p" + index, dr[col.ColumnName]));
                index++;
            }
            sql = string.Format(sql, QuoteName(dr.Table.TableName), string.Join(" AND ", condiction));
            return new SqlObject(sql, paras);
        }
        /// <summary>
        /// Uses the same key condition as the delete builder, but selects the whole matching row.
        /// </summary>
        private static SqlObject FixSelectSQL(DataRow dr)
        {
            string sql = @"SELECT * FROM {0} WHERE {1} ";
            List<string> condiction = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            int index = 0;
            foreach (DataColumn col in dr.Table.PrimaryKey)
            {
                if(col.ColumnName == "RowVersion")
                {
                    continue;
                }
                condiction.Add(QuoteColumn(col.ColumnName) + "=@p" + index);
                paras.Add(new SqlParameter("@p" + index, dr[col.ColumnName]));
                index++;
            }
            sql = string.Format(sql, QuoteName(dr.Table.TableName), string.Join(" AND ", condiction));
            return new SqlObject(sql, paras);
        }
        /// <summary>
        /// QuoteIdentifier brackets the name and doubles any closing bracket, so Order]x becomes
        /// [Order]]x].
        /// </summary>
        private static string QuoteColumn(string name)
        {
            using (SqlCommandBuilder builder = new SqlCommandBuilder())
            {
                return builder.QuoteIdentifier(name);
            }
        }
        private static string QuoteName(string name)
        {
            using (SqlCommandBuilder builder = new SqlCommandBuilder())
            {
                // Splits on dots, unquotes each part, then re-quotes it, so "dbo.Orders" and
                // "[dbo].[Orders]" both become "[dbo].[Orders]".
                return string.Join(".", name.Split('.').Select(p => builder.QuoteIdentifier(builder.UnquoteIdentifier(p.Trim()))));
            }
        }

    }
    /// <summary>
    /// Holds a SQL text together with the parameters its placeholders refer to.
    /// </summary>
    public class SqlObject
    {
        public SqlObject(string sql, List<SqlParameter> paramList)
        {
            // Keeps the caller's list itself, so later changes to that list show up in Param.
            Param = paramList;
            Sql = sql;
        }
        public SqlObject(string sql, SqlParameter param)
        {
            Param = new List<SqlParameter>();
            Param.Add(param);
            Sql = sql;
        }
        public List<SqlParameter> Param { get; set; }

        public string Sql { get; set; }
    }
}
