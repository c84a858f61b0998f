/*
 * Moves every row of a log table into its backup table inside one transaction, but only once the
 * table reaches a configured row count. The key values are first copied into a temporary table, so
 * the insert and the delete act on exactly the same keys. Each copied row gets the archive time
 * and the archiving user id. Early returns leave the scope without Complete, and nothing has been
 * written by then.
 */
namespace IxbeNo.DE.Dining.Report.PlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Log;
    using Kingdee.BOS.Util;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Transactions;

    internal class POSServiceHelper
    {
        internal static BackupResult BackupLog(Context ctx, LogEventArgs e)
        {
            BackupResult result = new BackupResult
            {
                Backuped = true
            };
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Threshold example: a rule parameter of 3 gives 30,000 rows. An empty value
                // becomes 0, then the default 5, that is 50,000. A value that is not a number
                // returns Backuped = true without archiving anything.
                double threshold = 0.0;
                string str = ServiceHelper.GetService<IUserParameterService>().Load(ctx, e.BakRuleName, -1L, "");
                if (StringUtils.IsEmpty(str))
                {
                    str = "0";
                }
                if (!double.TryParse(str, out threshold))
                {
                    return result;
                }
                if (threshold <= 0.0)
                {
                    threshold = 5.0;
                }
                threshold *= 10000.0;
                using (IDataReader reader = DBUtils.ExecuteReader(ctx, string.Format("select count({1}) as fcount from {0}", e.LogTableName, e.PrimaryKey)))
                {
                    // With 20,000 rows against a 30,000 threshold the result is Backuped = false,
                    // and the caller shows the result message.
                    if (reader.Read() && (DBReaderUtils.GetValue<int>(reader, "fcount") < threshold))
                    {
                        result.Backuped = false;
                        reader.Close();
                        return result;
                    }
                    reader.Close();
                }
                long fID = ctx.UserId;
                // If the context has no positive user id, the administrator id is recorded as the
                // archiving user.
                if (fID <= 0L)
                {
                    fID = FormConst.AdministratorID;
                }
                IDBService dbService = ServiceHelper.GetService<IDBService>();
                string tableNames = dbService.CreateTemporaryTableName(ctx);
                string sql = string.Format("select {0} into {1} from {2}", e.PrimaryKey, tableNames, e.LogTableName);
                DBUtils.Execute(ctx, sql);
                List<SqlObject> sqls = new List<SqlObject>();
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat(" Insert into {0} select {2}.*,curDate() as FBKDatetime,{1} as FBKUserId from {2} inner join {3} on {3}.{4}={2}.{4};", new object[] { e.BakLogTableName, fID, e.LogTableName, tableNames, e.PrimaryKey });
                sqls.Add(new SqlObject(builder.ToString(), new List<SqlParam>()));
                sqls.Add(new SqlObject(string.Format("delete from {0} WHERE EXISTS(SELECT 1 FROM {1} WHERE {1}.{2}={0}.{2})", e.LogTableName, tableNames, e.PrimaryKey), new List<SqlParam>()));
                DBUtils.ExecuteBatch(ctx, sqls);
                dbService.DeleteTemporaryTableName(ctx, new string[] { tableNames });
                scope.Complete();
            }
            return result;
        }
    }
}
