/*
 * Builds a scheduling report that shows, for each date and delivery route, which shops are served
 * and in what order. The filter is turned into a WHERE clause, and order-scheduling rows are
 * joined to the valid routes and the shop organisations. The largest shop count for any one date
 * and route sets how many shop columns the staging temp table gets. Rows are pivoted into that
 * table by bulk insert and then copied, with row numbers, into the report table. The header reads
 * that same column count, and the staging table is dropped when the report closes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.App;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.FIN.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 订货排班表服务器端插件
    /// </summary>
    [Description("订货排班表服务器端插件"), DisplayName("订货排班表")]
    public class CD_OrderSchedulingRpt : CD_OrderSchedulingRptCommon
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // Group summary and the normal report type are set before base.Initialize so the base
            // class starts from these properties.
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Must run before the FROM clause is built: GetWhere sets arg.RptType, arg.BeginDate
            // and arg.EndDate, and the route subquery below puts those dates into its text.
            string where = GetWhere(filter);

            StringBuilder fromSql = new StringBuilder();

            string CurLocalID = this.Context.UserLocale.LCID.ToString();

            // The subquery keeps only route entries whose validity window overlaps the requested
            // date range and whose route has document status 'C' and forbid status 'A'. Each order
            // row then matches a route on distribution org, on shop equal to the order's org, and
            // on the order date lying inside the entry's validity window.
            fromSql.Append($@" FROM T_CD_OrderScheduling TOS 
            LEFT JOIN (SELECT TSDR.FID,TSDR.FNUMBER,TSDR.FDISTRIBUTEORGID,TSDRE.FSHOPID,TSDRE.fSeq,FValidDate,FInValidDate
			            FROM T_SCMS_DistributeRoute TSDR		
			            INNER JOIN t_SCMS_DistributeRouteEntity TSDRE ON TSDRE.FID = TSDR.FID 
			             AND '{arg.BeginDate}' <= FInValidDate and FValidDate <= '{arg.EndDate}' 
			            WHERE TSDR.FDocumentStatus = 'C' AND TSDR.FForbidStatus  = 'A'
		              ) TSDR ON TSDR.FDISTRIBUTEORGID = TOS.FDISTRIBUTEORGID AND TSDR.FShopId = TOS.FOrgId AND TOS.FDATE BETWEEN FValidDate AND FInValidDate
            LEFT JOIN T_ORG_Organizations Org ON Org.FORGID = TOS.FORGID
            LEFT JOIN T_ORG_Organizations_L Org_L ON Org_L.FORGID=Org.FORGID AND Org_L.FLOCALEID = {CurLocalID}
            LEFT JOIN T_SCMS_DistributeRoute_L TSDR_L ON TSDR_L.FID=TSDR.FID AND TSDR_L.FLOCALEID = {CurLocalID} ");

            StringBuilder fldSql = new StringBuilder();
            // DISTINCT leaves one row per date, route, shop and sequence, so a shop is counted
            // once per route and day.
            fldSql.Append($@"SELECT DISTINCT TOS.FDATE,TSDR.FID,TSDR_L.FNAME outLineName,Org.FORGID,Org_L.FNAME orgName,TSDR.fSeq ");
            fldSql.Append(fromSql.ToString());
            fldSql.Append(where);


            // The dialect prefix sends the statement to the database as written.
            var rstDy = DBUtils.ExecuteDynamicObject(this.Context, "/*dialect*/ " + fldSql.ToString());
            if (rstDy.Count == 0)
            {
                // With no matching rows the method stops here, so no temp table is created and
                // MaxCount keeps its old value.
                throw new KDExceptionValidate("data", "查询数据", "按当前条件，没有有效数据！");
            }

            StringBuilder sb = new StringBuilder();

            // MaxCount is the largest shop count over all (date, route) pairs. For example, route
            // R with 3 shops on day D1 and 5 shops on day D2 gives 5, so the report gets
            // FSchedulingIndex1 to FSchedulingIndex5.
            sb.Append("/*dialect*/ SELECT max(number) AS number from ( ");
            sb.Append(" SELECT FDATE,FID,COUNT(1) AS number FROM ( ");
            sb.Append(fldSql.ToString());
            sb.Append(" ) st GROUP BY FDATE,FID ");
            sb.Append(" ) sst; ");

            this.arg.MaxCount = DBUtils.ExecuteScalar<int>(this.Context, sb.ToString(), 0);

            // A staging table left from an earlier run of this instance is dropped before a new
            // name is taken.
            if (this.tmpRptGbTbl != string.Empty)
            {
                DropTmpTbl();
            }

            // Must follow the MaxCount query, because the table's column count is read from it.
            CreateTable();
            sb.Clear();

            // These grouping keys match the SQL GROUP BY above, so no group holds more shops than
            // MaxCount and every FSchedulingIndex column used below exists.
            var rows = from p in rstDy
                       group p by new
                       {
                           date = p.GetDynamicValue<DateTime>("FDATE", default),
                           FID = p.GetDynamicValue<string>("FID", default),
                       };

            // rstDy is known to be non-empty, so First and Last are safe. The filter dates are
            // replaced by the first and last dates that actually have data, and the report title
            // shows those.
            var dates = rstDy.Select(p => p.GetDynamicValue<DateTime>("FDATE", default)).Distinct().OrderBy(s => s).ToList();
            arg.BeginDate = dates.First();
            arg.EndDate = dates.Last();


            var dtrst = CreateInsertDateTable(tmpRptGbTbl);
            foreach (var item in rows)
            {
                // Shops are placed by route sequence. Shop A with fSeq 1 and shop B with fSeq 2
                // give FSchedulingIndex1 = A and FSchedulingIndex2 = B, and any higher index
                // columns stay empty.
                var orgs = item.OrderBy(m => m.GetDynamicValue<int>("fSeq", default)).Select(p => p.GetDynamicValue<string>("orgName", default)).ToList();
                var nrow = dtrst.NewRow();
                nrow["FDATE"] = item.Key.date;
                // All rows in a group share one route FID, so the first row's route name stands
                // for the whole group.
                nrow["FOutLine"] = item.First().GetDynamicValue<string>("outLineName", default);
                for (int i = 1; i <= orgs.Count; i++)
                {
                    nrow["FSchedulingIndex" + i] = orgs[i - 1];
                }

                dtrst.Rows.Add(nrow);
            }

            // The rows are written to the staging table first, and then copied with numbering into
            // the table the framework supplies.
            SaveData(this.Context, dtrst);
            SetRptData(tableName);

        }


        private void SetRptData(string tableName)
        {
            StringBuilder sb = new StringBuilder();
            // The row number is ordered by date and then route name, and becomes the FIDENTITYID
            // column that the header's first entry refers to.
            KSQL_SEQ = "ROW_NUMBER() OVER(ORDER BY FDATE,FOutLine ) FIDENTITYID";
            // Style 111 turns the date into yyyy/mm/dd text, so FDATE in the result table is a
            // string.
            sb.AppendFormat("/*dialect*/ SELECT {0},CONVERT(varchar(100), FDATE, 111) FDATE, FOutLine", KSQL_SEQ);
            for (int i = 1; i <= arg.MaxCount; i++)
            {
                sb.AppendLine(" ,FSchedulingIndex" + i);
            }

            // SELECT INTO creates tableName from the staging table.
            sb.AppendLine(string.Format(" INTO {0} FROM {1}", tableName, tmpRptGbTbl));
            // In the same batch the staging rows are cleared. The table itself stays until
            // DropTmpTbl runs.
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptGbTbl));


            List<SqlObject> sqlObjs = new List<SqlObject>();
            sqlObjs.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, sqlObjs);
        }

        /// <summary>
        /// Column names and order match the table built by CreateTable. MaxCount must already be
        /// set when this is called.
        /// </summary>
        private DataTable CreateInsertDateTable(string tableName)
        {
            DataTable tmpRptTable = new DataTable(tableName);

            DataColumn fDate = new DataColumn("FDATE", typeof(DateTime));
            tmpRptTable.Columns.Add(fDate);
            DataColumn outLine = new DataColumn("FOutLine", typeof(string));
            tmpRptTable.Columns.Add(outLine);

            for (int i = 1; i <= arg.MaxCount; i++)
            {
                DataColumn dtColumn = new DataColumn("FSchedulingIndex" + i, typeof(string));

                tmpRptTable.Columns.Add(dtColumn);
            }
            return tmpRptTable;
        }

        private void SaveData(Context ctx, params DataTable[] dts)
        {
            foreach (DataTable dt in dts)
            {
                DBUtils.BulkInserts(ctx, dt);
            }
        }

        /// <summary>
        /// Each call takes a new temporary table name and stores it in tmpRptGbTbl. The DDL runs in
        /// its own RequiresNew transaction, so it commits apart from any enclosing transaction.
        /// </summary>
        protected void CreateTable()
        {
            IDBService svr = ServiceHelper.GetService<IDBService>();
            tmpRptGbTbl = svr.CreateTemporaryTableName(this.Context);

            StringBuilder createTb = new StringBuilder();
            createTb.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptGbTbl));
            createTb.AppendLine(" FDATE DATETIME NULL ");
            createTb.AppendLine(" ,FOutLine NVARCHAR(50) NULL ");
            for (int i = 1; i <= arg.MaxCount; i++)
            {
                createTb.AppendLine(" ,FSchedulingIndex" + i + "  NVARCHAR(50) NULL DEFAULT('') ");
            }
            createTb.AppendLine(" ) ");

            using (KDTransactionScope ts = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, createTb.ToString());
                ts.Complete();
            }
        }

        /// <summary>
        /// The staging table is released when the report closes.
        /// </summary>
        public override void CloseReport()
        {
            DropTmpTbl();
            base.CloseReport();
        }

        protected void DropTmpTbl()
        {
            IDBService svr = ServiceHelper.GetService<IDBService>();
            svr.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptGbTbl });
        }

        public override void CloseReportInstance()
        {
            base.CloseReportInstance();
        }

        /// <summary>
        /// The shop columns come from arg.MaxCount. Until BuilderReportSqlAndTempTable has run on
        /// this instance, MaxCount is 0 and only the sequence, date and route columns are returned.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader reporthearder = new ReportHeader();
            reporthearder.AddChild("FIDENTITYID", new LocaleValue(ResManager.LoadKDString("序号", "016003000000220", (SubSystemType)13), this.Context.UserLocale.LCID));
            reporthearder.AddChild("FDATE", new LocaleValue(ResManager.LoadKDString("日期", "016003000000221", (SubSystemType)13), this.Context.UserLocale.LCID));
            reporthearder.AddChild("FOutLine", new LocaleValue(ResManager.LoadKDString("配送路线", "016003000000222", (SubSystemType)13), this.Context.UserLocale.LCID));

            string shopSortName = "门店";


            for (int i = 1; i <= arg.MaxCount; i++)
            {
                // Each shop column label is the default text plus its index, such as 门店1 and 门店2.
                reporthearder.AddChild("FSchedulingIndex" + i, new LocaleValue(ResManager.LoadKDString(shopSortName + i, "016003000000223", (SubSystemType)13), this.Context.UserLocale.LCID));
            }
            return reporthearder;
        }

        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // GetDataByKey returns an empty string when the key is missing or blank, so RptType
            // may be "".
            arg.RptType = GetDataByKey(customFilter, "RptType").ToString();

            where.Append(getAdvancedWhere(filter, arg.RptType));

            // Selected route IDs become an IN list. IDs 101 and 102 give " AND TSDR.FID in
            // (101,102)".
            var outStockLine = customFilter["OutStockLine"] as DynamicObjectCollection;
            if (outStockLine.Count() > 0)
            {
                where.AppendLine(
                    string.Format(" AND TSDR.FID in ({0})",
                    string.Join(",", outStockLine.Select(s => Convert.ToInt64(s["OutStockLine_id"])).ToList())));
            }

            var orgs = customFilter["FOrgIdMul"] as DynamicObjectCollection;
            if (orgs.Count() > 0)
            {
                where.AppendLine(
                    string.Format(" AND TOS.FOrgId in ({0})",
                    string.Join(",", orgs.Select(x => Convert.ToInt64(x["FOrgIdMul_Id"])))));
            }

            // Each date bound is applied only when it is not blank. When it is blank, the matching
            // arg date keeps whatever value it had.
            if (GetDataByKey(customFilter, "BeginDate").Trim() != string.Empty)
            {
                arg.BeginDate = Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate"));
                where.AppendLine(string.Format(@" AND TOS.FDate >= '{0}'  ", arg.BeginDate));
            }

            if (GetDataByKey(customFilter, "EndDate").Trim() != string.Empty)
            {
                arg.EndDate = Convert.ToDateTime(GetDataByKey(customFilter, "EndDate"));
                where.AppendLine(string.Format(@" AND TOS.FDate <= '{0}' ", arg.EndDate));
            }

            return where.ToString();
        }

        /// <summary>
        /// The result always starts with " where 1 = 1", so GetWhere can add AND clauses to it
        /// without checking whether it is empty.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter, string rptType)
        {
            string mywhere = filter.FilterParameter.FilterString.Trim();
            if (mywhere != "")
            {
                mywhere = " where 1 = 1 AND " + mywhere;
            }
            else
            {
                mywhere = " where 1 = 1 ";
                return mywhere;
            }

            // Filter field names are rewritten to the aliased columns of the FROM clause. For
            // example, "FOrgIdName = 'X'" becomes "Org_L.FName = 'X'".
            mywhere = mywhere.Replace("FDate", "TOS.FDate");

            mywhere = mywhere.Replace("FOutStockLineNo", "TSDR.FNUMBER");
            mywhere = mywhere.Replace("FOutStockLineName", "TSDR_L.FName");

            mywhere = mywhere.Replace("FOrgIdNo", "Org.FNUMBER");
            mywhere = mywhere.Replace("FOrgIdName", "Org_L.FName");

            return mywhere;
        }
    }
}
