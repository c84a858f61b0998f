/*
 * Builds a top-10 turnover ranking by organization. It creates a temporary table, lets
 * report-detail collectors queue statements against it, and runs them as one batch. A grouped
 * query then sums FAMT per FORGID and FORGNAME. GetTurnoverRptInfo drives the whole sequence, with
 * GetBill filling the table and RemoveTmpTable dropping it. Both helpers rely on the
 * sTempTableName field being set first.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.App.Mobile.Core.BossRptDetail;
using IxbeNo.DE.Mobile.Contracts;
using IxbeNo.SCM.App;
using System.Collections.Generic;
using System.Text;

namespace IxbeNo.DE.App.Mobile.Core
{
    public class MobileTurnoverRptService : IMobileTurnoverRptService
    {
        protected string sTempTableName;

        /// <summary>
        /// Both lists are cleared at the start of every GetBill call, and listSqlObj is handed to
        /// each collector so the statements it holds afterwards run together.
        /// </summary>
        protected List<AbstractBossGetData> listData = new List<AbstractBossGetData>();
        protected List<SqlObject> listSqlObj = new List<SqlObject>();

        public DynamicObjectCollection GetTurnoverRptInfo(Context ctx, Dictionary<string, string> filter)
        {
            //创建临时表
            StringBuilder sb = new StringBuilder();
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // Must be assigned before GetBill runs, because each collector is initialised with
            // this name.
            sTempTableName = service.CreateTemporaryTableName(ctx);
            CommonService.CreateDataTable(ctx, sTempTableName);
            //获取数据写入临时表
            GetBill(ctx, filter);

            //主数据库语句拼装,从临时表取数据
            sb.AppendLine($" SELECT TOP 10");
            sb.AppendLine($" FORGID, FORGNAME,\t\t\t\t--");
            sb.AppendLine($" SUM(FAMT) AS FTURNOVER\t\t--");
            sb.AppendFormat(" FROM {0}", sTempTableName);
            sb.AppendLine($" GROUP BY FORGID, FORGNAME ");
            // The FOrder key must exist, or the dictionary indexer throws; only the exact value
            // LAST gives the lowest ten, and any other value gives the highest ten.
            if (filter["FOrder"].ToString() == "LAST")
            {
                sb.AppendLine($" ORDER BY FTURNOVER ASC ");
            }
            else //默认为Top
            {
                sb.AppendLine($" ORDER BY FTURNOVER DESC ");
            }

            DynamicObjectCollection retList = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            string[] tmpTableNames = new string[] { sTempTableName };
            //清理临时表
            service.DeleteTemporaryTableName(ctx, tmpTableNames);
            RemoveTmpTable(ctx);

            return retList;
        }

        private void GetBill(Context ctx, Dictionary<string, string> filter)
        {
            listSqlObj.Clear();
            listData.Clear();
            listData.Add(new MobileTurnOverRptDetail());
            foreach (AbstractBossGetData item in listData)
            {
                item.Initial(sTempTableName);
                item.GetBillData(ctx, filter, listSqlObj);
            }
            DBUtils.ExecuteBatch(ctx, listSqlObj);

        }
        /// <summary>
        /// 删除临时表
        /// </summary>
        private void RemoveTmpTable(Context ctx)
        {
            string sqlItem = string.Format("DROP TABLE {0}", sTempTableName);
            DBUtils.Execute(ctx, sqlItem);
        }
    }
}
