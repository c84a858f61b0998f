/*
 * Ranks organisations by profit, turnover minus cost, and returns at most ten. Turnover and cost
 * loaders fill one temporary table through a single batch. The query totals each kind per
 * organisation, matches the two by organisation id and orders by the difference. The table is then
 * released and dropped.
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
	public class MobileProfitRptService : IxbeNo.DE.Mobile.Contracts.IMobileProfitRptService
	{
		protected string sTempTableName;

		protected List<AbstractBossGetData> listData = new List<AbstractBossGetData>();

		protected List<SqlObject> listSqlObj = new List<SqlObject>();

		public DynamicObjectCollection GetProfitRptInfo(Context ctx, Dictionary<string, string> filter)
		{
			StringBuilder sql = new StringBuilder();
			IDBService service = IxbeNo.SCM.App.ServiceHelper.GetService<IDBService>();
			sTempTableName = service.CreateTemporaryTableName(ctx);
			CommonService.CreateDataTable(ctx, sTempTableName);
			GetBill(ctx, filter);
			// ISNULL takes the id and name from whichever side is present. For example, turnover
			// 500.00 and cost 320.50 give 179.50, and an organisation with cost 80.00 but no
			// turnover gives -80.00.
			sql.AppendLine(" SELECT TOP 10 ISNULL(TT.FORGID, TC.FORGID) AS FORGID, ISNULL(TT.FORGNAME, TC.FORGNAME) AS FORGNAME, SUM(ISNULL(TT.FTURNOVER, 0) - ISNULL(TC.FCOST, 0)) AS FPROFIT");
			sql.AppendLine(" FROM");
			sql.AppendLine(" (");
			sql.AppendLine(" SELECT FORGID, FORGNAME, ROUND(SUM(FAMT), 2) AS FTURNOVER");
			sql.AppendFormat(" FROM {0}", sTempTableName);
			sql.AppendLine(" WHERE FTURNOVERORCOST = 'T'");
			sql.AppendLine(" GROUP BY FORGID, FORGNAME");
			sql.AppendLine(" ) TT");
			// The full join keeps organisations that have only turnover or only cost; the
			// missing side counts as zero.
			sql.AppendLine(" FULL OUTER JOIN");
			sql.AppendLine(" (");
			sql.AppendLine(" SELECT FORGID, FORGNAME, ROUND(SUM(FAMT), 2) AS FCOST");
			sql.AppendFormat(" FROM {0}", sTempTableName);
			sql.AppendLine(" WHERE FTURNOVERORCOST = 'C'");
			sql.AppendLine(" GROUP BY FORGID, FORGNAME");
			// Rows are matched on FORGID only. When both sides exist, the name shown is the
			// turnover side's.
			sql.AppendLine(" ) TC ON TT.FORGID = TC.FORGID");
			// This grouping is needed for the outer SUM, and it folds rows sharing the merged id
			// and name into one profit line.
			sql.AppendLine(" GROUP BY ISNULL(TT.FORGID, TC.FORGID), ISNULL(TT.FORGNAME, TC.FORGNAME)");
			// A missing "FOrder" key throws. "LAST" puts the lowest profits, including losses,
			// first, and any other value puts the highest first.
			if (filter["FOrder"].ToString() == "LAST")
			{
				sql.AppendLine(" ORDER BY FPROFIT ASC ");
			}
			else
			{
				sql.AppendLine(" ORDER BY FPROFIT DESC ");
			}
			var result = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
			string[] arrTable = { sTempTableName };
			service.DeleteTemporaryTableName(ctx, arrTable);
			RemoveTmpTable(ctx);
			return result;
		}

		private void GetBill(Context ctx, Dictionary<string, string> filter)
		{
			listSqlObj.Clear();
			listData.Clear();
			// Both loaders add to the same statement list, so turnover and cost rows land in one
			// table, told apart by FTURNOVERORCOST.
			listData.Add(new MobileTurnOverRptDetail());
			listData.Add(new MobileCostRptDetail());
			foreach (var getData in listData)
			{
				getData.Initial(sTempTableName);
				getData.GetBillData(ctx, filter, listSqlObj);
			}
			DBUtils.ExecuteBatch(ctx, listSqlObj);
		}

		private void RemoveTmpTable(Context ctx)
		{
			var strSqlDelTmpTable = string.Format(@"DROP TABLE {0}", sTempTableName);
			DBUtils.Execute(ctx, strSqlDelTmpTable);
		}
	}
}
