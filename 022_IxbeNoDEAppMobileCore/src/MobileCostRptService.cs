/*
 * Ranks organisations by total cost and returns at most ten. It follows the same temporary-table
 * sequence as the home-page totals: create the table, fill it through the cost loader's batched
 * statements, total the cost per organisation, then release and drop the table.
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
	public class MobileCostRptService : IxbeNo.DE.Mobile.Contracts.IMobileCostRptService
	{
		protected string sTempTableName;

		protected List<AbstractBossGetData> listData = new List<AbstractBossGetData>();

		protected List<SqlObject> listSqlObj = new List<SqlObject>();

		public DynamicObjectCollection GetCostRptInfo(Context ctx, Dictionary<string, string> filter)
		{
			StringBuilder sql = new StringBuilder();
			IDBService service = IxbeNo.SCM.App.ServiceHelper.GetService<IDBService>();
			sTempTableName = service.CreateTemporaryTableName(ctx);
			CommonService.CreateDataTable(ctx, sTempTableName);
			GetBill(ctx, filter);
			// TOP 10 applies after the ORDER BY, so the result is the ten highest or the ten
			// lowest totals.
			sql.AppendLine(" SELECT TOP 10");
			sql.AppendLine(" FORGID, FORGNAME,				--组织内码与组织名称");
			// Unlike the turnover and cost subqueries elsewhere, this sum is not rounded.
			sql.AppendLine(" SUM(FAMT) AS FCOST		--成本");
			sql.AppendFormat(" FROM {0}", sTempTableName);
			sql.AppendLine(" GROUP BY FORGID, FORGNAME ");
			// The filter must contain "FOrder", or the indexer throws KeyNotFoundException. "LAST"
			// lists the lowest costs first; any other value lists the highest first.
			if (filter["FOrder"].ToString() == "LAST")
			{
				sql.AppendLine(" ORDER BY FCOST ASC ");
			}
			else
			{
				sql.AppendLine(" ORDER BY FCOST DESC ");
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
			// Only the cost loader is registered, which is why the ranking query sums every row
			// without a FTURNOVERORCOST filter.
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
