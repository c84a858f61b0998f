using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.ExchangeData;
using IxbeNo.DE.ExchangeData.Model;

namespace IxbeNo.DE.ExchangeDataImpl
{
    /// <summary>
    /// 云端数据转储：转储方案取自方案表（T_DE_ExchangeDataDTS，按对象类型，未禁用，按顺序）；
    /// 导出时按方案明细的 SQL 取数（参数 @UseOrgID、@LocalId、@RowVersion、@localeId），
    /// 导入时按文件的变更类型合并到目标表（DBMergeUtils）
    /// </summary>
    public class CloudExchangeDataService : IExchangeDataService
    {
        /// <summary>
        /// 记录各组织、对象类型已接收版本的表
        /// </summary>
        public const string RowVersionTable = "T_DE_ExchangeDataVersion";

        public object GetData(Context ctx, ActionOut AcO, TaskInfo task)
        {
            if (string.IsNullOrWhiteSpace(task.FViewSQL))
            {
                return null;
            }
            var parameters = new List<SqlParam>
            {
                new SqlParam("@UseOrgID", KDDbType.Int32, AcO.UseOrgID),
                new SqlParam("@LocalId", KDDbType.Int32, AcO.LocalId),
                new SqlParam("@RowVersion", KDDbType.Int64, AcO.RowVersion),
                new SqlParam("@localeId", KDDbType.Int32, ctx.UserLocale.LCID),
            };
            DataSet ds = DBUtils.ExecuteDataSet(ctx, task.FViewSQL, parameters);
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            DataTable table = ds.Tables[0];
            ds.Tables.Remove(table);
            table.TableName = task.FTargetTable;
            string[] keys = (task.FPrimaryKey ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Trim()).ToArray();
            if (keys.Length > 0 && keys.All(k => table.Columns.Contains(k)))
            {
                table.PrimaryKey = keys.Select(k => table.Columns[k]).ToArray();
            }
            return table;
        }

        public bool InsertData(Context ctx, ActionIn AcI, object obj)
        {
            DataTable table = obj as DataTable;
            if (table == null)
            {
                return false;
            }
            string operation = AcI.FileParam == null || string.IsNullOrEmpty(AcI.FileParam.OperateType) ? ConstInfo.Operation_Other : AcI.FileParam.OperateType;
            if (AcI.FileParam != null && !string.IsNullOrEmpty(AcI.FileParam.Key))
            {
                table.TableName = AcI.FileParam.Key;
            }
            DBMergeUtils.BatchMergeInsUpdDel(ctx, table, operation);
            return true;
        }

        public bool UpdateRowVersion(Context ctx, ActionIn AcI)
        {
            var parameters = new List<SqlParam>
            {
                new SqlParam("@UseOrgID", KDDbType.Int32, AcI.UseOrgID),
                new SqlParam("@TargetType", KDDbType.String, AcI.TargetType),
                new SqlParam("@RowVersion", KDDbType.Int64, AcI.RowVersion),
            };
            DBUtils.Execute(ctx, "DELETE FROM " + RowVersionTable + " WHERE FUseOrgID = @UseOrgID AND FTargetType = @TargetType", parameters);
            return DBUtils.Execute(ctx, "INSERT INTO " + RowVersionTable + " (FUseOrgID, FTargetType, FRowVersion) VALUES (@UseOrgID, @TargetType, @RowVersion)", parameters) > 0;
        }

        /// <summary>
        /// 当前数据版本：数据库的时间戳（SQL Server 的 rowversion 计数）
        /// </summary>
        public long GetRowVersion(Context ctx, ActionOut actionOut)
        {
            return DBUtils.ExecuteScalar<long>(ctx, "SELECT CAST(@@DBTS AS BIGINT)", 0L);
        }

        public TransFileInfo GetTransFileInfo(TaskInfo taskInfo)
        {
            return new TransFileInfo
            {
                Key = taskInfo.FTargetTable,
                Value = FileHelper.CreateFileName(taskInfo.FTargetType + "-" + taskInfo.FTASK_ID + "-" + taskInfo.FTaskSEQ),
                Seq = taskInfo.FTaskSEQ,
                OperateType = taskInfo.FOperationType,
                Description = taskInfo.FDescription,
            };
        }

        public TaskInfo[] GetOutDTSInfo(Context ctx, ActionOut AcO)
        {
            string sql = "SELECT Ftask_ID, Ftask_Seq, Ftask_Table, Ftask_Table_PK, Ftask_Action, Ftask_Sql, Ftask_IsForbid, Ftask_Discription, Ftask_Target_Type FROM "
                + AcO.FDTSTable + " WHERE Ftask_Target_Type = @TargetType AND Ftask_IsForbid = 0 ORDER BY Ftask_Seq";
            DataSet ds = DBUtils.ExecuteDataSet(ctx, sql, new SqlParam("@TargetType", KDDbType.String, AcO.TargetType));
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => new TaskInfo
            {
                FTASK_ID = Convert.ToInt32(r["Ftask_ID"]),
                FTaskSEQ = Convert.ToInt32(r["Ftask_Seq"]),
                FTargetTable = Convert.ToString(r["Ftask_Table"]),
                FPrimaryKey = Convert.ToString(r["Ftask_Table_PK"]),
                FOperationType = Convert.ToString(r["Ftask_Action"]),
                FViewSQL = Convert.ToString(r["Ftask_Sql"]),
                FIsForbid = Convert.ToInt32(r["Ftask_IsForbid"]) != 0,
                FDescription = Convert.ToString(r["Ftask_Discription"]),
                FTargetType = Convert.ToString(r["Ftask_Target_Type"]),
            }).ToArray();
        }
    }
}
