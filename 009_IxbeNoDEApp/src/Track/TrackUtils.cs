/*
 * Builds a temporary table with a single entryid column for tracking queries and returns its
 * generated name. With more than one id, rows are loaded from a DataTable through
 * DBUtils.BulkInserts, which also receives the create statement. With one id, the create statement
 * and an insert-select run as a batch. That select copies the trackArgs.EntryIdFieldName column
 * from trackArgs.TableName rows whose FID equals the id.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using IxbeNo.Core.SCM.Args;
using System;
using System.Collections.Generic;
using System.Data;


namespace IxbeNo.DE.App.Track
{
    public class TrackUtils
    {
        public static string CreateEntryIDTmpTable(Context ctx, List<string> entryIds, TrackArgs trackArgs)
        {
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // The name comes from the database service, so each call gets its own table, and
            // callers must use the returned name.
            string strTableName = dbService.CreateTemporaryTableName(ctx);
            string strSql = "";
            string strCreateTableSql = string.Format("create table {0} (entryid int);", strTableName);
            // An empty list takes the else branch and fails at entryIds[0] with an out-of-range
            // exception.
            if (entryIds.Count > 1)
            {
                DataTable entryIdTable = new DataTable(strTableName);
                DataColumn dataColumn = new DataColumn();
                dataColumn.DataType = typeof(long);
                dataColumn.ColumnName = "entryid";
                entryIdTable.Columns.Add(dataColumn);
                for (int i = 1; i < entryIds.Count; i++)
                {
                    DataRow row = entryIdTable.NewRow();
                    row["entryid"] = Convert.ToInt64(entryIds[i]);
                    entryIdTable.Rows.Add(row);
                }

                strSql = string.Format("insert into {0} ( entryid ) values ( @entryid );", strTableName);
                DBUtils.BulkInserts(ctx, strSql, strCreateTableSql, entryIdTable);
            }
            else
            {
                List<string> sqlList = new List<string>();
                sqlList.Add(strCreateTableSql);
                // Parsing to Int64 and back means only a numeric value reaches the SQL text; for
                // example "0042" becomes "42", while "4a" throws a FormatException.
                string strEntryId = Convert.ToString(Convert.ToInt64(entryIds[0]));
                strSql = string.Format("insert into {0} ( entryid ) select {1} from {2} where FID= {3} ;",
                    strTableName, trackArgs.EntryIdFieldName, trackArgs.TableName, strEntryId);
                sqlList.Add(strSql);
                DBUtils.ExecuteBatch(ctx, sqlList, 10);
            }
            return strTableName;

        }


    }
}
