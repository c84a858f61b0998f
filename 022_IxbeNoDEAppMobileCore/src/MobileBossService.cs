/*
 * Computes the home-page totals of turnover, cost and profit. A fresh temporary table is named and
 * created, and the turnover and cost loaders add insert statements to one shared list, which runs
 * as a single batch. One summary query then reads the table back, and the table is released and
 * dropped. The instance fields carry the table name and lists between these steps, so overlapping
 * calls on one instance would share them.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Mobile.Core.BossRptDetail;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.Mobile.Core
{
    public class MobileBossService : IxbeNo.DE.Mobile.Contracts.IMobileBossService
    {
        /// <summary>
        /// Temporary table name for the current call. It is set first in GetBossRptInfo and then
        /// read by GetBill and RemoveTmpTable.
        /// </summary>
        protected string sTempTableName;
        /// <summary>
        /// Loaders that fill the temporary table. They are rebuilt on every GetBill call.
        /// </summary>
        protected List<AbstractBossGetData> listData = new List<AbstractBossGetData>();
        /// <summary>
        /// Statements the loaders add, which run together in one batch.
        /// </summary>
        protected List<SqlObject> listSqlObj = new List<SqlObject>();
        /// <summary>
        /// 首页的获取数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetBossRptInfo(Context ctx, Dictionary<string, string> filter)
        {
            StringBuilder strSql = new StringBuilder();
            var dbService = IxbeNo.SCM.App.ServiceHelper.GetService<IDBService>();
            sTempTableName = dbService.CreateTemporaryTableName(ctx);
            CommonService.CreateDataTable(ctx, sTempTableName);
            GetBill(ctx, filter);
            // Each side is rounded to two places before the subtraction. Without GROUP BY, each
            // subquery yields exactly one row even when nothing matches. With no turnover rows,
            // FTURNOVER is null and profit becomes minus the cost: cost 40.00 gives FPROFIT
            // -40.00.
            strSql.AppendLine(" SELECT TT.FTURNOVER, TC.FCOST, ISNULL(TT.FTURNOVER, 0) - ISNULL(TC.FCOST, 0) AS FPROFIT");
            strSql.AppendLine(" FROM");
            strSql.AppendLine(" (");
            strSql.AppendLine(" SELECT ROUND(SUM(FAMT), 2) AS FTURNOVER");
            // AppendFormat adds no line break, so the leading space on the next fragment keeps
            // FROM's table name apart from WHERE.
            strSql.AppendFormat(" FROM {0}", sTempTableName);
            strSql.AppendLine(" WHERE FTURNOVERORCOST = 'T'");
            strSql.AppendLine(" --GROUP BY FORGID, FORGNAME");
            strSql.AppendLine(" ) TT");
            // TC ON 1=1 pairs the single turnover row with the single cost row; if no cost rows
            // exist, FCOST is null and the profit counts it as zero.
            strSql.AppendLine(" LEFT JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine(" SELECT ROUND(SUM(FAMT), 2) AS FCOST");
            strSql.AppendFormat(" FROM {0}", sTempTableName);
            strSql.AppendLine(" WHERE FTURNOVERORCOST = 'C'");
            strSql.AppendLine(" --GROUP BY FORGID, FORGNAME");
            strSql.AppendLine(" ) TC ON 1=1");
            var list = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            string[] arrTable = { sTempTableName };
            // The name is returned to the temporary-table service first, and the table itself is
            // then dropped by RemoveTmpTable.
            dbService.DeleteTemporaryTableName(ctx, arrTable);
            RemoveTmpTable(ctx);
            return list;
        }

        /// <summary>
        /// 单据取数查询
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        private void GetBill(Context ctx, Dictionary<string, string> filter)
        {
            // Both lists are instance fields, so they are cleared here; otherwise loaders and
            // statements from a previous call would run again.
            listSqlObj.Clear();
            listData.Clear();
            listData.Add(new MobileTurnOverRptDetail());
            listData.Add(new MobileCostRptDetail());
            foreach (AbstractBossGetData getData in listData)
            {
                // Initial hands each loader the table name. GetBillData then adds its statements
                // to the shared list, which is executed only after every loader has contributed.
                getData.Initial(sTempTableName);
                getData.GetBillData(ctx, filter, listSqlObj);
            }
            DBUtils.ExecuteBatch(ctx, listSqlObj);
        }

        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="ctx"></param>
        private void RemoveTmpTable(Context ctx)
        {
            // The table name comes from CreateTemporaryTableName, not from the caller.
            var strSqlDelTmpTable = string.Format(@"DROP TABLE {0}", sTempTableName);
            DBUtils.Execute(ctx, strSqlDelTmpTable);
        }
    }
}
